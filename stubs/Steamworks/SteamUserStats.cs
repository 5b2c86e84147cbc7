// Stand-in for Steamworks (Steamworks.NET), a platform service that is not rebuilt: the one local
// user's stats, achievements and leaderboard scores, kept in persistentDataPath/steam_userstats.json.
// As with Steam: stats and achievements are readable and settable once RequestCurrentStats' result
// has been delivered, SetStat/SetAchievement change only this session until StoreStats, and a
// leaderboard upload is kept at once. Any stat, achievement or leaderboard name is accepted.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
    }

    public enum ELeaderboardSortMethod
    {
        k_ELeaderboardSortMethodAscending = 1,
        k_ELeaderboardSortMethodDescending = 2,
    }

    public enum ELeaderboardDisplayType
    {
        k_ELeaderboardDisplayTypeNumeric = 1,
        k_ELeaderboardDisplayTypeTimeSeconds = 2,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
    }

    /// <summary>
    /// Holds only the result here; Steam's struct also carries the game ID and the user's Steam ID.
    /// </summary>
    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public static class SteamUserStats
    {
        private class Board
        {
            public string Name;
            public ELeaderboardSortMethod Sort;
            public int? Score;
        }

        // What the file holds: the stored ("server side") state.
        private class Stored
        {
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
            public Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
            public List<Board> Leaderboards = new List<Board>();
        }

        private static Stored stored;
        // This session's values, stored by StoreStats.
        private static Dictionary<string, int> stats;
        private static Dictionary<string, bool> achievements;
        private static bool received;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "steam_userstats.json"); }
        }

        private static Stored ReadFile()
        {
            string path = FilePath;
            if (!File.Exists(path)) return new Stored();
            try
            {
                return JsonConvert.DeserializeObject<Stored>(File.ReadAllText(path)) ?? new Stored();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Steam user stats file unreadable, starting empty: " + e.Message);
                return new Stored();
            }
        }

        private static void WriteFile()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
        }

        internal static void Load()
        {
            stored = ReadFile();
            stats = new Dictionary<string, int>(stored.Stats);
            achievements = new Dictionary<string, bool>(stored.Achievements);
            received = false;
        }

        internal static void Unload()
        {
            stored = null;
            stats = null;
            achievements = null;
            received = false;
        }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.initialized) return false;
            SteamAPI.Post(() =>
            {
                received = true;
                Callback<UserStatsReceived_t>.Broadcast(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!SteamAPI.initialized || !received || pchName == null) return false;
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamAPI.initialized || !received || pchName == null) return false;
            stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamAPI.initialized || !received || pchName == null) return false;
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.initialized || !received || pchName == null) return false;
            achievements[pchName] = true;
            return true;
        }

        /// <summary>
        /// Unlike Steam, which also reports the store through a UserStatsStored_t callback, this
        /// stub posts no callback; the file is written before it returns.
        /// </summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.initialized || !received) return false;
            stored.Stats = new Dictionary<string, int>(stats);
            stored.Achievements = new Dictionary<string, bool>(achievements);
            WriteFile();
            return true;
        }

        // The result (a LeaderboardFindResult_t) comes through a CallResult; the handle is the
        // board's place in the file, plus one.
        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            if (!SteamAPI.initialized || pchLeaderboardName == null) return new SteamAPICall_t(0);
            int index = stored.Leaderboards.FindIndex(b => b.Name == pchLeaderboardName);
            if (index < 0)
            {
                // A new board keeps only its name and sort method here; the display type argument
                // is ignored, whereas Steam records it when it creates the board.
                stored.Leaderboards.Add(new Board { Name = pchLeaderboardName, Sort = eLeaderboardSortMethod });
                index = stored.Leaderboards.Count - 1;
                WriteFile();
            }
            SteamAPICall_t call = SteamAPI.NewCall();
            var result = new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1), m_bLeaderboardFound = 1 };
            SteamAPI.Post(() => CallResult<LeaderboardFindResult_t>.Complete(call, result));
            return call;
        }

        // Keeps the score at once; no result is posted for the returned call.
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            ulong index = hSteamLeaderboard.m_SteamLeaderboard - 1;
            if (!SteamAPI.initialized || index >= (ulong)stored.Leaderboards.Count) return new SteamAPICall_t(0);
            Board board = stored.Leaderboards[(int)index];
            // pScoreDetails, cScoreDetailsCount and the upload method are ignored here: every
            // upload keeps the better score and no details are stored, unlike Steam, which stores
            // up to cScoreDetailsCount details with the score.
            bool better = board.Score == null
                || (board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? nScore < board.Score : nScore > board.Score);
            if (better)
            {
                board.Score = nScore;
                WriteFile();
            }
            return SteamAPI.NewCall();
        }

        // Stand-in only, not a Steamworks call: the local user's kept score on a leaderboard, read
        // from the file, for tests.
        public static bool TryGetLeaderboardScore(string leaderboardName, out int score)
        {
            Board board = ReadFile().Leaderboards.Find(b => b.Name == leaderboardName);
            score = board != null && board.Score != null ? board.Score.Value : 0;
            return board != null && board.Score != null;
        }
    }
}
