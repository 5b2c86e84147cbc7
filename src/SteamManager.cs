using UnityEngine;
using Steamworks;

/// <summary>
/// Starts the Steam API and holds the lifetime stats, achievements and leaderboards. It creates
/// itself, kept across scene loads, on the first use of any of its static members.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    private bool initialized;
    private SteamStatsAndAchievements statsAndAchievements;
    private SteamLeaderboards leaderboards;

    private static SteamManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Awake sets instance.
                new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// False when Steam is not running; the save data then goes to PlayerPrefs.
    /// </summary>
    public static bool Initialized
    {
        get { return Instance.initialized; }
    }

    public static SteamStatsAndAchievements StatsAndAchievements
    {
        get { return Instance.statsAndAchievements; }
    }

    public static SteamLeaderboards Leaderboards
    {
        get { return Instance.leaderboards; }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // The settings' cloud file is written when the game quits; this object lives until then.
        gameObject.AddComponent<SteamPlayerPrefsSaveOnExit>();

        initialized = SteamAPI.Init();
        if (!initialized)
        {
            Debug.Log("SteamManager: Steam is not running, stats and achievements are off.");
        }

        statsAndAchievements = new SteamStatsAndAchievements(initialized);
        leaderboards = new SteamLeaderboards(initialized);

        // Delivers whatever is ready already, so the stats can be there before the first Update.
        if (initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void Update()
    {
        if (!initialized)
            return;

        SteamAPI.RunCallbacks();
        statsAndAchievements.StoreIfChanged();
    }

    private void OnDestroy()
    {
        if (instance != this)
            return;

        instance = null;
        if (initialized)
        {
            statsAndAchievements.Close();
            SteamAPI.Shutdown();
        }
    }
}
