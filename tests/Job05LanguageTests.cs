// Job 5: the language choice. The language menu as the scene holds it (GUIManager, MenuSelection
// with the LanguageButton and the language ApplyButton) driven by pad input, and the I2 parts the
// scenes hold (SetLanguage, LocalizeDropdown, RegisterGlobalParameters, AutoChangeCultureInfo).
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

public class Job05LanguageTests : GameTest
{
    [Fact]
    public void Choosing_a_language_and_applying_it_translates_the_game_text()
    {
        // The finally block sets the language back to English so that later tests start from the
        // English text. This test's own first checks, "English" and "Fullscreen", expect that too.
        try
        {
            // Pad input is set up first because this menu is driven by axis nudges and the A
            // button.
            Scenes.PadMenuInput();
            var language = Button<LanguageButton>();
            language.textBox = new GameObject("Label").AddComponent<TextMeshPro>();
            // The list order sets the stepping. A horizontal nudge of +1 from English goes to the
            // next entry, French. Each set pairs the name that gets applied with the text the
            // button shows.
            language.languageList = new List<LanguageButton.LanguageSet>
            {
                Set("English", "English"), Set("French", "Français"), Set("German", "Deutsch"),
            };
            var apply = Button<ApplyButton>();
            // As the checks after the press show, this apply button sets the current language and
            // saves it under "language".
            apply.isLanguage = true;
            apply.brickButtons = new mainMenuButtonAnimation[0];
            Menu("LanguageMenu", language, apply);
            var dropdownObject = new GameObject("WindowModes");
            Dropdown dropdown = dropdownObject.AddComponent<Dropdown>();
            // The dropdown takes its option texts from these two terms. It reads "Fullscreen"
            // before the apply and "Plein écran" after it, which shows that it follows a language
            // change.
            dropdownObject.AddComponent<LocalizeDropdown>()._Terms = new List<string> { "Menu/Fullscreen", "Menu/Windowed" };
            // The frames let the menu start, so the button shows the current language before any
            // input.
            PlayerLoop.Run(20);
            Assert.Equal("English", language.textBox.text);
            Assert.Equal("Fullscreen", dropdown.options[0].text);

            Nudge("Xbox_Axis_LAHorizontal", 1f);
            Assert.Equal("Français", language.textBox.text);
            // Stepping the button only changes its shown text; the term still reads in English
            // until Apply.
            Assert.Equal("On", ScriptLocalization.Get("Menu/On"));      // chosen, not applied
            // One step down moves the selection from the language button to the apply button, the
            // second in the menu.
            Nudge("Xbox_Axis_LAVertical", 1f);
            Press("Xbox_Button_A");

            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("Activé", ScriptLocalization.Get("Menu/On"));
            // A LocalizedString built from the term gives the same translation as the direct
            // lookup.
            Assert.Equal("Activé", new LocalizedString { mTerm = "Menu/On" }.ToString());
            Assert.Equal("Plein écran", dropdown.options[0].text);
            Assert.Equal("Fenêtré", dropdown.options[1].text);
            // The applied language goes under "language". The choice made on the button goes under
            // "temp_language", as the next test checks.
            Assert.Equal("French", SteamPlayerPrefs.GetString("language"));
            Assert.Empty(PlayerLoop.Errors);
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    // SetLanguage applies a known language (a name without its region finds the regional one)
    // and ignores an unknown one; LanguageButton wraps around its list.
    [Fact]
    public void SetLanguage_takes_known_languages_and_the_button_wraps()
    {
        try
        {
            Scenes.PadMenuInput();
            var setter = new GameObject("Flag").AddComponent<SetLanguage>();
            // No entry is named exactly "Chinese", yet the check shows it lands on "Chinese
            // (Simplified)".
            setter._Language = "Chinese";
            setter.ApplyLanguage();
            Assert.Equal("Chinese (Simplified)", LocalizationManager.CurrentLanguage);
            Assert.Equal("开", ScriptLocalization.Get("Menu/On"));
            setter._Language = "Klingon";
            setter.ApplyLanguage();
            Assert.Equal("Chinese (Simplified)", LocalizationManager.CurrentLanguage);
            setter._Language = "German";
            setter.ApplyLanguage();
            Assert.Equal("An", ScriptLocalization.Get("Menu/On"));

            var language = Button<LanguageButton>();
            language.textBox = new GameObject("Label").AddComponent<TextMeshPro>();
            // With two entries, stepping left from German wraps to Spanish and stepping right from
            // Spanish wraps back to German.
            language.languageList = new List<LanguageButton.LanguageSet> { Set("German", "Deutsch"), Set("Spanish", "Español") };
            Menu("LanguageMenu", language);
            // The button starts on Deutsch, which is both the first entry and the language
            // SetLanguage just applied.
            PlayerLoop.Run(20);
            Assert.Equal("Deutsch", language.textBox.text);
            Nudge("Xbox_Axis_LAHorizontal", -1f);
            Assert.Equal("Español", language.textBox.text);
            Nudge("Xbox_Axis_LAHorizontal", 1f);
            Assert.Equal("Deutsch", language.textBox.text);
            // Stepping writes only the temp key; nothing has been applied here.
            Assert.Equal("German", SteamPlayerPrefs.GetString("temp_language"));
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    // AutoChangeCultureInfo makes the thread culture follow the language from its Start on;
    // RegisterGlobalParameters is a parameter source, once, while enabled.
    [Fact]
    public void Culture_follows_the_language_and_parameter_sources_register_while_enabled()
    {
        // Both cultures are kept because AutoChangeCultureInfo changes the thread culture. The
        // finally block puts them back for the tests that follow.
        CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
        try
        {
            Scenes.PadMenuInput();
            // The culture follows the language only from the component's Start on, so a frame runs
            // before the first check.
            new GameObject("Culture").AddComponent<AutoChangeCultureInfo>();
            PlayerLoop.Frame();
            Assert.Equal("en", CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            // No frame is needed here: setting the language changes the culture at once.
            LocalizationManager.CurrentLanguage = "French";
            Assert.Equal("fr", CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            var parameters = new GameObject("Params").AddComponent<RegisterGlobalParameters>();
            // The component is registered as soon as it is added, because it starts enabled.
            Assert.Contains(parameters, LocalizationManager.ParamManagers);
            parameters.enabled = false;
            Assert.DoesNotContain(parameters, LocalizationManager.ParamManagers);
            parameters.enabled = true;
            // Single shows that enabling again adds the component once, with no duplicate entry.
            Assert.Single(LocalizationManager.ParamManagers, p => p == (ILocalizationParamsManager)parameters);
            // Destroy takes effect at the end of a frame, so the check waits one frame.
            Object.Destroy(parameters.gameObject);
            PlayerLoop.Frame();
            Assert.DoesNotContain(parameters, LocalizationManager.ParamManagers);
        }
        finally
        {
            // Culture following is turned off before the language is reset, so that the reset
            // leaves alone the cultures that the next lines restore.
            LocalizationManager.EnableChangingCultureInfo(false);
            LocalizationManager.CurrentLanguage = "English";
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
        }
    }

    private static LanguageButton.LanguageSet Set(string language, string shown)
    {
        return new LanguageButton.LanguageSet { language = language, displayText = shown };
    }
}
