// Job 15, level flow: a level scene as its scene file would hold it (Scenes.FlowLevel: Level, camera,
// combat manager, player, HUD, countdown, timer, level triggers and actions), loaded and run by the
// frame loop.
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Job15LevelFlowTests : GameTest
{
    private static void LoadLevel()
    {
        Scenes.FreshProfile();
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.setLevel(11);
        SceneManager.RegisterScene(11, "Level_11", Scenes.FlowLevel);
        SceneManager.RegisterScene(12, "TaskComplete_Web", () => new GameObject("Results"));
        SceneManager.LoadScene(11);
        PlayerLoop.Frame();
    }

    private static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    [Fact]
    public void Level_counts_down_runs_the_timer_and_completes_to_the_task_complete_screen()
    {
        LoadLevel();
        PlayerLoop.Frame();
        Level level = Level.instance;
        Assert.Equal(LevelState.playing, level.state);
        Assert.Equal(11, Level.currentLevelNum);
        Assert.Equal("X 3", Find<LivesDisplay>("Lives").GetComponentInChildren<TextMeshPro>().text);
        Assert.True(level.isCountDown);
        Assert.False(Find<Trigger>("LevelStart").isActive);

        PlayerLoop.RunFor(3.1f);
        Assert.False(level.isCountDown);
        Assert.True(level.timerStarted);
        Assert.True(Find<Trigger>("LevelStart").isActive);

        PlayerLoop.RunFor(2f);
        Assert.Equal("0:02", Find<TextMeshPro>("TimeText").text);
        Assert.Equal(2, SaveManager.timeLeft);

        Find<Trigger>("Exit").Touch();
        Assert.Equal(12, SaveManager.getLevel());
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "TaskComplete_Web", 600));
        Assert.Equal(12, SteamPlayerPrefs.GetInt("levelToLoad", 0));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Last_life_lost_is_game_over_which_holds_the_timer_and_restarts_the_level()
    {
        LoadLevel();
        PlayerLoop.RunFor(3.5f);
        Player player = Player.instance;
        TextMeshPro lives = Find<LivesDisplay>("Lives").GetComponentInChildren<TextMeshPro>();

        player.lives = 0;
        PlayerLoop.Frame();
        Assert.Equal("X 0", lives.text);
        Assert.False(Level.instance.isGameoverByLive);

        player.OnDeath();
        Assert.True(Level.instance.isGameoverByLive);
        Assert.True(Level.instance.checkSpecialPaused());
        string shown = Find<TextMeshPro>("TimeText").text;
        PlayerLoop.RunFor(1f);
        Assert.Equal(shown, Find<TextMeshPro>("TimeText").text);  // the timer holds
        Assert.Equal("X 0", lives.text);                           // -1 is shown clamped
        Assert.Equal(-1, SaveManager.lives);

        Level old = Level.instance;
        Assert.True(PlayerLoop.RunUntil(() => Level.instance != old, 200));
        PlayerLoop.Frame();
        Assert.False(Level.instance.isGameoverByLive);
        Assert.Equal(3, Player.instance.lives);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Pause_resume_and_time_bonus_act_on_the_level_and_its_timer()
    {
        LoadLevel();
        PlayerLoop.RunFor(5.1f);  // 3 s countdown, then 2 s on the clock
        TextMeshPro time = Find<TextMeshPro>("TimeText");
        Trigger onPaused = Find<Trigger>("OnPaused");
        Assert.Equal("0:02", time.text);

        Find<Trigger>("Pause").Touch();
        PlayerLoop.Frame();
        Assert.True(Level.instance.paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(LevelState.paused, Level.instance.state);
        Assert.Equal(1, onPaused.triggerCount);
        PlayerLoop.RunFor(2f);
        Assert.Equal("0:02", time.text);

        Find<Trigger>("Resume").Touch();
        PlayerLoop.Frame();
        Assert.False(Level.instance.paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(LevelState.playing, Level.instance.state);
        Assert.Equal(1, onPaused.triggerCount);

        Find<Trigger>("Bonus").Touch();  // takes 1.5 s off the clock
        PlayerLoop.RunFor(0.5f);
        Assert.Equal("0:01", time.text);
        Assert.Equal(1, SaveManager.timeLeft);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Checkpoint_moves_its_spawn_points_heals_and_lights_after_the_spin()
    {
        LoadLevel();
        CheckPoint check = Find<CheckPoint>("Check");
        Player.instance.health = 1;
        Assert.Equal("off", check.portraitSprite.CurrentSprite.name);

        Find<Trigger>("CheckTrigger").Touch();
        Assert.Equal(new Vector3(12, 0, 0), GameObject.Find("Spawn").transform.position);
        Assert.Same(check, Find<SpawnPoint>("Spawn").currentCheckPoint);
        Assert.Equal(Player.instance.defaultHealth, Player.instance.health);
        PlayerLoop.RunFor(1f);
        Assert.False(check.checkPointActive);  // still spinning
        PlayerLoop.RunFor(1.1f);
        Assert.True(check.checkPointActive);
        Assert.Equal("on", check.portraitSprite.CurrentSprite.name);

        check.DoReset();
        Assert.False(check.checkPointActive);
        Assert.Equal("off", check.portraitSprite.CurrentSprite.name);
        Assert.Empty(PlayerLoop.Errors);
    }
}
