// Job 15, level flow: a level scene as its scene file would hold it (Level, camera, combat manager,
// player, HUD, countdown, timer, level triggers and actions), loaded and run by the frame loop.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class Job15LevelFlowTests : GameTest
{
    // Objects are built inactive and woken together at the end, so Awake sees the fields set, as
    // after a scene load.
    private static readonly List<GameObject> built = new List<GameObject>();

    private static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        built.Add(go);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    private static void WakeAll()
    {
        for (int i = built.Count - 1; i >= 0; i--) built[i].SetActive(true);
        built.Clear();
    }

    private static tk2dSpriteAnimator Animator(string name, Transform parent)
    {
        var collection = new tk2dSpriteCollectionData("a", "b");
        tk2dSprite sprite = Add<tk2dSprite>(name, parent);
        sprite.SetSprite(collection, 0);
        tk2dSpriteAnimator anim = sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
        anim.Library = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Idle", 10, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1));
        return anim;
    }

    private static T Ability<T>(Player player, string anim) where T : AbilityComponent
    {
        T a = player.gameObject.AddComponent<T>();
        a.animationName = anim;
        a.startSounds = new AudioClip[0];
        a.modifyAbility = new ModifyAbility();
        return a;
    }

    private static TLink Link<TLink>(Action action, Trigger trigger) where TLink : Action
    {
        action.triggers.Add(new TriggerLink { trigger = trigger, triggerState = TriggerState.touch });
        return (TLink)action;
    }

    // The parts a level holds, woken together as after a scene load (also used by Job 13).
    internal static void BuildLevel()
    {
        Level level = Add<Level>("Level");
        level.currentLevel = 11;
        level.avgLevelTime = 300;
        level.bronze = 100; level.silver = 200; level.gold = 300;
        level.stickers = new List<int> { 1, 2 };
        level.dims = new Vector3(40, 20, 4);
        level.colliderThickness = 1;
        level.camController = Add<CameraController>("Main Camera");
        level.camController.gameObject.AddComponent<Camera>();
        level.camController.gameObject.tag = "MainCamera";

        Add<EffectManager>("EffectManager").effectSpritePrefabs = new List<EffectSprite>();
        Add<GUIManager>("GUIManager");
        CombatManager combat = Add<CombatManager>("CombatManager");
        combat.perk = new GameObject("Perk");
        combat.perkAnimation = Animator("PerkAnimation", combat.perk.transform);
        combat.perkText = new GameObject("PerkText");
        combat.perkSprite = Add<tk2dSprite>("PerkSprite", combat.perk.transform);

        Player player = Add<Player>("Player");
        player.gameObject.AddComponent<Rigidbody>();
        player.gameObject.AddComponent<BoxCollider>();
        player.tauntEffect = Add<ParticleSystem>("TauntEffect", player.transform);
        player._defaultHealth = 100;
        player.comboStartEffect = Add<ParticleSystem>("ComboEffect", player.transform);
        player.comboOneEffect = Add<ParticleSystem>("ComboEffect1", player.transform);
        player.comboTwoEffect = Add<ParticleSystem>("ComboEffect2", player.transform);
        player.comboThreeEffect = Add<ParticleSystem>("ComboEffect3", player.transform);
        Ability<ReadyComponent>(player, "Idle").alternativeAnimationName = new List<string>();
        ParryComponent parry = Ability<ParryComponent>(player, "Idle");
        parry.priority = 10;
        parry.on = false;
        parry.hitEffects = new HitEffect[0];
        parry.attackSounds = new AudioClip[0];
        parry.parryIndicatorLeft = Add<tk2dSprite>("ParryLeft", player.transform);
        parry.parryIndicatorRight = Add<tk2dSprite>("ParryRight", player.transform);
        Animator("Animator", player.transform);
        Animator("StruggleIndicator", player.transform);

        Announcer announcer = Add<Announcer>("Announcer");
        announcer.sprite = Add<tk2dSprite>("AnnouncerSprite", announcer.transform);
        announcer.textMeshPro = Add<TextMeshPro>("AnnouncerText", announcer.transform);
        announcer.announcements = new Announcer.Announcement[0];

        Add<TextMeshPro>("LivesText", Add<LivesDisplay>("Lives").transform);
        TimerText timer = Add<TextMeshPro>("TimeText").gameObject.AddComponent<TimerText>();
        timer.coinDrops = new List<PickupSpawn>();

        // Level load -> countdown (3 beats) -> the start trigger; the countdown starts the timer.
        TriggerByLevelLoad onLoad = Add<TriggerByLevelLoad>("OnLevelLoad");
        Trigger levelStart = Add<Trigger>("LevelStart");
        Countdown countdown = Link<Countdown>(Animator("Countdown", null).gameObject.AddComponent<Countdown>(), onLoad);
        countdown.levelStartTrigger = levelStart;
        for (int i = 0; i < 3; i++) countdown.affectedAudios.Add(AudioClip.Create("beat" + i, 441, 1, 44100, false));

        // The exit: level complete, on to level 12 through the task complete screen.
        LevelAction complete = Link<LevelAction>(Add<LevelAction>("LevelComplete"), Add<Trigger>("Exit"));
        complete.action = LevelActionType.loadLevel;
        complete.taskComplete = true;
        complete.nextLevelNumber = 12;
        complete.loadLevelID = 12;

        // Game over: restart the level after the delay.
        TriggerByGameOver gameOver = Add<TriggerByGameOver>("GameOver");
        gameOver.delay = 2;
        Link<LevelAction>(Add<LevelAction>("Restart"), gameOver).action = LevelActionType.restartLevel;
        Add<PickupManager>("PickupManager").pickupSets = new PickupSet[0];

        // Pause, resume, a time bonus, a level state listener and a checkpoint with its spawn point.
        Link<LevelAction>(Add<LevelAction>("PauseAction"), Add<Trigger>("Pause")).action = LevelActionType.pauseLevel;
        Link<LevelAction>(Add<LevelAction>("ResumeAction"), Add<Trigger>("Resume")).action = LevelActionType.resumeLevel;
        Link<LevelTimeAction>(Add<LevelTimeAction>("BonusAction"), Add<Trigger>("Bonus")).additionalTime = 1.5f;
        Add<TriggerByLevelState>("OnPaused").triggeringStates.Add(LevelState.paused);
        SpawnPoint spawn = Add<SpawnPoint>("Spawn");
        spawn.objectPrefab = player.gameObject;
        spawn.includePrefab = true;  // the player's own spawn point: the scene's player, no copies
        spawn.maxObjects = 1;
        spawn.spawnOnLevelStart = false;
        CheckPoint check = Add<CheckPoint>("Check");
        check.spawnLinks = new[] { new SpawnLink { spawnPoint = spawn, newPosition = new Vector3(12, 0, 0) } };
        check.triggers = new[] { Add<Trigger>("CheckTrigger") };
        check.portraitSprite = Add<tk2dSprite>("Portrait", check.transform);
        check.portraitSprite.SetSprite(new tk2dSpriteCollectionData("off", "on"), 0);
        check.onPortraitAnimation = "on";
        check.offPortraitAnimation = "off";
        check.portraitSpinAngles = new Vector3(0, 180, 0);
        WakeAll();
    }

    private static void LoadLevel()
    {
        Job12ResultsTests.FreshProfile();
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.setLevel(11);
        SceneManager.RegisterScene(11, "Level_11", BuildLevel);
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
