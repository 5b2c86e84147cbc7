// Job 8, the pause menu: start pauses, the menu moves with the stick, the move list opens and
// closes, resume goes on and restart reloads the level.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

public class Job08PauseMenuTests : GameTest
{
    /// <summary>
    /// Builds the button on an asleep tk2dSprite object under the menu, links it to the selection
    /// and appends it to selection.menuButtons, so the list's order is the order of the calls:
    /// Resume, Restart, MoveList. It also adds the menuFlowDirection that Flow links, and an empty
    /// triggeringButtons list.
    /// </summary>
    private static T Button<T>(string name, Transform parent, MenuSelection selection) where T : GUIButton
    {
        T button = AddAsleep<tk2dSprite>(name, parent).gameObject.AddComponent<T>();
        button.menuSelection = selection;
        button.triggeringButtons = new List<GUIButtons>();
        button.gameObject.AddComponent<menuFlowDirection>();
        selection.menuButtons.Add(button);
        return button;
    }

    /// <summary>
    /// Links both ways: down from `from` reaches `down`, and up from `down` returns to `from`. With
    /// only the down link, the up key would have no target on the lower button.
    /// </summary>
    private static void Flow(GUIButton from, GUIButton down)
    {
        from.GetComponent<menuFlowDirection>().downOption = down;
        down.GetComponent<menuFlowDirection>().upOption = from;
    }

    // The pause menu first, then the level's own parts (Level, camera, managers, player), built
    // asleep and woken together, so Awake sees the fields set, as after a scene load.
    private static void BuildLevel()
    {
        pauseMenuMovementManager mover = AddAsleep<pauseMenuMovementManager>("PauseMenu");
        MenuSelection selection = mover.gameObject.AddComponent<MenuSelection>();
        selection.pauseMenu = true;
        mover.pauseSelection = selection;
        var resume = Button<PauseResumeLevelButton>("Resume", mover.transform, selection);
        resume.levelStatus = PauseResumeLevelButton.PauseResumeType.Resume;
        var restart = Button<RestartLevelButton>("Restart", mover.transform, selection);
        var combo = Button<PauseComboButton>("MoveList", mover.transform, selection);
        Flow(resume, restart);
        Flow(restart, combo);
        // The menu starts on Resume. After the move list closes, the test expects the selection
        // back on Resume (the defaultFlow).
        mover.defaultFlow = mover.curFlow = resume.GetComponent<menuFlowDirection>();
        // The test reads index 0 as the Resume button, so Resume must stay first here.
        mover.guiComponents = new List<GUIComponent> { resume, restart, combo };

        moveListPauseMenu list = AddAsleep<moveListPauseMenu>("MoveListMenu");
        combo.pauseManager = list;
        list.comboButton = combo;
        list.pauseMenuSelection = selection;
        list.pauseMenuMovement = mover;
        list.resumeButton = resume;
        list.comboParent = new GameObject("Lines").transform;
        // The one unlockable move; the test unlocks Uppercut in the save, so it should appear in
        // the list.
        list.moves = new List<moveListPauseMenu.moveInfo> { new moveListPauseMenu.moveInfo { nameForSave = "Uppercut", nameForSprite = "Up" } };
        // A basic move, always listed. The test expects the displayed input sprites in the order
        // Uppercut (Up) then Punch (X).
        list.basicMoves = new List<moveListPauseMenu.moveInfo> { new moveListPauseMenu.moveInfo { nameForSave = "Punch", nameForSprite = "X" } };
        list.unlockedMove = new List<moveListPauseMenu.moveDisplay>();
        list.comboObject = new List<GameObject>();
        list.staticComboObject = new List<GameObject> { new GameObject("ListFrame") };
        list.pauseMenuObject = new List<GameObject> { new GameObject("PauseFrame") };
        list.keyboardInstructions = new GameObject("KeyboardHelp");
        list.attackInput = AddAsleep<TextMeshPro>("AttackKey", list.transform);
        list.jumpInput = AddAsleep<TextMeshPro>("JumpKey", list.transform);
        list.smashInput = AddAsleep<TextMeshPro>("SmashKey", list.transform);
        list.specialInput = AddAsleep<TextMeshPro>("SpecialKey", list.transform);
        // The template for one move-list line: a child "Name" with a TextMeshPro and a child
        // "Input" with a tk2dSprite. The Input sprite's collection holds both input sprite names
        // the test later expects on the lines.
        list.prefabMoveLine = new GameObject("MoveLine");
        new GameObject("Name").AddComponent<TextMeshPro>().transform.parent = list.prefabMoveLine.transform;
        var input = new GameObject("Input").AddComponent<tk2dSprite>();
        input.SetSprite(new tk2dSpriteCollectionData("blank", "inputControllerX", "inputControllerUp"), 0);
        input.transform.parent = list.prefabMoveLine.transform;

        // The level's own parts are added after the menu, still asleep. WakeAll then wakes
        // everything together.
        Scenes.LevelParts(out _);
        Scenes.WakeAll();
    }

    private static void Tap(KeyCode key)
    {
        // Held for a single frame, then released, so the menus see one press rather than a held
        // key.
        Input.Press(key);
        PlayerLoop.Frame();
        Input.Release(key);
        PlayerLoop.RunFor(0.35f);                // past the menu's move cooldown
    }

    [Fact]
    public void Start_pauses_the_move_list_opens_and_closes_resume_goes_on_and_restart_reloads()
    {
        Scenes.DefaultKeys();                    // the key map the menus loaded
        SaveManager.clearDictionary();
        // Starts from an empty save, so Uppercut is the only unlocked ability.
        SaveManager.init();
        SaveManager.addAbilities("Uppercut");
        // BuildLevel is the scene's builder, so both the first load and the later restart run it
        // and produce a fresh Level.
        SceneManager.RegisterScene(5, "Level_5", BuildLevel);
        SceneManager.LoadScene(5);
        // Two frames let the woken objects finish starting up before the menu is inspected.
        PlayerLoop.Run(2);
        Level level = Level.instance;
        var mover = Object.FindObjectOfType<pauseMenuMovementManager>();
        var resume = (PauseResumeLevelButton)mover.guiComponents[0];
        // The pause menu stays hidden until start is pressed.
        Assert.False(resume.gameObject.activeSelf);

        Tap(KeyCode.Escape);                     // start
        Assert.True(level.paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(resume.gameObject.activeSelf);
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.attack));

        // Two moves down follow the Flow links: Resume, then Restart, then MoveList.
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.DownArrow);
        var selection = GameObject.Find("PauseMenu").GetComponent<MenuSelection>();
        Assert.IsType<PauseComboButton>(selection.getSelectedButton);
        Tap(KeyCode.Return);                     // the move list
        moveListPauseMenu list = GameObject.Find("MoveListMenu").GetComponent<moveListPauseMenu>();
        Assert.True(list.shown);
        // While the list is shown, the pause menu's selection is disabled and no longer reads the
        // stick.
        Assert.False(selection.enabled);
        // These are the key names from Scenes.DefaultKeys for attack and jump.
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

        // The test pauses again with one move down, and expects Restart. This shows the selection
        // started again from Resume.
        Tap(KeyCode.Escape);
        Tap(KeyCode.DownArrow);
        Assert.IsType<RestartLevelButton>(selection.getSelectedButton);
        Tap(KeyCode.Return);                     // restart
        // The reload built a new Level from BuildLevel.
        Assert.NotSame(level, Level.instance);
        // A destroyed UnityEngine.Object converts to false, so the old Level must have been
        // destroyed by the reload.
        Assert.False(level);
        Assert.Equal(LevelState.playing, Level.instance.state);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Keys.paused);
        // No errors were logged by the frame loop anywhere in the run.
        Assert.Empty(PlayerLoop.Errors);
    }
}
