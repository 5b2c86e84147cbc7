// Job 14: save data. Progress (SaveManager) and settings go through SteamPlayerPrefs, to the Steam
// cloud file when a Steam client runs and to PlayerPrefs when not; the quit button saves, and a
// fresh start (new world, type initializers run again) reads them back through the menu's
// GUIManager.
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

public class Job14SaveDataTests : GameTest
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Progress_and_settings_saved_by_the_quit_button_come_back_after_a_fresh_start(bool steam)
    {
        try
        {
            FreshStart(steam);
            SteamPlayerPrefs.DeleteAll();
            BuildMainMenu();
            PlayerLoop.Run(2);
            SaveManager.setLevel(4);
            SaveManager.setCoins(120);
            SaveManager.setHighScore(3, 900);
            SaveManager.setTrophy(3, SaveManager.Trophies.Gold);
            SaveManager.levelStickers.AddRange(new[] { 5, 7 });
            SaveManager.saveStickers();
            SaveManager.addPerks("SlowMo");
            SteamPlayerPrefs.SetString("StrugglePerk1", "SlowMo");
            AudioManager.Instance.MuteMusic = true;

            Input.PressButton("Xbox_Button_A");          // the quit button, selected
            PlayerLoop.Run(2);
            Assert.True(PlayerLoop.QuitRequested);

            FreshStart(steam);
            Assert.False(SaveManager.initialized);
            BuildMainMenu();
            PlayerLoop.Run(1);
            Assert.True(SaveManager.initialized);
            Assert.Equal(4, SaveManager.getLevel());
            Assert.Equal(120, SaveManager.getCoins());
            Assert.Equal(900, SaveManager.getHighScore(3));
            Assert.Equal(SaveManager.Trophies.Gold, SaveManager.getTrophy(3));
            Assert.True(SaveManager.getSticker(5) && SaveManager.getSticker(7) && !SaveManager.getSticker(6));
            Assert.True(SaveManager.hasPerks("SlowMo"));
            Assert.True(SaveManager.hasSelectedPerk("SlowMo"));
            Assert.True(AudioManager.Instance.MuteMusic);
            Assert.Empty(PlayerLoop.Errors);
        }
        finally
        {
            SteamAPI.ClientRunning = true;
        }
    }

    // Records keep the best: high scores and combos the highest, times the lowest, trophies only
    // go up; total coins add up; a level never played reads 0, -1 or None.
    [Fact]
    public void Records_keep_the_best_and_survive_a_fresh_start()
    {
        FreshStart(true);
        SteamPlayerPrefs.DeleteAll();
        SaveManager.init();
        foreach (int s in new[] { 500, 400, 650 }) SaveManager.setHighScore(1, s);
        foreach (int c in new[] { 12, 30, 8 }) SaveManager.setHighCombo(1, c);
        foreach (int t in new[] { 90, 60, 75 }) SaveManager.setLevelTime(1, t);
        SaveManager.setTrophy(1, SaveManager.Trophies.Silver);
        SaveManager.setTrophy(1, SaveManager.Trophies.Bronze);
        SaveManager.setTotalCoin(40);
        SaveManager.setTotalCoin(25);
        SteamPlayerPrefs.Save();

        FreshStart(true);
        SaveManager.init();
        Assert.Equal(650, SaveManager.getHighScore(1));
        Assert.Equal(30, SaveManager.getHighCombo(1));
        Assert.Equal(60, SaveManager.getLevelTime(1));
        Assert.Equal(SaveManager.Trophies.Silver, SaveManager.getTrophy(1));
        Assert.Equal(65, SaveManager.getTotalCoin());
        Assert.Equal(0, SaveManager.getHighScore(2));
        Assert.Equal(-1, SaveManager.getLevelTime(2));
        Assert.Equal(SaveManager.Trophies.None, SaveManager.getTrophy(2));
    }

    // On the Steam path: an unreadable cloud file starts empty, a text value read as a number
    // gives 0, a missing key its default, and values written since the last save are lost.
    [Fact]
    public void The_cloud_file_loads_what_was_saved_and_nothing_else()
    {
        FreshStart(true);
        SteamPlayerPrefs.DeleteAll();
        SteamPlayerPrefs.SetString("name", "abc");
        SteamPlayerPrefs.SetFloat("speed", 1.5f);
        SteamPlayerPrefs.Save();
        SteamPlayerPrefs.SetInt("unsaved", 3);

        FreshStart(true);
        Assert.Equal(0, SteamPlayerPrefs.GetInt("name", 9));
        Assert.Equal(1.5f, SteamPlayerPrefs.GetFloat("speed"));
        Assert.Equal(9, SteamPlayerPrefs.GetInt("unsaved", 9));
        Assert.False(SteamPlayerPrefs.HasKey("unsaved"));

        File.WriteAllText(Path.Combine(Application.persistentDataPath, "steam_remote", "PlayerPrefs.sav"), "not base64!");
        FreshStart(true);
        Assert.False(SteamPlayerPrefs.HasKey("speed"));
    }

    private static void FreshStart(bool steam)
    {
        PlayerLoop.Reset();
        Input.Reset();
        SteamAPI.ClientRunning = steam;
        Scenes.RerunTypeInitializer(typeof(SteamPlayerPrefs));
        Scenes.RerunTypeInitializer(typeof(SaveManager));
        Keys.keyList.Clear();
        Keys.keyList[Keys.KeyEnum.accept] = new List<string> { "Xbox_Button_A" };
        Keys.active = true;
        Level.instance = null;
        Level.dialogPaused = false;
    }

    // The main menu: GUIManager (which loads the save) and a menu holding the quit button.
    private static void BuildMainMenu()
    {
        var menu = new GameObject("MainMenu").AddComponent<MenuSelection>();
        var quit = new GameObject("Quit");
        quit.AddComponent<tk2dSprite>();
        var button = quit.AddComponent<QuitButton>();
        button.menuSelection = menu;
        menu.menuButtons.Add(button);
        new GameObject("GUI").AddComponent<GUIManager>().operateSolo = true;
    }
}
