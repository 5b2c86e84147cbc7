// Job 13, achievements and lifetime stats: the game's counters and unlocks in a running level (the
// level of Scenes.FlowLevel plus a combo achievement and a crate), reaching the Steamworks
// stand-in through the real SteamManager, and read back after a fresh start.
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class Job13AchievementsTests : GameTest
{
    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static void BuildLevel()
    {
        Scenes.FlowLevel();
        Object.FindObjectOfType<Player>().maxComboLevel = 150;

        GameObject combo = Inactive("Combo5");
        TriggerByCombo five = combo.AddComponent<TriggerByCombo>();
        five.numberOfCombo = 5;
        TriggerByVolume zone = combo.AddComponent<TriggerByVolume>();
        ComboAchievementAction action = combo.AddComponent<ComboAchievementAction>();
        action.achievementID = "ACH_COMBO_5";
        Scenes.Link(action, five);
        Scenes.Link(action, zone);

        GameObject crate = Inactive("Crate");
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<tk2dSprite>();
        crate.AddComponent<tk2dSpriteAnimator>();
        Breakable breakable = crate.AddComponent<Breakable>();
        breakable.pieces = new BreakablePiece[0];
        breakable.achievementCrate = true;
        breakable.healthDropAmount = 0;
        breakable.currencyDropRange = new int[0];
        SpawnPoint spawn = Inactive("CrateSpawn").AddComponent<SpawnPoint>();
        spawn.objectPrefab = crate;
        spawn.includePrefab = true;
        spawn.maxObjects = 1;
        combo.SetActive(true);
        crate.SetActive(true);
        spawn.gameObject.SetActive(true);
    }

    private static void StartLevel()
    {
        Scenes.FreshProfile();
        SaveManager.clearDictionary();
        SaveManager.init();
        SceneManager.RegisterScene(11, "Level_11", BuildLevel);
        SceneManager.RegisterScene(12, "TaskComplete_Web", () => new GameObject("Results"));
        SceneManager.LoadScene(11);
        PlayerLoop.Run(2);
    }

    private static bool Achieved(string id)
    {
        bool achieved;
        return SteamUserStats.GetAchievement(id, out achieved) && achieved;
    }

    private static int Stat(string name)
    {
        int value;
        Assert.True(SteamUserStats.GetStat(name, out value));
        return value;
    }

    [Fact]
    public void Combo_achievement_and_smashed_crate_reach_steam_and_last_to_the_next_run()
    {
        StartLevel();
        Player.instance.comboCounter.comboLevel = 4;
        PlayerLoop.Frame();
        Assert.False(Achieved("ACH_COMBO_5"));
        Player.instance.comboCounter.comboLevel = 5;
        PlayerLoop.Frame();
        Assert.True(Achieved("ACH_COMBO_5"));

        Breakable crate = Object.FindObjectOfType<Breakable>();
        crate.TakeHit(new HitInfo { attacker = Player.instance, victim = crate, damage = 1000 });
        Assert.True(crate.broken);
        PlayerLoop.Frame();  // SteamManager stores the changed stats once a frame
        Assert.Equal(1, Stat("TotalCrateSmashed"));
        Assert.Empty(PlayerLoop.Errors);

        PlayerLoop.Reset();  // a fresh start of the game reads them back from Steam
        Assert.True(SteamManager.Initialized);
        Assert.Equal(1, SteamManager.StatsAndAchievements.TotalCrateSmashed);
        Assert.True(Achieved("ACH_COMBO_5"));
    }

    [Fact]
    public void Combo_rules_a_volume_clears_the_combo_once_and_over_100_hits_unlocks_outside_level_0()
    {
        StartLevel();
        TriggerByVolume zone = Object.FindObjectOfType<TriggerByVolume>();
        ComboCounter counter = Player.instance.comboCounter;
        counter.comboLevel = 3;
        zone.Touch();
        Assert.Equal(0, counter.comboLevel);
        Assert.False(Achieved("ACH_COMBO_5"));
        counter.comboLevel = 3;
        zone.Touch();
        Assert.Equal(3, counter.comboLevel);

        Level.currentLevelNum = 0;
        counter.comboLevel = 101;
        Assert.False(Achieved("ACH_100_COMBO"));
        Level.currentLevelNum = 11;
        counter.comboLevel = 100;
        Assert.False(Achieved("ACH_100_COMBO"));
        counter.comboLevel = 101;
        Assert.True(Achieved("ACH_100_COMBO"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(11, true, "ACH_GET_HIRED ACH_PERFECT_RUN")]
    [InlineData(11, false, "ACH_GET_HIRED")]
    [InlineData(27, true, "ACH_PERFECT_RUN ACH_COMPLETE_GAME")]
    [InlineData(5, true, "")]
    public void Completing_a_level_unlocks_by_level_and_health(int level, bool fullHealth, string expected)
    {
        StartLevel();
        Level.currentLevelNum = level;
        if (!fullHealth) Player.instance.health -= 1;
        GameObject.Find("Exit").GetComponent<Trigger>().Touch();
        foreach (string id in new[] { "ACH_GET_HIRED", "ACH_PERFECT_RUN", "ACH_COMPLETE_GAME" })
            Assert.Equal(expected.Contains(id), Achieved(id));
        Assert.Empty(PlayerLoop.Errors);
    }
}
