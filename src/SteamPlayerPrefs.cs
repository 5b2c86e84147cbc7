/*
 * Provides a key/value store with the same calls as Unity's PlayerPrefs. When SteamManager reports
 * it is initialized, every value is kept as a string in one static dictionary; otherwise each call
 * is passed straight to PlayerPrefs. The static constructor fills the dictionary from a Steam
 * Remote Storage file by decoding UTF-8 text, then Base64, then BSON. Save runs that chain in
 * reverse and writes the file. In Steam mode the setters only change memory, so nothing reaches
 * Steam until Save runs, which the MonoBehaviour does on quit. In the editor the file is neither
 * read nor written.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

/// <summary>
/// Unity calls OnApplicationQuit only on components that exist in a scene, so an instance must be
/// added to a GameObject for saving on quit to happen.
/// </summary>
public class SteamPlayerPrefsSaveOnExit : MonoBehaviour {
    private void OnApplicationQuit() {
        SteamPlayerPrefs.Save();
    }
}

public sealed class SteamPlayerPrefs {
    private static Dictionary<string, string> m_Dict = new Dictionary<string, string>();
    private static string SaveFileName = "PlayerPrefs.sav";

    /// <summary>
    /// Runs once, on first use of any member. If Steam is not initialized yet or this is the
    /// editor, the dictionary stays empty, and Steam-mode getters then return their defaults.
    /// </summary>
    static SteamPlayerPrefs() {
        Debug.Log("SteamPlayerPrefs()");
        if (!SteamManager.Initialized) {
            return;
        } else if (Application.isEditor) {
            return;
        }

        if (SteamRemoteStorage.FileExists(SaveFileName)) {
            int fs = SteamRemoteStorage.GetFileSize(SaveFileName);
            byte[] data = new byte[fs];
            int i = SteamRemoteStorage.FileRead(SaveFileName, data, data.Length);
            Debug.Log("FileRead ret: " + i);

            try {
                // Holds the most recent property name; each value token is stored under it. For
                // example, a document holding volume set to "0.5" yields m_Dict["volume"] = "0.5".
                // Start and end tokens have a null Value and are skipped.
                string key = String.Empty;

                using (var dataStream = new System.IO.MemoryStream(System.Convert.FromBase64String(System.Text.Encoding.UTF8.GetString(data)))) {
                    using (var reader = new BsonReader(dataStream)) {
                        while (reader.Read()) {
                            if (reader.Value != null) {
                                if (reader.TokenType == JsonToken.PropertyName)
                                    key = (string)reader.Value;
                                else
                                    m_Dict[key] = (string)reader.Value;
                            }
                        }
                    }
                }
            } catch (DirectoryNotFoundException) {
            } catch (FileNotFoundException) {
            } catch (Exception e) {
                // Any other failure, such as text that is not valid Base64, is only logged, and
                // entries read before the failure stay in the dictionary.
                Debug.LogError(e);
            }
        }
    }

    /// <summary>
    /// Clears memory only; the Steam file keeps the old entries until Save overwrites it.
    /// </summary>
    public static void DeleteAll() {
        if (SteamManager.Initialized) {
            m_Dict.Clear();
        } else {
            PlayerPrefs.DeleteAll();
        }        
    }

    public static void DeleteKey(string key) {
        if (SteamManager.Initialized) {
            m_Dict.Remove(key);
        } else {
            PlayerPrefs.DeleteKey(key);
        }        
    }

    public static float GetFloat(string key, float defaultValue = 0F) {
        if (SteamManager.Initialized) {
            string value;
            var gotValue = m_Dict.TryGetValue(key, out value);
            if (gotValue) {
                try {
                    // A stored string that cannot be parsed returns 0, not defaultValue.
                    return System.Convert.ToSingle(value);
                } catch (FormatException) {
                    return 0;
                }
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
    }

    public static int GetInt(string key, int defaultValue = 0) {
        if (SteamManager.Initialized) {
            string value;
            var gotValue = m_Dict.TryGetValue(key, out value);
            if (gotValue) {
                try {
                    // For example, "42" gives 42, while "4.2" throws FormatException and returns
                    // 0.
                    return System.Convert.ToInt32(value);
                } catch (FormatException) {
                    return 0;
                }
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
    }

    public static string GetString(string key, string defaultValue = "") {
        if (SteamManager.Initialized) {
            string value;
            var gotValue = m_Dict.TryGetValue(key, out value);
            if (gotValue) {
                return value;
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetString(key, defaultValue);
        }
    }

    public static bool HasKey(string key) {
        if (SteamManager.Initialized) {
            return m_Dict.ContainsKey(key);
        } else {
            return PlayerPrefs.HasKey(key);
        }        
    }

    /// <summary>
    /// Serializes the dictionary as one BSON document of string properties and encodes it as
    /// Base64. Base64 is ASCII, so the UTF-8 byte count equals the character count.
    /// </summary>
    public static void Save() {
        try {
            byte[] data;
            using (var dataStream = new System.IO.MemoryStream()) {
                using (var writer = new BsonWriter(dataStream)) {
                    var ser = new JsonSerializer();
                    ser.Serialize(writer, m_Dict);
                    var base64 = System.Convert.ToBase64String(dataStream.ToArray());
                    data = new byte[Encoding.UTF8.GetByteCount(base64)];
                    Encoding.UTF8.GetBytes(base64, 0, base64.Length, data, 0);
                }
            }

            if (!Application.isEditor) {
                // Replaces the whole file; the returned success flag is only logged.
                var b = SteamRemoteStorage.FileWrite(SaveFileName, data, data.Length);
                Debug.Log("FileWrite " + b);
            }
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }

    public static void SetFloat(string key, float value) {
        if (SteamManager.Initialized) {
            // Stored as text and parsed back by GetFloat with System.Convert.
            m_Dict[key] = value.ToString();
        } else {
            PlayerPrefs.SetFloat(key, value);
        }
    }

    public static void SetInt(string key, int value) {
        if (SteamManager.Initialized) {
            m_Dict[key] = value.ToString();
        } else {
            PlayerPrefs.SetInt(key, value);
        }
    }

    public static void SetString(string key, string value) {
        if (SteamManager.Initialized) {
            m_Dict[key] = value;
        } else {
            PlayerPrefs.SetString(key, value);
        }
    }
}
