// Job 12, results: the task complete screen as its scene holds it (StatsManager counting the lines,
// TrophyManager recording and showing the medal), fed by what the level left in SaveManager, with
// the leaderboards reached through the real SteamManager.
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

/// <summary>
/// Builds the task complete screen in code, fills SaveManager and Level with what a finished level
/// 11 leaves, and checks the score, saved records, medals, stickers and leaderboard posts through
/// the frame loop. FinishLevel sets the level's results, LoadResults registers BuildResults as the
/// builder of scene 12 and loads it in one frame, and the tests then run frames until the screen's
/// menu is enabled, which marks the end of the counting. Visit chains these for repeat runs, and
/// records saved by earlier visits carry into later ones.
/// </summary>
public class Job12ResultsTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test begins from a fresh profile.
    /// </summary>
    public Job12ResultsTests() { Scenes.FreshProfile(); }

    /// <summary>
    /// Every medal starts on index 0, the locked frame, and the sprite names TrophyManager is given
    /// must all be in this collection, since Shown reads the current sprite's name.
    /// </summary>
    private static readonly tk2dSpriteCollectionData Sprites = new tk2dSpriteCollectionData(
        "blankFrame", "CookieBronze", "CookieSilver", "CookieGold", "TrophyBronze", "TrophySilver", "TrophyGold");

    /// <summary>
    /// Each medal is a sprite on its first frame with a Sparkle particle system beneath it.
    /// </summary>
    private static tk2dSprite Medal(string name, Transform parent)
    {
        tk2dSprite s = Add<tk2dSprite>(name, parent);
        s.SetSprite(Sprites, 0);
        Add<ParticleSystem>("Sparkle", s.transform);
        return s;
    }

    private static void BuildResults()
    {
        var root = new GameObject("Results");
        // The root stays inactive while the references are filled in, so none of the components
        // wakes before its fields are set; activating it at the end wakes them all together.
        root.SetActive(false);
        Transform r = root.transform;
        StatsManager stats = Add<AudioSource>("Stats", r).gameObject.AddComponent<StatsManager>();
        stats.coins = Add<TextMeshPro>("Coins", r);
        stats.time = Add<TextMeshPro>("Time", r);
        stats.kills = Add<TextMeshPro>("Kills", r);
        stats.combo = Add<TextMeshPro>("Combo", r);
        stats.lives = Add<TextMeshPro>("Lives", r);
        stats.broken = Add<TextMeshPro>("Broken", r);
        stats.grub = Add<TextMeshPro>("Grub", r);
        stats.comboStatTable = Add<TextMeshPro>("ComboTable", r);
        stats.score = Add<TextMeshPro>("Score", r);
        stats.hscore = Add<TextMeshPro>("HighScore", r);
        stats.partComboHit = Add<ParticleSystem>("ComboHit", r);
        stats.newHiScoreSprite = Medal("NewHighScore", r);

        TrophyManager trophies = Add<TrophyManager>("Trophies", r);
        trophies.bronzeCoinSpriteName = "CookieBronze";
        trophies.silverCoinSpriteName = "CookieSilver";
        trophies.goldCoinSpriteName = "CookieGold";
        trophies.lockedCoinSpriteName = "blankFrame";
        trophies.bronzeTrophyName = "TrophyBronze";
        trophies.silverTrophyName = "TrophySilver";
        trophies.goldTrophyName = "TrophyGold";
        trophies.bronze = Medal("Bronze", r);
        trophies.silver = Medal("Silver", r);
        trophies.gold = Medal("Gold", r);
        trophies.trophy = Medal("Trophy", r);
        trophies.statsManager = stats;
        trophies.stickers = Add<TextMeshPro>("Stickers", r);
        trophies.menuSelection = Add<MenuSelection>("Menu", r);
        // The Next button runs on its own rather than waiting on a GUIManager, since this scene
        // has none.
        GUIButton next = Medal("Next", trophies.menuSelection.transform).gameObject.AddComponent<GUIButton>();
        next.operateIndependant = true;
        trophies.menuSelection.menuButtons.Add(next);
        Trigger skip = Add<Trigger>("SkipTrigger", r);
        skip.operateIndependant = true;
        // SkipStatsAction is internal to the game's assembly: placed and set up as the scene would.
        System.Type type = typeof(StatsManager).Assembly.GetType("SkipStatsAction");
        // The type is fetched by name and created through AddComponent(Type), because the test
        // cannot name it directly.
        var skipAction = (Action)Add<Transform>("Skip", r).gameObject.AddComponent(type);
        // Its affected field is set by reflection for the same reason, pointing the skip at this
        // StatsManager.
        type.GetField("affected").SetValue(skipAction, stats);
        Scenes.Link(skipAction, skip);
        root.SetActive(true);
    }

    // What level 11 leaves behind when it is completed.
    private static void FinishLevel(int coins, int timeTaken, int kills, int combo)
    {
        // Clearing and reinitialising the level temps first means the values set below are the
        // only results of this run.
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.ResetLevelTemps();
        SaveManager.levelCoins = coins;
        // timeLeft takes the time taken: with Level.levelTime 300, a time of 100 gives a bonus of
        // (300-100)*10 = 2000 and shows as 1:40.
        SaveManager.timeLeft = timeTaken;
        SaveManager.levelkills = kills;
        SaveManager.setMaxCombo(combo);
        // Two lives and one broken add 2*50 + 1*100 = 200 to every score, the base figure the
        // medal cases build on.
        SaveManager.lives = 2;
        SaveManager.broken = 1;
        // One sticker out of the two in stickerList, shown as 1/2.
        SaveManager.levelStickers.Add(2);
        Level.currentLevelNum = 11;
        Level.levelTime = 300;
        // Medal thresholds: a score of 4000 lies between silver and gold, so it earns silver.
        Level.bronzeScore = 1000;
        Level.silverScore = 3000;
        Level.goldScore = 5000;
        Level.stickerList = new List<int> { 1, 2 };
        // The key binds are loaded before the keys are turned on, so a key press can end the
        // counting early.
        Object.Instantiate(Resources.Load("CustomKeyBinds"));
        Scenes.KeysOn();
    }

    private static TrophyManager Visit(int coins, int timeTaken)
    {
        // Resetting the loop clears the previous screen; the saved records stay, which the records
        // test depends on.
        PlayerLoop.Reset();
        FinishLevel(coins, timeTaken, 0, 0);
        TrophyManager screen = LoadResults();
        // The result of RunUntil is not checked here; up to 900 frames are allowed for the
        // counting.
        PlayerLoop.RunUntil(() => screen.menuSelection.enabled, 900);
        return screen;
    }

    private static TrophyManager LoadResults()
    {
        // The builder is registered under index 12 and the scene's name, and the single frame
        // after LoadScene builds it.
        SceneManager.RegisterScene(12, "TaskComplete_Web", BuildResults);
        SceneManager.LoadScene("TaskComplete_Web");
        PlayerLoop.Frame();
        return Object.FindObjectOfType<TrophyManager>();
    }

    /// <summary>
    /// Found by object name, so each text read this way needs a unique name in the scene.
    /// </summary>
    private static string Text(string name) { return GameObject.Find(name).GetComponent<TextMeshPro>().text; }

    private static string Shown(tk2dSprite s) { return s.CurrentSprite.name; }

    [Fact]
    public void Results_count_the_level_up_save_the_records_award_the_medal_and_post_the_leaderboards()
    {
        FinishLevel(coins: 20, timeTaken: 100, kills: 3, combo: 12);
        // Read before the screen loads, since the results add the level's coins to the wallet.
        int walletBefore = SaveManager.getCoins();
        TrophyManager screen = LoadResults();
        // 20*15 + (300-100)*10 + 3*100 + 12*100 + 2*50 + 1*100 = 4000: silver.
        Assert.Equal(4000, SaveManager.getScore());
        Assert.Equal(4000, SaveManager.getHighScore(11));
        Assert.Equal(100, SaveManager.getLevelTime(11));
        Assert.Equal(walletBefore + 20, SaveManager.getCoins());
        Assert.Equal(SaveManager.Trophies.Silver, SaveManager.getTrophy(11));
        Assert.Equal("1/2", Text("Stickers"));
        // The score is saved at once, but one frame is not enough to finish counting, so the menu
        // is still off.
        Assert.False(screen.menuSelection.enabled);

        Assert.True(PlayerLoop.RunUntil(() => screen.menuSelection.enabled, 600));
        Assert.Equal("20", Text("Coins"));
        Assert.Equal("1:40", Text("Time"));
        Assert.Equal("12", Text("Combo"));
        Assert.Equal("4,000", Text("Score"));
        Assert.Equal("4,000", Text("HighScore"));
        Assert.Equal("CookieBronze", Shown(screen.bronze));
        Assert.Equal("CookieSilver", Shown(screen.silver));
        Assert.Equal("blankFrame", Shown(screen.gold));
        Assert.Equal("TrophySilver", Shown(screen.trophy));
        // The first run is always a new high score, so its sprite is shown.
        Assert.True(screen.statsManager.newHiScoreSprite.CachedRenderer.enabled);

        int board;
        Assert.True(SteamUserStats.TryGetLeaderboardScore("Score", out board));
        Assert.Equal(4000, board);
        Assert.True(SteamUserStats.TryGetLeaderboardScore("Combo", out board));
        Assert.Equal(12, board);
        // The wallet pref grows by exactly the level's coins.
        Assert.Equal(20, SteamPlayerPrefs.GetInt("coins", 0) - walletBefore);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_skip_finishes_the_first_counting_line_and_a_key_press_shows_the_medals_at_once()
    {
        // 200*15 + (300-10)*10 + 50*100 + 40*100 + 200 = 15100, well past gold.
        FinishLevel(coins: 200, timeTaken: 10, kills: 50, combo: 40);
        TrophyManager screen = LoadResults();
        PlayerLoop.Frame();
        GameObject.Find("SkipTrigger").GetComponent<Trigger>().Touch();
        Assert.Equal("200", Text("Coins"));
        Assert.NotEqual("40", Text("Combo"));
        Assert.False(screen.statsManager.getStatLine(1));
        // Return is held for a single frame; that alone ends the rest of the counting and shows
        // the gold medal.
        Input.Press(KeyCode.Return);
        PlayerLoop.Frame();
        Input.Release(KeyCode.Return);
        Assert.True(PlayerLoop.RunUntil(() => screen.menuSelection.enabled, 120));
        Assert.Equal("40", Text("Combo"));  // the line the key skipped shows its total
        Assert.Equal("CookieGold", Shown(screen.gold));
        Assert.Equal("TrophyGold", Shown(screen.trophy));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(0, SaveManager.Trophies.None, "blankFrame")]      // 200
    [InlineData(60, SaveManager.Trophies.Bronze, "TrophyBronze")] // 1100
    [InlineData(200, SaveManager.Trophies.Silver, "TrophySilver")] // 3200
    [InlineData(400, SaveManager.Trophies.Gold, "TrophyGold")]    // 6200
    public void The_score_decides_the_medal(int coins, SaveManager.Trophies medal, string trophy)
    {
        // A time of 300 equals the level time, so only coins*15 + 200 counts: 60 coins give 1100,
        // just over bronze.
        TrophyManager screen = Visit(coins, 300);  // no time bonus: coins*15 + 200
        Assert.Equal(coins * 15 + 200, SaveManager.getScore());
        Assert.Equal(medal, SaveManager.getTrophy(11));
        Assert.Equal(trophy, Shown(screen.trophy));
        Assert.Equal(medal >= SaveManager.Trophies.Bronze ? "CookieBronze" : "blankFrame", Shown(screen.bronze));
        Assert.Equal(medal == SaveManager.Trophies.Gold ? "CookieGold" : "blankFrame", Shown(screen.gold));
    }

    [Fact]
    public void Records_only_improve_across_runs_leaderboards_keep_the_best_and_all_gold_is_platinum()
    {
        Visit(400, 250);  // 6200 + 500
        // 200 + (300-290)*10 = 300 is lower and slower, so the high score 6700 and the time 250
        // from the first visit are kept.
        TrophyManager screen = Visit(0, 290);  // 200 + 100, slower
        Assert.Equal(300, SaveManager.getScore());
        Assert.Equal(6700, SaveManager.getHighScore(11));
        Assert.Equal(250, SaveManager.getLevelTime(11));
        Assert.Equal(SaveManager.Trophies.Gold, SaveManager.getTrophy(11));
        Assert.Equal("300", Text("Score"));
        Assert.Equal("6,700", Text("HighScore"));
        Assert.Equal(0f, GameObject.Find("Kills").transform.position.x);   // a line with nothing to count is shown too
        Assert.False(screen.statsManager.newHiScoreSprite.CachedRenderer.enabled);

        // The time board takes the total of levels 11 to 27 (23 is not one) once all have a time.
        int board;
        // No time is posted while levels 12 to 27 have none.
        Assert.False(SteamUserStats.TryGetLeaderboardScore("Time", out board));
        bool platinum;
        for (int i = 12; i <= 27; i++)
        {
            SaveManager.setLevelTime(i, 100);
            SaveManager.setHighScore(i, 1000);
            SaveManager.setTrophy(i, SaveManager.Trophies.Gold);
        }
        // Level 23's huge values would swamp the totals if it were counted: the 15 other levels
        // add 15*100 time and 15*1000 score.
        SaveManager.setLevelTime(23, 100000);
        SaveManager.setHighScore(23, 100000);
        SteamPlayerPrefs.Save();
        Assert.True(SteamUserStats.GetAchievement("ACH_PLATINUM", out platinum));
        // The loop alone does not grant the achievement; it comes only when a results screen is
        // visited.
        Assert.False(platinum);
        // 260 is slower than 250, so level 11 keeps 250 for the time total.
        Visit(0, 260);
        Assert.True(SteamUserStats.GetAchievement("ACH_PLATINUM", out platinum));
        Assert.True(platinum);  // gold on every level
        Assert.True(SteamUserStats.TryGetLeaderboardScore("Time", out board));
        Assert.Equal(250 + 15 * 100, board);
        Assert.True(SteamUserStats.TryGetLeaderboardScore("Score", out board));
        Assert.Equal(6700 + 15 * 1000, board);
        Assert.True(SteamUserStats.TryGetLeaderboardScore("Coin", out board));
        Assert.Equal(400, board);  // the coins collected over all runs
    }

    [Fact]
    public void Level_select_shows_each_levels_best_medal_and_the_best_combo()
    {
        // A combo of 23 is saved as level 11's best, which ComboString shows.
        FinishLevel(0, 0, 0, 23);
        // Silver on level 11 shows the bronze and silver cookies, with gold left on the locked
        // frame but visible.
        SaveManager.setTrophy(11, SaveManager.Trophies.Silver);
        var medals = new Dictionary<int, TaskSelectTrophyManager>();
        foreach (int level in new[] { 11, 13 })
        {
            var go = new GameObject("Level" + level);
            // Inactive during setup so TaskSelectTrophyManager wakes with its level and sprites
            // set.
            go.SetActive(false);
            LevelSelectButton button = Medal("Button", go.transform).gameObject.AddComponent<LevelSelectButton>();
            button.levelId = level;
            TaskSelectTrophyManager m = go.AddComponent<TaskSelectTrophyManager>();
            m.levelSelectButton = button;
            m.level = level;
            m.bronze = Medal("Bronze", go.transform);
            m.silver = Medal("Silver", go.transform);
            m.gold = Medal("Gold", go.transform);
            medals[level] = m;
            go.SetActive(true);
        }
        ComboString best = new GameObject("BestCombo").AddComponent<ComboString>();
        // Two frames let every component start and show its medals.
        PlayerLoop.Run(2);

        Assert.Equal("CookieBronze", Shown(medals[11].bronze));
        Assert.Equal("CookieSilver", Shown(medals[11].silver));
        Assert.Equal("blankFrame", Shown(medals[11].gold));
        Assert.True(medals[11].gold.CachedRenderer.enabled);
        Assert.False(medals[13].levelSelectButton.isActive);  // level 12 has no medal yet
        Assert.False(medals[13].bronze.CachedRenderer.enabled);
        Assert.False(medals[13].gold.CachedRenderer.enabled);
        Assert.Equal("23", best.text);
        Assert.Empty(PlayerLoop.Errors);
    }
}
