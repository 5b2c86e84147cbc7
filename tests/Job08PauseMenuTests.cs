// Job 8, the pause menu: start pauses, the menu moves with the stick, the move list opens and
// closes, resume goes on and restart reloads the level.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class Job08PauseMenuTests : GameTest
{
    // Built inactive and woken together, so Awake sees the fields set, as after a scene load.
    private static readonly List<GameObject> built = new List<GameObject>();

    private static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        built.Add(go);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    private static tk2dSpriteAnimator Animator(string name, Transform parent)
    {
        tk2dSprite sprite = Add<tk2dSprite>(name, parent);
        sprite.SetSprite(new tk2dSpriteCollectionData("a", "b"), 0);
        tk2dSpriteAnimator anim = sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
        anim.Library = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Idle", 10, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1));
        return anim;
    }

    private static T Ability<T>(Player player) where T : AbilityComponent
    {
        T a = player.gameObject.AddComponent<T>();
        a.animationName = "Idle";
        a.startSounds = new AudioClip[0];
        a.modifyAbility = new ModifyAbility();
        return a;
    }

    private static T Button<T>(string name, Transform parent, MenuSelection selection) where T : GUIButton
    {
        T button = Add<tk2dSprite>(name, parent).gameObject.AddComponent<T>();
        button.menuSelection = selection;
        button.triggeringButtons = new List<GUIButtons>();
        button.gameObject.AddComponent<menuFlowDirection>();
        selection.menuButtons.Add(button);
        return button;
    }

    private static void Flow(GUIButton from, GUIButton down)
    {
        from.GetComponent<menuFlowDirection>().downOption = down;
        down.GetComponent<menuFlowDirection>().upOption = from;
    }

    // The pause menu first, then the level's own parts (Level, camera, managers, player).
    private static void BuildLevel()
    {
        pauseMenuMovementManager mover = Add<pauseMenuMovementManager>("PauseMenu");
        MenuSelection selection = mover.gameObject.AddComponent<MenuSelection>();
        selection.pauseMenu = true;
        mover.pauseSelection = selection;
        var resume = Button<PauseResumeLevelButton>("Resume", mover.transform, selection);
        resume.levelStatus = PauseResumeLevelButton.PauseResumeType.Resume;
        var restart = Button<RestartLevelButton>("Restart", mover.transform, selection);
        var combo = Button<PauseComboButton>("MoveList", mover.transform, selection);
        Flow(resume, restart);
        Flow(restart, combo);
        mover.defaultFlow = mover.curFlow = resume.GetComponent<menuFlowDirection>();
        mover.guiComponents = new List<GUIComponent> { resume, restart, combo };

        moveListPauseMenu list = Add<moveListPauseMenu>("MoveListMenu");
        combo.pauseManager = list;
        list.comboButton = combo;
        list.pauseMenuSelection = selection;
        list.pauseMenuMovement = mover;
        list.resumeButton = resume;
        list.comboParent = new GameObject("Lines").transform;
        list.moves = new List<moveListPauseMenu.moveInfo> { new moveListPauseMenu.moveInfo { nameForSave = "Uppercut", nameForSprite = "Up" } };
        list.basicMoves = new List<moveListPauseMenu.moveInfo> { new moveListPauseMenu.moveInfo { nameForSave = "Punch", nameForSprite = "X" } };
        list.unlockedMove = new List<moveListPauseMenu.moveDisplay>();
        list.comboObject = new List<GameObject>();
        list.staticComboObject = new List<GameObject> { new GameObject("ListFrame") };
        list.pauseMenuObject = new List<GameObject> { new GameObject("PauseFrame") };
        list.keyboardInstructions = new GameObject("KeyboardHelp");
        list.attackInput = Add<TextMeshPro>("AttackKey", list.transform);
        list.jumpInput = Add<TextMeshPro>("JumpKey", list.transform);
        list.smashInput = Add<TextMeshPro>("SmashKey", list.transform);
        list.specialInput = Add<TextMeshPro>("SpecialKey", list.transform);
        list.prefabMoveLine = new GameObject("MoveLine");
        new GameObject("Name").AddComponent<TextMeshPro>().transform.parent = list.prefabMoveLine.transform;
        var input = new GameObject("Input").AddComponent<tk2dSprite>();
        input.SetSprite(new tk2dSpriteCollectionData("blank", "inputControllerX", "inputControllerUp"), 0);
        input.transform.parent = list.prefabMoveLine.transform;

        Level level = Add<Level>("Level");
        level.stickers = new List<int>();
        level.camController = Add<CameraController>("Main Camera");
        level.camController.gameObject.AddComponent<Camera>();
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
        player.comboStartEffect = Add<ParticleSystem>("ComboEffect", player.transform);
        Ability<ReadyComponent>(player).alternativeAnimationName = new List<string>();
        ParryComponent parry = Ability<ParryComponent>(player);
        parry.priority = 10;
        parry.hitEffects = new HitEffect[0];
        parry.attackSounds = new AudioClip[0];
        parry.parryIndicatorLeft = Add<tk2dSprite>("ParryLeft", player.transform);
        parry.parryIndicatorRight = Add<tk2dSprite>("ParryRight", player.transform);
        Animator("Animator", player.transform);
        Animator("StruggleIndicator", player.transform);

        for (int i = built.Count - 1; i >= 0; i--) built[i].SetActive(true);
        built.Clear();
    }

    private static void Tap(KeyCode key)
    {
        Input.Press(key);
        PlayerLoop.Frame();
        Input.Release(key);
        PlayerLoop.RunFor(0.35f);                // past the menu's move cooldown
    }

    [Fact]
    public void Start_pauses_the_move_list_opens_and_closes_resume_goes_on_and_restart_reloads()
    {
        foreach (string device in new[] { "Keyboard", "Xbox", "ControllerType" }) SteamPlayerPrefs.DeleteKey(device);
        Object.Instantiate(Resources.Load("CustomKeyBinds"));   // the key map the menus loaded
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.addAbilities("Uppercut");
        Keys.active = true;
        Keys.paused = false;
        Level.dialogPaused = false;
        SceneManager.RegisterScene(5, "Level_5", BuildLevel);
        SceneManager.LoadScene(5);
        PlayerLoop.Run(2);
        Level level = Level.instance;
        var mover = Object.FindObjectOfType<pauseMenuMovementManager>();
        var resume = (PauseResumeLevelButton)mover.guiComponents[0];
        Assert.False(resume.gameObject.activeSelf);

        Tap(KeyCode.Escape);                     // start
        Assert.True(level.paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(resume.gameObject.activeSelf);
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.attack));

        Tap(KeyCode.DownArrow);
        Tap(KeyCode.DownArrow);
        var selection = GameObject.Find("PauseMenu").GetComponent<MenuSelection>();
        Assert.IsType<PauseComboButton>(selection.getSelectedButton);
        Tap(KeyCode.Return);                     // the move list
        moveListPauseMenu list = GameObject.Find("MoveListMenu").GetComponent<moveListPauseMenu>();
        Assert.True(list.shown);
        Assert.False(selection.enabled);
        Assert.Equal("x", list.attackInput.text);
        Assert.Equal("space", list.jumpInput.text);
        Assert.Equal(new[] { "inputControllerUp", "inputControllerX" }, list.unlockedMove.ConvertAll(m => m.inputDisplay.CurrentSprite.name));
        Assert.True(list.keyboardInstructions.activeSelf);

        Tap(KeyCode.Escape);                     // back to the pause menu, still paused
        Assert.False(list.shown);
        Assert.True(selection.enabled);
        Assert.Same(resume, selection.getSelectedButton);
        Assert.True(level.paused);
        Tap(KeyCode.Return);                     // resume
        Assert.False(level.paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Keys.paused);

        Tap(KeyCode.Escape);
        Tap(KeyCode.DownArrow);
        Assert.IsType<RestartLevelButton>(selection.getSelectedButton);
        Tap(KeyCode.Return);                     // restart
        Assert.NotSame(level, Level.instance);
        Assert.False(level);
        Assert.Equal(LevelState.playing, Level.instance.state);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Keys.paused);
        Assert.Empty(PlayerLoop.Errors);
    }
}
