// Stand-in for Steamworks (Steamworks.NET), a platform service that is not rebuilt: remote
// (cloud) storage kept as real files in persistentDataPath/steam_remote/, so they last from one
// run to the next. Like Steam, it answers nothing (false / 0) while SteamAPI is not initialized.
using System;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private static string PathOf(string pchFile)
        {
            return Path.Combine(Application.persistentDataPath, "steam_remote", pchFile);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (!SteamAPI.initialized || pvData == null || cubData < 0 || cubData > pvData.Length) return false;
            string path = PathOf(pchFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] data = new byte[cubData];
            Array.Copy(pvData, data, cubData);
            File.WriteAllBytes(path, data);
            return true;
        }

        // Returns the number of bytes read.
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile) || pvData == null) return 0;
            byte[] data = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(Math.Min(cubDataToRead, pvData.Length), data.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileExists(string pchFile)
        {
            return SteamAPI.initialized && File.Exists(PathOf(pchFile));
        }

        public static int GetFileSize(string pchFile)
        {
            return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
        }
    }
}
