// Scene builders and input helpers shared by the job tests: the menus, keys, saves and level
// scenes that several test files build the same way, written once here.
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Shared builders for the job tests' scenes, saves and input.</summary>
internal static class Scenes
{
    // ---- Input ----

    /// <summary>Presses and releases a key, then runs framesAfter more frames.</summary>
    internal static void Tap(KeyCode key, int framesAfter = 1)
    {
        Input.Press(key);
        PlayerLoop.Frame();
        Input.Release(key);
        PlayerLoop.Run(framesAfter);
    }

    /// <summary>Presses and releases a pad button, then runs three frames.</summary>
    internal static void Press(string button)
    {
        Input.PressButton(button);
        PlayerLoop.Frame();
        Input.ReleaseButton(button);
        PlayerLoop.Run(3);
    }

    /// <summary>Pushes a pad axis for one frame, then lets it rest for twenty.</summary>
    internal static void Nudge(string axis, float value)
    {
        Input.SetAxis(axis, value);
        PlayerLoop.Frame();
        Input.SetAxis(axis, 0f);
        PlayerLoop.Run(20);
    }

    // ---- Keys, settings and saves ----

    /// <summary>Keys read input: active, not paused, no dialog open.</summary>
    internal static void KeysOn()
    {
        Keys.active = true;
        Keys.paused = false;
        Level.dialogPaused = false;
    }

    /// <summary>The default key map as the menus load it (no saved bindings), with KeysOn.</summary>
    internal static void DefaultKeys()
    {
        foreach (string device in new[] { "Keyboard", "Xbox", "ControllerType" }) SteamPlayerPrefs.DeleteKey(device);
        Object.Instantiate(Resources.Load("CustomKeyBinds"));
        KeysOn();
    }

    /// <summary>Menus driven by an Xbox pad: input cleared, accept on A, keys on, no level, English.</summary>
    internal static void PadMenuInput()
    {
        Input.Reset();
        SteamPlayerPrefs.SetString("ControllerType", "Xbox");
        Keys.keyList.Clear();
        Keys.keyList[Keys.KeyEnum.accept] = new List<string> { "Xbox_Button_A" };
        Keys.active = true;
        Level.instance = null;
        Level.dialogPaused = false;
        LocalizationManager.CurrentLanguage = "English";
    }

    /// <summary>A fresh program: a new world, the saved settings loaded again, and PadMenuInput.</summary>
    internal static void FreshStart()
    {
        PlayerLoop.Reset();
        RerunTypeInitializer(typeof(SteamPlayerPrefs));
        PadMenuInput();
    }

    /// <summary>Runs a type initializer again (TypeInitializer.Invoke runs it only once; a direct call runs it again).</summary>
    internal static void RerunTypeInitializer(System.Type type)
    {
        var method = new DynamicMethod("Rerun", null, System.Type.EmptyTypes, typeof(GameTest).Module, true);
        ILGenerator il = method.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        ((System.Action)method.CreateDelegate(typeof(System.Action)))();
    }

    /// <summary>An empty save, loaded; only accept (Return) and back (Escape) are bound.</summary>
    internal static void FreshSave()
    {
        SteamPlayerPrefs.DeleteAll();
        SaveManager.clearDictionary();
        SaveManager.levelStickers.Clear();
        SaveManager.init();
        Keys.keyList.Clear();
        Keys.keyList[Keys.KeyEnum.accept] = new List<string> { "Keyboard_Key_return" };
        Keys.keyList[Keys.KeyEnum.back] = new List<string> { "Keyboard_Key_escape" };
    }

    /// <summary>A new profile: no saved progress, no Steam stats or leaderboard scores.</summary>
    internal static void FreshProfile()
    {
        SteamAPI.ClientRunning = true;
        System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "steam_userstats.json"));
        SteamPlayerPrefs.DeleteAll();
    }

    // ---- Menus and small parts ----

    /// <summary>A menu selection holding the buttons in order (up/down keys move), and a GUI manager.</summary>
    internal static MenuSelection Menu(string name, params GUIButton[] buttons)
    {
        var menu = new GameObject(name).AddComponent<MenuSelection>();
        menu.upDownKeys = true;
        foreach (GUIButton b in buttons)
        {
            b.menuSelection = menu;
            menu.menuButtons.Add(b);
        }
        new GameObject("GUI").AddComponent<GUIManager>().operateSolo = true;
        return menu;
    }

    /// <summary>A button of type T on its own sprite object.</summary>
    internal static T Button<T>() where T : GUIButton
    {
        var go = new GameObject(typeof(T).Name);
        go.AddComponent<tk2dSprite>();
        return go.AddComponent<T>();
    }

    internal static TextMeshPro Text()
    {
        return new GameObject("Text").AddComponent<TextMeshPro>();
    }

    /// <summary>A one minute mono clip.</summary>
    internal static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100 * 60, 1, 44100, false);
    }

    /// <summary>The camera tagged MainCamera.</summary>
    internal static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>A new (active) object with a T, under parent if one is given.</summary>
    internal static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    // ---- Scenes built asleep ----
    // Objects built inactive and woken together by WakeAll, so Awake sees the fields set, as after
    // a scene load.
    private static readonly List<GameObject> asleep = new List<GameObject>();

    /// <summary>A new inactive object with a T, woken by WakeAll.</summary>
    internal static T AddAsleep<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        asleep.Add(go);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>Wakes what AddAsleep built, the last built first.</summary>
    internal static void WakeAll()
    {
        for (int i = asleep.Count - 1; i >= 0; i--) asleep[i].SetActive(true);
        asleep.Clear();
    }

    /// <summary>Makes trigger's touch take the action.</summary>
    internal static T Link<T>(T action, Trigger trigger) where T : Action
    {
        action.triggers.Add(new TriggerLink { trigger = trigger, triggerState = TriggerState.touch });
        return action;
    }

    /// <summary>Gives a sprite a two frame collection and an animator with one "Idle" clip.</summary>
    internal static tk2dSpriteAnimator IdleAnimator(tk2dSprite sprite)
    {
        sprite.SetSprite(new tk2dSpriteCollectionData("a", "b"), 0);
        tk2dSpriteAnimator anim = sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
        anim.Library = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Idle", 10, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1));
        return anim;
    }

    // ---- Levels ----

    /// <summary>
    /// A level's own parts, built asleep: the Level with its camera controller (not tagged), the
    /// effect, GUI and combat managers, and the player with its ready and parry abilities.
    /// </summary>
    internal static Level LevelParts(out Player player)
    {
        Level level = AddAsleep<Level>("Level");
        level.stickers = new List<int>();
        level.camController = AddAsleep<CameraController>("Main Camera");
        level.camController.gameObject.AddComponent<Camera>();
        AddAsleep<EffectManager>("EffectManager").effectSpritePrefabs = new List<EffectSprite>();
        AddAsleep<GUIManager>("GUIManager");
        CombatManager combat = AddAsleep<CombatManager>("CombatManager");
        combat.perk = new GameObject("Perk");
        combat.perkAnimation = IdleAnimator(AddAsleep<tk2dSprite>("PerkAnimation", combat.perk.transform));
        combat.perkText = new GameObject("PerkText");
        combat.perkSprite = AddAsleep<tk2dSprite>("PerkSprite", combat.perk.transform);
        player = AddAsleep<Player>("Player");
        player.gameObject.AddComponent<Rigidbody>();
        player.gameObject.AddComponent<BoxCollider>();
        player.tauntEffect = AddAsleep<ParticleSystem>("TauntEffect", player.transform);
        player.comboStartEffect = AddAsleep<ParticleSystem>("ComboEffect", player.transform);
        AddAbility<ReadyComponent>(player.gameObject, "Idle", 0).alternativeAnimationName = new List<string>();
        ParryComponent parry = AddAbility<ParryComponent>(player.gameObject, "Idle", 10);
        parry.hitEffects = new HitEffect[0];
        parry.attackSounds = new AudioClip[0];
        parry.parryIndicatorLeft = AddAsleep<tk2dSprite>("ParryLeft", player.transform);
        parry.parryIndicatorRight = AddAsleep<tk2dSprite>("ParryRight", player.transform);
        IdleAnimator(AddAsleep<tk2dSprite>("Animator", player.transform));
        IdleAnimator(AddAsleep<tk2dSprite>("StruggleIndicator", player.transform));
        return level;
    }

    /// <summary>
    /// Level 11 as its scene holds it, woken together: LevelParts with the HUD, countdown, timer,
    /// exit to level 12, game over restart, pause/resume/bonus triggers and a checkpoint.
    /// </summary>
    internal static void FlowLevel()
    {
        Level level = LevelParts(out Player player);
        level.currentLevel = 11;
        level.avgLevelTime = 300;
        level.bronze = 100; level.silver = 200; level.gold = 300;
        level.stickers = new List<int> { 1, 2 };
        level.dims = new Vector3(40, 20, 4);
        level.colliderThickness = 1;
        level.camController.gameObject.tag = "MainCamera";
        player._defaultHealth = 100;
        player.comboOneEffect = AddAsleep<ParticleSystem>("ComboEffect1", player.transform);
        player.comboTwoEffect = AddAsleep<ParticleSystem>("ComboEffect2", player.transform);
        player.comboThreeEffect = AddAsleep<ParticleSystem>("ComboEffect3", player.transform);
        player.GetComponent<ParryComponent>().on = false;

        Announcer announcer = AddAsleep<Announcer>("Announcer");
        announcer.sprite = AddAsleep<tk2dSprite>("AnnouncerSprite", announcer.transform);
        announcer.textMeshPro = AddAsleep<TextMeshPro>("AnnouncerText", announcer.transform);
        announcer.announcements = new Announcer.Announcement[0];

        AddAsleep<TextMeshPro>("LivesText", AddAsleep<LivesDisplay>("Lives").transform);
        TimerText timer = AddAsleep<TextMeshPro>("TimeText").gameObject.AddComponent<TimerText>();
        timer.coinDrops = new List<PickupSpawn>();

        // Level load -> countdown (3 beats) -> the start trigger; the countdown starts the timer.
        TriggerByLevelLoad onLoad = AddAsleep<TriggerByLevelLoad>("OnLevelLoad");
        Trigger levelStart = AddAsleep<Trigger>("LevelStart");
        Countdown countdown = Link(IdleAnimator(AddAsleep<tk2dSprite>("Countdown")).gameObject.AddComponent<Countdown>(), onLoad);
        countdown.levelStartTrigger = levelStart;
        for (int i = 0; i < 3; i++) countdown.affectedAudios.Add(AudioClip.Create("beat" + i, 441, 1, 44100, false));

        // The exit: level complete, on to level 12 through the task complete screen.
        LevelAction complete = Link(AddAsleep<LevelAction>("LevelComplete"), AddAsleep<Trigger>("Exit"));
        complete.action = LevelActionType.loadLevel;
        complete.taskComplete = true;
        complete.nextLevelNumber = 12;
        complete.loadLevelID = 12;

        // Game over: restart the level after the delay.
        TriggerByGameOver gameOver = AddAsleep<TriggerByGameOver>("GameOver");
        gameOver.delay = 2;
        Link(AddAsleep<LevelAction>("Restart"), gameOver).action = LevelActionType.restartLevel;
        AddAsleep<PickupManager>("PickupManager").pickupSets = new PickupSet[0];

        // Pause, resume, a time bonus, a level state listener and a checkpoint with its spawn point.
        Link(AddAsleep<LevelAction>("PauseAction"), AddAsleep<Trigger>("Pause")).action = LevelActionType.pauseLevel;
        Link(AddAsleep<LevelAction>("ResumeAction"), AddAsleep<Trigger>("Resume")).action = LevelActionType.resumeLevel;
        Link(AddAsleep<LevelTimeAction>("BonusAction"), AddAsleep<Trigger>("Bonus")).additionalTime = 1.5f;
        AddAsleep<TriggerByLevelState>("OnPaused").triggeringStates.Add(LevelState.paused);
        SpawnPoint spawn = AddAsleep<SpawnPoint>("Spawn");
        spawn.objectPrefab = player.gameObject;
        spawn.includePrefab = true;  // the player's own spawn point: the scene's player, no copies
        spawn.maxObjects = 1;
        spawn.spawnOnLevelStart = false;
        CheckPoint check = AddAsleep<CheckPoint>("Check");
        check.spawnLinks = new[] { new SpawnLink { spawnPoint = spawn, newPosition = new Vector3(12, 0, 0) } };
        check.triggers = new[] { AddAsleep<Trigger>("CheckTrigger") };
        check.portraitSprite = AddAsleep<tk2dSprite>("Portrait", check.transform);
        check.portraitSprite.SetSprite(new tk2dSpriteCollectionData("off", "on"), 0);
        check.onPortraitAnimation = "on";
        check.offPortraitAnimation = "off";
        check.portraitSpinAngles = new Vector3(0, 180, 0);
        WakeAll();
    }

    /// <summary>The prefab a pickup set names: inactive like an asset, a body and a renderer.</summary>
    internal static T Prefab<T>(string name) where T : Pickup
    {
        var go = new GameObject(name);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The pickups level: effects, combat manager, a floor (layer 8, top at y 0), the player at the
    /// origin, a pickup manager with the sets, then the level and its camera (not tagged).
    /// </summary>
    internal static Player PickupLevel(params PickupSet[] sets)
    {
        Add<EffectManager>("EffectManager").effectSpritePrefabs = new List<EffectSprite>();
        Add<GUIManager>("GUIManager");
        CombatManager combat = Add<CombatManager>("CombatManager");
        combat.perk = new GameObject("Perk");
        combat.perkText = new GameObject("PerkText");
        combat.perkSprite = Add<tk2dSprite>("PerkSprite", combat.perk.transform);
        combat.perkAnimation = IdleAnimator(Add<tk2dSprite>("PerkAnimation", combat.perk.transform));
        var floor = new GameObject("Floor");
        floor.layer = 8;
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 2f);
        var playerGo = new GameObject("Player");
        playerGo.AddComponent<Rigidbody>();
        playerGo.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        IdleAnimator(Add<tk2dSprite>("Animator", playerGo.transform));
        IdleAnimator(Add<tk2dSprite>("StruggleIndicator", playerGo.transform));
        LoadedAbility<AbilityComponent>(playerGo, 0);
        ParryComponent parry = LoadedAbility<ParryComponent>(playerGo, 10);
        parry.parryIndicatorLeft = Add<tk2dSprite>("ParryLeft", playerGo.transform);
        parry.parryIndicatorRight = Add<tk2dSprite>("ParryRight", playerGo.transform);
        Player player = playerGo.AddComponent<Player>();
        player.groundLayers = 1 << 8;
        player._defaultHealth = 100;
        player.tauntEffect = Add<ParticleSystem>("Taunt", playerGo.transform);
        Add<PickupManager>("PickupManager").pickupSets = sets;
        var levelGo = new GameObject("Level");
        levelGo.SetActive(false);
        Level level = levelGo.AddComponent<Level>();
        level.stickers = new List<int>();
        level.camController = Add<CameraController>("Main Camera");
        level.camController.gameObject.AddComponent<Camera>();
        levelGo.SetActive(true);
        return player;
    }

    // An "Idle" ability as a scene loads it: its serialized arrays empty, not null.
    private static T LoadedAbility<T>(GameObject go, int priority) where T : AbilityComponent
    {
        T a = go.AddComponent<T>();
        a.animationName = "Idle";
        a.priority = priority;
        a.modifyAbility = new ModifyAbility();
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType.IsArray && f.GetValue(a) == null)
                f.SetValue(a, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
        return a;
    }

    /// <summary>
    /// The level the enemy, spawning and boss tests fight in: camera, combat manager, a floor
    /// (layer Wall, top at y 0) and the player at y 0.5, then the level.
    /// </summary>
    internal static Player EnemyLevel()
    {
        Camera cam = MainCamera();
        var combat = new GameObject("CombatManager").AddComponent<CombatManager>();
        combat.perk = new GameObject("perk");
        combat.perkAnimation = Animator(combat.perk, "Perk");
        combat.perkText = new GameObject("perkText");
        combat.perkSprite = combat.perkAnimation.GetComponent<tk2dSprite>();
        new GameObject("PickupManager").AddComponent<PickupManager>();
        new GameObject("GUIManager").AddComponent<GUIManager>();
        EffectManager.instance = null;
        new GameObject("EffectManager").AddComponent<EffectManager>().effectSpritePrefabs = new List<EffectSprite>();

        var floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("Wall");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 2f);

        GameObject go = CharacterObject("Player", new Vector3(0f, 0.5f, 0f), 12, "Idle");
        Animator(go, "Indicator").gameObject.name = "StruggleIndicator";
        Player player = go.AddComponent<Player>();
        player._defaultHealth = 100;
        player.groundLayers = 1 << LayerMask.NameToLayer("Wall");
        player.tauntEffect = new GameObject("taunt").AddComponent<ParticleSystem>();
        ParryComponent parry = AddAbility<ParryComponent>(go, "Idle", 1);
        parry.attackSounds = new AudioClip[0];
        parry.parryIndicatorLeft = Animator(go, "Left").GetComponent<tk2dSprite>();
        parry.parryIndicatorRight = Animator(go, "Right").GetComponent<tk2dSprite>();
        AddAbility<AbilityComponent>(go, "Idle", 0);

        // Last, so its Awake finds the managers as it would in a loaded scene.
        var level = new GameObject("Level").AddComponent<Level>();
        level.camController = cam.gameObject.AddComponent<CameraController>();
        level.dims = new Vector3(40f, 20f, 2f);
        level.colliderThickness = 1f;
        level.stickers = new List<int>();
        return player;
    }

    /// <summary>An enemy that idles, runs, attacks and dies (with a React clip for a reaction); a prefab stays inactive, out of the scene's searches, as an asset would.</summary>
    internal static Enemy BuildEnemy(Vector3 at, bool prefab = false)
    {
        GameObject go = CharacterObject("Enemy", at, 11, "Idle", "Run", "Attack", "Dead", "React");
        if (prefab) go.SetActive(false);
        Enemy enemy = go.AddComponent<Enemy>();
        enemy._defaultHealth = 30;
        enemy.chanceToBlock = 0f;
        enemy.groundLayers = 1 << LayerMask.NameToLayer("Wall");
        AddAbility<AbilityComponent>(go, "Idle", 0);
        RunComponent run = AddAbility<RunComponent>(go, "Run", 5);
        run.standardForce = 3f;
        run.pushFrames = new[] { 0, 1, 2, 3 };
        AttackComponent attack = AddAbility<AttackComponent>(go, "Attack", 10);
        attack.cooldown = 1f;
        attack.strikeSounds = new AudioClip[0];
        DeadComponent dead = AddAbility<DeadComponent>(go, "Dead", 20);
        dead.corpseTime = 0.2f;
        dead.fadeTime = 0.5f;
        return enemy;
    }

    /// <summary>A character's body: tagged Character, a box, an upright rigidbody and an animator with the clips.</summary>
    private static GameObject CharacterObject(string name, Vector3 at, int layer, params string[] clips)
    {
        var go = new GameObject(name);
        go.tag = "Character";
        go.layer = layer;
        go.transform.position = at;
        go.AddComponent<BoxCollider>();
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
        Animator(go, clips);
        return go;
    }

    /// <summary>A child "Animator" with a sprite and one-frame clips, the first looping.</summary>
    internal static tk2dSpriteAnimator Animator(GameObject owner, params string[] clips)
    {
        var go = new GameObject("Animator");
        go.transform.parent = owner.transform;
        go.transform.localPosition = Vector3.zero;
        go.AddComponent<tk2dSprite>();
        tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
        var made = new tk2dSpriteAnimationClip[clips.Length];
        for (int i = 0; i < clips.Length; i++)
            made[i] = new tk2dSpriteAnimationClip(clips[i], 8f, i == 0 ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once, 0, 0, 0, 0);
        animator.Library = new tk2dSpriteAnimation(made);
        return animator;
    }

    /// <summary>An ability playing clip at the priority, with no start sounds.</summary>
    internal static T AddAbility<T>(GameObject go, string clip, int priority) where T : AbilityComponent
    {
        T c = go.AddComponent<T>();
        c.animationName = clip;
        c.priority = priority;
        c.startSounds = new AudioClip[0];
        c.modifyAbility = new ModifyAbility();
        return c;
    }
}
