using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Lifetime counters kept as Steam stats (named as the properties) and achievement unlocks.
/// Changed counters are stored once a frame by SteamManager. Without Steam the counters only
/// count in memory. Changes made before Steam has sent the stored values are replaced by them.
/// </summary>
public class SteamStatsAndAchievements
{
    private bool received;
    private bool changed;
    private readonly Dictionary<string, int> stats = new Dictionary<string, int>();
    private Callback<UserStatsReceived_t> userStatsReceived;

    private static readonly string[] statNames =
    {
        "TotalBackSmashesGiven", "TotalCrateSmashed", "TotalDodocoDefeated", "TotalFireball",
        "TotalMoves", "TotalParry", "TotalPerks", "TotalSmashesGiven", "TotalSticker",
        "TotalUppercut", "TotalWallSmashed"
    };

    public SteamStatsAndAchievements(bool steamRunning)
    {
        if (!steamRunning)
            return;

        userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        SteamUserStats.RequestCurrentStats();
    }

    public int TotalBackSmashesGiven { get { return Get(nameof(TotalBackSmashesGiven)); } set { Set(nameof(TotalBackSmashesGiven), value); } }
    public int TotalCrateSmashed { get { return Get(nameof(TotalCrateSmashed)); } set { Set(nameof(TotalCrateSmashed), value); } }
    public int TotalDodocoDefeated { get { return Get(nameof(TotalDodocoDefeated)); } set { Set(nameof(TotalDodocoDefeated), value); } }
    public int TotalFireball { get { return Get(nameof(TotalFireball)); } set { Set(nameof(TotalFireball), value); } }
    public int TotalMoves { get { return Get(nameof(TotalMoves)); } set { Set(nameof(TotalMoves), value); } }
    public int TotalParry { get { return Get(nameof(TotalParry)); } set { Set(nameof(TotalParry), value); } }
    public int TotalPerks { get { return Get(nameof(TotalPerks)); } set { Set(nameof(TotalPerks), value); } }
    public int TotalSmashesGiven { get { return Get(nameof(TotalSmashesGiven)); } set { Set(nameof(TotalSmashesGiven), value); } }
    public int TotalSticker { get { return Get(nameof(TotalSticker)); } set { Set(nameof(TotalSticker), value); } }
    public int TotalUppercut { get { return Get(nameof(TotalUppercut)); } set { Set(nameof(TotalUppercut), value); } }
    public int TotalWallSmashed { get { return Get(nameof(TotalWallSmashed)); } set { Set(nameof(TotalWallSmashed), value); } }

    /// <summary>
    /// Unlocks and stores the achievement unless it is already unlocked.
    /// </summary>
    public void UnlockAchievement(string achievementID)
    {
        bool achieved;
        if (!received || !SteamUserStats.GetAchievement(achievementID, out achieved) || achieved)
            return;

        SteamUserStats.SetAchievement(achievementID);
        SteamUserStats.StoreStats();
        changed = false;
    }

    public void StoreIfChanged()
    {
        if (changed && received && SteamUserStats.StoreStats())
            changed = false;
    }

    /// <summary>
    /// Stores what is left and stops listening; called before the Steam API shuts down.
    /// </summary>
    public void Close()
    {
        StoreIfChanged();
        if (userStatsReceived != null)
            userStatsReceived.Unregister();
    }

    private int Get(string name)
    {
        int value;
        stats.TryGetValue(name, out value);
        return value;
    }

    private void Set(string name, int value)
    {
        stats[name] = value;
        if (received && SteamUserStats.SetStat(name, value))
            changed = true;
    }

    private void OnUserStatsReceived(UserStatsReceived_t result)
    {
        if (result.m_eResult != EResult.k_EResultOK)
            return;

        received = true;
        foreach (string name in statNames)
        {
            int value;
            if (SteamUserStats.GetStat(name, out value))
                stats[name] = value;
        }
    }
}
