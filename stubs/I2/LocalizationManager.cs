// Stand-in for I2 Localization's LocalizationManager (I2.Loc): a plain headless replacement, not the
// package. It reads its terms from Localization/I2Languages.tsv beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        // The data file: a tab-separated table. First row "Term" then one column per language headed
        // "Name [code]"; then one row per term with its translation in each language.
        const string DataFile = "Localization/I2Languages.tsv";
        // PlayerPrefs key that keeps the chosen language across runs.
        const string LanguagePref = "I2 Language";

        static List<string> mLanguages;
        static List<string> mCodes;
        static Dictionary<string, string[]> mTerms;
        static int mCurrent;    // index of the current language in mLanguages and mCodes
        static bool mChangeCultureInfo;

        public static string CurrentLanguage
        {
            get { InitializeIfNeeded(); return mLanguages[mCurrent]; }
            set
            {
                InitializeIfNeeded();
                int index = FindLanguage(value);
                if (index >= 0 && index != mCurrent)
                {
                    SetLanguage(index);
                    PlayerPrefs.SetString(LanguagePref, mLanguages[index]);
                    LocalizeAll(true);
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get { InitializeIfNeeded(); return mCodes[mCurrent]; }
        }

        /// <summary>
        /// Loads the data file once, then starts in the language kept from an earlier run, or else in
        /// the file's first language.
        /// </summary>
        public static void InitializeIfNeeded()
        {
            if (mTerms != null) return;
            Load(Path.Combine(AppContext.BaseDirectory, DataFile));
            int index = FindLanguage(PlayerPrefs.GetString(LanguagePref, string.Empty));
            SetLanguage(index >= 0 ? index : 0);
        }

        static void Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("The languages data file is missing", path);
            string[] lines = File.ReadAllLines(path);
            string[] header = lines[0].Split('\t');
            var languages = new List<string>();
            var codes = new List<string>();
            for (int i = 1; i < header.Length; i++)
            {
                string column = header[i].Trim();
                int open = column.LastIndexOf('[');
                languages.Add(column.Substring(0, open).Trim());
                codes.Add(column.Substring(open + 1).TrimEnd(']').Trim());
            }
            var terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                string[] cells = lines[i].Split('\t');
                var translations = new string[languages.Count];
                for (int l = 0; l < languages.Count && l + 1 < cells.Length; l++)
                    translations[l] = cells[l + 1].Length > 0 ? cells[l + 1] : null;
                terms[cells[0].Trim()] = translations;
            }
            mLanguages = languages;
            mCodes = codes;
            mTerms = terms;
        }

        static void SetLanguage(int index)
        {
            mCurrent = index;
            if (mChangeCultureInfo) SetCurrentCultureInfo();
        }

        // Exact name first; then the region is discarded: "Chinese" and "Chinese (Taiwan)" also
        // match "Chinese (Simplified)".
        static int FindLanguage(string language)
        {
            if (string.IsNullOrEmpty(language)) return -1;
            int index = mLanguages.IndexOf(language);
            if (index >= 0) return index;
            string baseName = WithoutRegion(language);
            return mLanguages.FindIndex(l => WithoutRegion(l) == baseName);
        }

        static string WithoutRegion(string language)
        {
            int open = language.IndexOf('(');
            return (open < 0 ? language : language.Substring(0, open)).Trim();
        }

        // The game always lets the region be discarded and the data load.
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            InitializeIfNeeded();
            return FindLanguage(Language) >= 0;
        }

        /// <summary>
        /// The term's text in the current language, or null when the term or its translation is
        /// missing. The right-to-left options don't apply: none of the data file's languages is
        /// written right to left.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            InitializeIfNeeded();
            string[] translations;
            if (Term == null || !mTerms.TryGetValue(Term, out translations)) return null;
            return translations[mCurrent];
        }

        /// <summary>
        /// Replaces each {[NAME]} in the translation with the first non-null value a registered
        /// ParamManager gives for NAME; unknown parameters stay as written. src/ passes no root, so
        /// only the global ParamManagers are asked.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, GameObject root)
        {
            if (string.IsNullOrEmpty(translation)) return;
            int start = 0;
            while ((start = translation.IndexOf("{[", start, StringComparison.Ordinal)) >= 0)
            {
                int end = translation.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0) break;
                string param = translation.Substring(start + 2, end - start - 2);
                string value = null;
                foreach (ILocalizationParamsManager manager in ParamManagers)
                {
                    value = manager.GetParameterValue(param);
                    if (value != null) break;
                }
                if (value == null)
                {
                    start = end + 2;
                    continue;
                }
                translation = translation.Substring(0, start) + value + translation.Substring(end + 2);
                start += value.Length;
            }
        }

        /// <summary>Tells every localized object to translate again, through OnLocalizeEvent.</summary>
        public static void LocalizeAll(bool Force)
        {
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }

        /// <summary>When enabled, the thread's culture follows the current language's code.</summary>
        public static void EnableChangingCultureInfo(bool bEnable)
        {
            mChangeCultureInfo = bEnable;
            if (bEnable)
            {
                InitializeIfNeeded();
                SetCurrentCultureInfo();
            }
        }

        static void SetCurrentCultureInfo()
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture(mCodes[mCurrent]);
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
