// Job 7, the world map: a map scene as the scene file would hold it (manager, menu selection, GUI
// manager, world houses with their level tiles), run by the frame loop and driven by keys.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

public class Job07MapTests : GameTest
{
    /// <summary>
    /// One shared collection holds the frames for the world houses, the trophies and the level
    /// tiles, plus their broken versions.
    /// </summary>
    static readonly tk2dSpriteCollectionData Sprites = new tk2dSpriteCollectionData(
        "Level01", "Level12", "HouseBroken", "Trophy", "Tile_01", "Tile_02", "Tile_03", "TileBroken_02",
        "Tile_12", "Tile_13", "Tile_14", "TileBroken_12");

    /// <summary>
    /// All four frames are the same, so hover and press don't swap the sprite; the tile checks read
    /// spriteId. The left mouse button triggers the button.
    /// </summary>
    static T Add<T>(GameObject go, string frame) where T : GUIButton
    {
        go.AddComponent<tk2dSprite>().SetSprite(Sprites, Sprites.GetSpriteIdByName(frame));
        T b = go.AddComponent<T>();
        b.standardFrame = b.overFrame = b.downFrame = b.upFrame = frame;
        b.triggeringButtons.Add(GUIButtons.mouseLeft);
        return b;
    }

    /// <summary>
    /// The trophy children start on the Trophy frame; the tests check whether their renderers are
    /// enabled.
    /// </summary>
    static tk2dSprite Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        var s = go.AddComponent<tk2dSprite>();
        s.SetSprite(Sprites, Sprites.GetSpriteIdByName("Trophy"));
        return s;
    }

    // A map with one world per entry of worlds (frame name, level ids); each world's level tiles
    // are listed last level first, as completeLevel and the level list count them.
    static newMapManager BuildMap(params (string frame, string name, int[] ids)[] worlds)
    {
        // The camera starts at size 3; the first test expects the zoom-out to end between 6 and
        // 6.62.
        Scenes.MainCamera().orthographicSize = 3f;

        var root = new GameObject("Map");
        // The root is inactive until every reference is set, so the components wake fully wired.
        root.SetActive(false);
        root.AddComponent<GUIManager>().operateSolo = true;
        var selection = root.AddComponent<MenuSelection>();
        var map = root.AddComponent<newMapManager>();
        map.menuSelection = selection;
        // -1 means no level to clear. The clear test sees it set to a level id and then back to
        // -1.
        map.levelToClear = -1;
        map.cloudTop = new GameObject("CloudTop").AddComponent<tk2dSprite>();
        map.cloudBot = new GameObject("CloudBot").AddComponent<tk2dSprite>();
        map.worldNameShower = new GameObject("WorldName").AddComponent<TextMeshPro>();
        map.worldNameFrame = new GameObject("WorldFrame").transform;
        map.biscuitSpriteTrans = new GameObject("Biscuit").transform;

        foreach (var w in worlds)
        {
            var house = new GameObject(w.name);
            house.transform.parent = root.transform;
            var world = Add<newMapWorldButton>(house, w.frame);
            world.worldName = w.name;
            world.destroyedFrameName = "HouseBroken";
            world.lvlIds = w.ids;
            world.mapManager = map;
            world.menuSelection = selection;
            world.biscuitSpot = house.transform;
            world.btnMoveOption = house.AddComponent<menuFlowDirection>();
            // Tiles are built last level first, so levelButtons runs last to first while the
            // Insert at 0 keeps newLevelButtons first to last. For ids {11, 12, 13} that gives 13,
            // 12, 11 and 11, 12, 13.
            for (int i = w.ids.Length - 1; i >= 0; i--)
            {
                var tile = new GameObject("Level" + w.ids[i]);
                tile.transform.parent = root.transform;
                // Tiles start 15 units up; the first test checks that an opened tile has slid to y
                // 0.
                tile.transform.position = new Vector3(i * 2f, 15f, 0f);
                // The frame uses the id plus one, with two digits: id 11 gives "Tile_12" and id 1
                // gives "Tile_02".
                var level = Add<newMapLevelButton>(tile, "Tile_" + (w.ids[i] + 1).ToString("00"));
                level.levelId = w.ids[i];
                // Level 0 becomes scene id 10, which the first test finds saved as levelToLoad.
                level.unityLevelId = 10 + w.ids[i];
                level.mapManager = map;
                level.menuSelection = selection;
                level.btnMoveOption = tile.AddComponent<menuFlowDirection>();
                level.bronzeBis = Child(tile, "Bronze");
                level.silverBis = Child(tile, "Silver");
                level.goldBis = Child(tile, "Gold");
                level.clearedSprite = Child(tile, "Cleared");
                world.levelButtons.Add(level);
                world.newLevelButtons.Insert(0, level);
            }
            // Level tiles lead to their neighbours: the list runs last level first.
            for (int i = 0; i < world.levelButtons.Count; i++)
            {
                var flow = world.levelButtons[i].GetComponent<menuFlowDirection>();
                // In the last-first list, index i-1 is the next level by id, so right steps up the
                // levels.
                if (i > 0) flow.rightOption = world.levelButtons[i - 1];
                if (i < world.levelButtons.Count - 1) flow.leftOption = world.levelButtons[i + 1];
            }
            map.mainSelection.Add(world);
        }
        // Worlds are chained left to right in the order they are passed in.
        for (int i = 0; i < map.mainSelection.Count; i++)
        {
            var flow = map.mainSelection[i].GetComponent<menuFlowDirection>();
            if (i > 0) flow.leftOption = map.mainSelection[i - 1];
            if (i < map.mainSelection.Count - 1) flow.rightOption = map.mainSelection[i + 1];
        }
        // The menu starts with the worlds only. After a world opens, its first level sits at index
        // 1 of the menu.
        selection.menuButtons = new List<GUIButton>(map.mainSelection);
        root.SetActive(true);
        return map;
    }

    [Fact]
    public void Map_zooms_out_opens_a_world_and_loads_the_chosen_level()
    {
        FreshSave();
        string loaded = null;
        // Scene 5 is registered as LoadOutSelection, where the load for a chosen level ends.
        SceneManager.RegisterScene(5, "LoadOutSelection", () => { });
        SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;
        newMapManager map = BuildMap(("Level01", "Tutorial", new[] { 0, 1 }));

        PlayerLoop.Frame();
        Assert.True(map.isZoomingOut);
        // The zoom-out has up to 600 frames; any frame-loop errors become the failure message.
        Assert.True(PlayerLoop.RunUntil(() => map.canMove, 600), string.Join("\n", PlayerLoop.Errors));
        Assert.InRange(Camera.main.orthographicSize, 6f, 6.62f);
        Assert.Same(map.mainSelection[0], map.menuSelection.getSelectedButton);

        Tap(KeyCode.Return);
        Assert.True(map.isShowingLevel);
        Assert.True(PlayerLoop.RunUntil(() => map.canMove, 120));
        newMapLevelButton first = map.menuSelection.menuButtons[1].GetComponent<newMapLevelButton>();
        Assert.Same(first, map.menuSelection.getSelectedButton);
        PlayerLoop.RunFor(0.2f);
        // 0.2 seconds after opening, the first tile has slid down from y 15 to y 0.
        Assert.Equal(0f, first.transform.position.y, 2);

        Tap(KeyCode.Return);
        Assert.True(PlayerLoop.RunUntil(() => loaded != null, 600));
        Assert.Equal("LoadOutSelection", loaded);
        Assert.Equal(10, SteamPlayerPrefs.GetInt("levelToLoad", 0));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Levels_open_after_a_trophy_before_them_and_later_worlds_after_the_tutorial(bool doneTutorial)
    {
        FreshSave();
        // D is bound to moveRight, so tapping D steps right.
        Keys.keyList[Keys.KeyEnum.moveRight] = new List<string> { "Keyboard_Key_d" };
        // A bronze trophy on level 11, with its clear already marked shown, so no clear animation
        // plays.
        SaveManager.setTrophy(11, SaveManager.Trophies.Bronze);
        SteamPlayerPrefs.SetInt("ShowedCleared11", 1);
        SteamPlayerPrefs.SetInt("DoneTutorial", doneTutorial ? 1 : 0);
        newMapManager map = BuildMap(("Level01", "Tutorial", new[] { 0 }), ("Level12", "Construction", new[] { 11, 12, 13 }));
        var world = System.Array.Find(Object.FindObjectsOfType<newMapWorldButton>(), w => w.worldName == "Construction");
        var tiles = map.GetComponentsInChildren<newMapLevelButton>();
        // Tiles are found in creation order: level 0, then Construction's 13, 12 and 11. So index
        // 3 is level 11.
        newMapLevelButton l11 = tiles[3], l12 = tiles[2], l13 = tiles[1];

        PlayerLoop.Frame();
        Assert.True(PlayerLoop.RunUntil(() => !map.isZoomingOut, 600));
        // Level 11 is open as the world's first level, and 12 opens after 11's trophy. 13 stays
        // locked because 12 has no trophy.
        Assert.Equal(new[] { true, true, false }, new[] { l11.levelUnlocked, l12.levelUnlocked, l13.levelUnlocked });
        Assert.True(l11.clearedSprite.gameObject.activeSelf);
        Assert.False(l12.clearedSprite.gameObject.activeSelf);
        // A tile with a trophy shows its broken frame; id 11 maps to "TileBroken_12".
        Assert.Equal(Sprites.GetSpriteIdByName("TileBroken_12"), l11.GetComponent<tk2dSprite>().spriteId);
        // A locked world leaves the map's navigation and the stick can't reach it.
        Assert.Equal(doneTutorial, world.isUnlocked);
        Assert.Equal(doneTutorial, map.mainSelection.Contains(world));
        Tap(KeyCode.D);
        // Without the tutorial done, D has nothing to reach and the selection stays on Tutorial.
        Assert.Equal(doneTutorial ? world : map.mainSelection[0], map.menuSelection.getSelectedButton);
        if (!doneTutorial) return;

        // In the level list the stick steps onto open levels only.
        Tap(KeyCode.Return);
        Assert.True(PlayerLoop.RunUntil(() => map.canMove, 120));
        Assert.Same(l11, map.menuSelection.getSelectedButton);
        Assert.True(l11.bronzeBis.CachedRenderer.enabled);
        Assert.False(l11.silverBis.CachedRenderer.enabled);
        Tap(KeyCode.D);
        Assert.Same(l12, map.menuSelection.getSelectedButton);
        PlayerLoop.RunFor(0.4f);
        // 13 is locked, so a second step right stays on 12.
        Tap(KeyCode.D);
        Assert.Same(l12, map.menuSelection.getSelectedButton);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_new_trophy_plays_the_clear_once_and_marks_the_level_cleared()
    {
        FreshSave();
        // Gold on level 1, with no "shown" mark saved, so the clear will play.
        SaveManager.setTrophy(1, SaveManager.Trophies.Gold);
        newMapManager map = BuildMap(("Level01", "Tutorial", new[] { 0, 1, 2 }));
        var tiles = map.GetComponentsInChildren<newMapLevelButton>();
        // Tiles come in the order 2, 1, 0, so index 1 is level 1 and index 0 is level 2.
        newMapLevelButton l1 = tiles[1], l2 = tiles[0];

        PlayerLoop.Frame();
        // The first frame picks level 1 to clear and marks it shown, so the clear plays once; the
        // cleared sprite stays hidden until then.
        Assert.Equal(1, map.levelToClear);
        Assert.Equal(1, SteamPlayerPrefs.GetInt("ShowedCleared1", 0));
        Assert.False(l1.clearedSprite.gameObject.activeSelf);

        // The list opens by itself, the trophies land and the tile breaks, then the list closes.
        Assert.True(PlayerLoop.RunUntil(() => map.isShowingLevel, 600));
        Assert.True(PlayerLoop.RunUntil(() => map.levelToClear == -1, 600));
        Assert.True(l1.clearedSprite.gameObject.activeSelf);
        // Gold shows all three trophies.
        Assert.True(l1.bronzeBis.CachedRenderer.enabled && l1.silverBis.CachedRenderer.enabled && l1.goldBis.CachedRenderer.enabled);
        Assert.Equal(Sprites.GetSpriteIdByName("TileBroken_02"), l1.GetComponent<tk2dSprite>().spriteId);
        // Level 2 opens because level 1 now has a trophy.
        Assert.True(l2.levelUnlocked);
        Assert.False(map.isShowingLevel);
        Assert.Same(map.mainSelection[0], map.menuSelection.getSelectedButton);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Clouds_cross_the_map_and_return_to_the_pool_and_the_level_title_slides_in_and_out()
    {
        var prefab = new GameObject("CloudPrefab");
        // The prefab is a live object holding newMapCloud, so the search below finds it as well as
        // any spawned cloud.
        prefab.AddComponent<newMapCloud>();
        var spawnerGo = new GameObject("Clouds");
        // The spawner stays inactive until its prefab and end position are set.
        spawnerGo.SetActive(false);
        var spawner = spawnerGo.AddComponent<newMapCloudSpawner>();
        spawner.cloudPrefab = new[] { prefab };
        spawner.cloudEndPos = new Vector3(10f, 0f, 0f);
        var titled = new GameObject("LevelName");
        var title = new GameObject("LevelTitle");
        title.transform.parent = titled.transform;
        titled.AddComponent<levelNameAnimation>();
        spawnerGo.SetActive(true);

        PlayerLoop.Frame();
        newMapCloud cloud = Object.FindObjectsOfType<newMapCloud>()[1];
        Assert.True(cloud.speed >= 1f);
        Assert.False(title.activeSelf);
        // The title starts hidden at x -18; after 1.2 seconds it shows near -3.5.
        Assert.Equal(-18f, title.transform.localPosition.x);
        PlayerLoop.RunFor(1.2f);
        Assert.True(title.activeSelf);
        Assert.InRange(title.transform.localPosition.x, -3.6f, -3.4f);
        // Running for up to ten seconds of frames, the cloud ends stopped at the origin, and the
        // title has slid out and hidden again.
        Assert.True(PlayerLoop.RunUntil(() => cloud.speed == 0f, 60 * 10));
        Assert.Equal(Vector3.zero, cloud.transform.position);
        Assert.False(title.activeSelf);
        Assert.Empty(PlayerLoop.Errors);
    }
}
