/*
 * Keeps the player's saved progress in static fields and persists it through SteamPlayerPrefs.
 * init loads lifetime counters, the two selected perks, per-level records and unlock lists; each
 * setter then updates memory and writes its key at once. Per-level records are stored as
 * comma-separated key:value pairs and unlock lists as comma-separated values, through the
 * initDictionary and saveDictionary overloads. The public per-level counters and levelStickers are
 * not persisted here; saveStickers merges the stickers into the saved set and ResetLevelTemps
 * zeroes the rest. Several unlocks also update Steam statistics or achievements.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveManager
{
	public enum Trophies
    {
        None = 0,
        Bronze,
        Silver,
        Gold
    };

    private static int level;
    private static int coins;
    private static int score;
    private static int totalCoin;
    private static int deaths;
    private static int kills;
    private static int maxcombo;

    /// <summary>
    /// Level number to best trophy, stored as the enum's int value.
    /// </summary>
    private static Dictionary<int, int> trophies = new Dictionary<int, int>();
    private static Dictionary<int, int> levelHighScore = new Dictionary<int, int>();
    private static Dictionary<int, int> levelCombo = new Dictionary<int, int>();
    private static Dictionary<int, int> levelTime = new Dictionary<int, int>();

    private static List<int> fruits = new List<int>();
    private static List<int> stickers = new List<int>();
    private static List<string> perks = new List<string>();
    private static List<string> abilities = new List<string>();
    private static List<string> enemies = new List<string>();

	public static bool initialized = false;

    /// <summary>
    /// Index 0 and 1 hold the perks stored under StrugglePerk1 and StrugglePerk2, loaded as an
    /// empty string when nothing is stored.
    /// </summary>
    public static string[] selectedPerks = new string[2];

    //TEMP STUFFS
    public static int lives;
	public static int broken;
	public static int grub;
	public static int timeLeft;
    public static int levelkills;
    public static int levelCoins;
    public static List<int> levelStickers = new List<int>();

    /// <summary>
    /// Until this runs every getter returns a default. Call clearDictionary before any second init,
    /// because the int lists are appended to rather than replaced.
    /// </summary>
    public static void init()
    {
		level = SteamPlayerPrefs.GetInt("level",0);
		coins = SteamPlayerPrefs.GetInt("coins",0);
		score = SteamPlayerPrefs.GetInt("score",0);
		deaths = SteamPlayerPrefs.GetInt("deaths",0);
		kills = SteamPlayerPrefs.GetInt("kills",0);
        totalCoin = SteamPlayerPrefs.GetInt("totalcoins", 0);

        selectedPerks[0] = SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty);
        selectedPerks[1] = SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty);

        initDictionary(trophies, "trophies");
		initDictionary(levelHighScore, "highscores");
		initDictionary(levelCombo, "highcombos");
		initDictionary(levelTime, "leveltimes");

        initDictionary(ref fruits, "fruits");
        initDictionary(ref stickers, "stickers");
        initDictionary(ref perks, "perks");
        initDictionary(ref abilities, "abilities");
        initDictionary(ref enemies, "enemies");
        
		initialized = true;
    }
	
	/// <summary>
	/// Clears only the in-memory collections; stored strings stay until each is saved again, and
	/// the scalar counters and selected perks are untouched.
	/// </summary>
	public static void clearDictionary () 
	{
		trophies.Clear();
		levelHighScore.Clear();
		levelCombo.Clear();
		levelTime.Clear();
        fruits.Clear();
        stickers.Clear();
        perks.Clear();
        abilities.Clear();
        enemies.Clear();
    }

	private static void initDictionary(Dictionary<int, int> dict, string name)
    {
        // Example: "3:2,5:1" loads as {3:2, 5:1}; empty pieces such as one left by a trailing
        // comma are skipped, a repeated key keeps its last value, and a piece without a number on
        // each side of the colon makes int.Parse or the index throw.
        string s = SteamPlayerPrefs.GetString(name, string.Empty);
        if (s == string.Empty)
            return;

        string[] split = s.Split(',');
        foreach (string x in split)
        {
            if (x.Equals(string.Empty))
                continue;

            dict[int.Parse(x.Split(':')[0])] = int.Parse(x.Split(':')[1]);
        }
    }

    private static void initDictionary(Dictionary<string, string> dict, string name)
    {
        string s = SteamPlayerPrefs.GetString(name, string.Empty);
        if (s == string.Empty)
            return;

        string[] split = s.Split(',');
        foreach (string x in split)
        {
            if (x.Equals(string.Empty))
                continue;

            // Same format with string keys and values; a piece with no colon throws on the index.
            dict[x.Split(':')[0]] = x.Split(':')[1];
        }
    }

    private static void initDictionary(ref List<string> list, string name)
    {
        string s = SteamPlayerPrefs.GetString(name, string.Empty);
        if (s == string.Empty)
            return;

        // Replaces the list object, which is why it is passed by ref; empty pieces from "a,,b" are
        // kept, though the string saver drops them on its next write.
        list = new List<string>(s.Split(','));
    }

    private static void initDictionary(ref List<int> list, string name)
    {
        string s = SteamPlayerPrefs.GetString(name, string.Empty);
        if (s == string.Empty)
            return;

        List<string> l = new List<string>(s.Split(','));
        foreach (string x in l)
        {
            // Adds to the list's current contents instead of replacing it.
            if (x != string.Empty)
                list.Add(int.Parse(x));
        }
    }

    private static void saveDictionary(Dictionary<int, int> dict, string name)
    {
        string s = string.Empty;
        foreach (KeyValuePair<int, int> pair in dict)
        {
            s += pair.Key + ":" + pair.Value + ",";
        }
        // Removing from the last comma drops the trailing separator, so {3:2, 5:1} is written as
        // "3:2,5:1"; an empty collection writes an empty string, which the loaders treat as
        // nothing stored.
        if (s.Length > 0)
            s = s.Remove(s.LastIndexOf(","));

        SteamPlayerPrefs.SetString(name, s);
    }

    private static void saveDictionary(Dictionary<string, string> dict, string name)
    {
        string s = string.Empty;
        foreach (KeyValuePair<string, string> pair in dict)
        {
            s += pair.Key + ":" + pair.Value + ",";
        }
        if (s.Length > 0)
            s = s.Remove(s.LastIndexOf(","));

        SteamPlayerPrefs.SetString(name, s);
    }

    private static void saveDictionary(List<string> list, string name)
    {
        string s = string.Empty;
        foreach (string x in list)
        {
            // Empty strings are left out so they do not come back on the next load.
            if (x != string.Empty)
                s += x + ",";
        }
        if (s.Length > 0)
            s = s.Remove(s.LastIndexOf(","));

        SteamPlayerPrefs.SetString(name, s);
    }

    private static void saveDictionary(List<int> list, string name)
    {
        string s = string.Empty;
        foreach (int x in list)
        {
            s += x + ",";
        }
        if (s.Length > 0)
            s = s.Remove(s.LastIndexOf(","));

        SteamPlayerPrefs.SetString(name, s);
    }

    //TROPHIES
    public static Trophies getTrophy(int level)
    {
        if (trophies.ContainsKey(level))
            return (Trophies)trophies[level];
        else
            return Trophies.None;
    }
    
    /// <summary>
    /// Only raises a trophy: Silver over Bronze replaces it, Bronze over Silver is ignored. For a
    /// new level the first branch stores the trophy and the second test then fails, since the
    /// values are equal.
    /// </summary>
    public static void setTrophy(int level, Trophies trophy)
    {
        if (!trophies.ContainsKey(level))
        {
            trophies.Add(level, (int)trophy);
            saveDictionary(trophies, "trophies");
        }

        if (trophies[level] < (int)trophy)
        {
            trophies[level] = (int)trophy;
            saveDictionary(trophies, "trophies");
        }
            
    }
    // HIGH SCORE

    public static int getHighScore(int level)
    {
        if (levelHighScore.ContainsKey(level))
            return levelHighScore[level];
        else
            return 0;
    }

    /// <summary>
    /// Keeps the highest score per level; setHighCombo below follows the same rule.
    /// </summary>
    public static void setHighScore(int level, int score)
    {
        if (!levelHighScore.ContainsKey(level))
        {
            levelHighScore.Add(level, score);
            saveDictionary(levelHighScore, "highscores");
        }
        else if (levelHighScore[level] < score)
        {
            levelHighScore[level] = score;
            saveDictionary(levelHighScore, "highscores");
        }
    }

    //HIGH COMBO
    public static int getHighCombo(int level)
    {
        if (levelCombo.ContainsKey(level))
            return levelCombo[level];
        else
            return 0;
    }

    public static void setHighCombo(int level, int combo)
    {
        if (!levelCombo.ContainsKey(level))
        {
            levelCombo.Add(level, combo);
            saveDictionary(levelCombo, "highcombos");
        }
        else if (levelCombo[level] < combo)
        {
            levelCombo[level] = combo;
            saveDictionary(levelCombo, "highcombos");
        }
    }

    //LEVEL TIMES
    public static int getLevelTime(int level)
    {
        // -1 marks a level with no recorded time, where the score and combo getters return 0
        // instead.
        if (levelTime.ContainsKey(level))
            return levelTime[level];
        else
            return -1;
    }

    /// <summary>
    /// Keeps the lowest time, so a faster run replaces a slower one.
    /// </summary>
    public static void setLevelTime(int level, int time)
    {
        if (!levelTime.ContainsKey(level))
        {
            levelTime.Add(level, time);
            saveDictionary(levelTime, "leveltimes");
        }
        else if (time < levelTime[level])
        {
            levelTime[level] = time;
            saveDictionary(levelTime, "leveltimes");
        }
    }


    //STICKERS
    public static void saveStickers()
    {
        // Merges the current level's stickers into the saved set without duplicates; the save and
        // the Steam total happen even when nothing new was added.
        foreach (int i in levelStickers)
        {
            if (!stickers.Contains(i))
                stickers.Add(i);
        }
        saveDictionary(stickers, "stickers");
        SteamManager.StatsAndAchievements.TotalSticker = stickers.Count;
    }

    public static bool getSticker(int stickerNumber)
    {
        return stickers.Contains(stickerNumber);
    }

    public static void addFruits(int fruitNumber)
    {
        if (!fruits.Contains(fruitNumber))
        {
            fruits.Add(fruitNumber);
            saveDictionary(fruits, "fruits");
            
            // Checks fruit numbers 0 to 7 in order and stops at the first missing one; reaching 7
            // means all eight are held, so the achievement is unlocked. The check runs only when a
            // new fruit is added.
            for (int i = 0; i < 8; ++i)
            {
                if (!fruits.Contains(i))
                    break;
                else if(i == 7)
                    SteamManager.StatsAndAchievements.UnlockAchievement("ACH_HEALTH_PICKUP");
            }
        }
    }

    //PERKS
    public static void addPerks(string name)
    {
        if (!perks.Contains(name))
        {
            perks.Add(name);
            saveDictionary(perks, "perks");
        }
        // Runs even for a perk already owned, so the Steam total is refreshed on every call;
        // addAbilities does the same.
        SteamManager.StatsAndAchievements.TotalPerks = perks.Count;
    }

    public static bool hasPerks(string perk)
    {
        return perks.Contains(perk);
    }

    public static List<string> getPerks()
    {
        // Returns the stored list itself, not a copy, so changes made by callers alter the
        // in-memory perks; getAbilities and getEnemies do the same.
        return perks;
    }


    public static string[] getSelectedPerks()
    {
        return selectedPerks;
    }

    public static string getSelectedPerk(int tier)
    {
        // Tiers are 1-based: tier 1 reads index 0 and tier 2 index 1; any other tier throws.
        return selectedPerks[tier - 1];
    }

    //Just checks if that perk is one of the perks the player has currently selected
    public static bool hasSelectedPerk(string perk)
    {
        return selectedPerks[0] == perk || selectedPerks[1] == perk;
    }

    //ABILITIES
    public static void addAbilities(string name)
    {
        if (!abilities.Contains(name))
        {
            abilities.Add(name);
            saveDictionary(abilities, "abilities");
        }
        SteamManager.StatsAndAchievements.TotalMoves = abilities.Count;
    }

    public static List<string> getAbilities()
    {
        return abilities;
    }

    public static bool hasAbilities(string ability)
    {
        return abilities.Contains(ability);
    }

    //ENEMIES
    public static void addEnemies(string name)
    {
        if (!enemies.Contains(name))
        {
            enemies.Add(name);
            saveDictionary(enemies, "enemies");
        }
    }
    public static List<string> getEnemies()
    {
        return enemies;
    }

    public static bool hasEnemies(string ability)
    {
        return enemies.Contains(ability);
    }

    //UPDATE SELECTIONS
    public static void updateSelection()
    {
        // Reloads the selection from the stored keys so memory matches what was last written to
        // them.
        selectedPerks[0] = SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty);
        selectedPerks[1] = SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty);
    }


    //LEVEL

    public static int getLevel() { return level; }
    public static void setLevel(int lev)
    {
        level = lev;
        SteamPlayerPrefs.SetInt("level", level);
    }

    //COINS

    public static int getCoins() { return coins; }
    public static void setCoins(int c)
    {
        coins = c;
        SteamPlayerPrefs.SetInt("coins", c); 
    }
    public static int getTotalCoin() { return totalCoin; }
    public static void setTotalCoin(int valueToAdd)
    {
        // Adds rather than sets: with 10 stored, setTotalCoin(5) leaves 15.
        totalCoin += valueToAdd;
        SteamPlayerPrefs.SetInt("totalcoins", totalCoin);
    }
    //SCORE

    public static int getScore() { return score; }
    public static void setScore(int s)
    {
        score = s;
        SteamPlayerPrefs.SetInt("score", s); 
    }

    //KILLS / DEATHS
    public static int getKills() { return kills;}
    public static int getDeaths() { return deaths; }

    public static void setKills(int k)
    {
        kills = k;
        SteamPlayerPrefs.SetInt("kills", k);
    }
    public static void setDeaths(int d)
    {
        deaths = d;
        SteamPlayerPrefs.SetInt("deaths", d);
    }

    /// <summary>
    /// Counts both the level tally, which is not persisted, and the lifetime total, which is
    /// written at once.
    /// </summary>
    public static void incKills()
    {
        levelkills++;
        setKills(getKills()+1);
    }
    public static void incDeaths()
    {
        setDeaths(getDeaths() + 1);
    }

    //TEMP COINS ON LEVEL
    public static void ResetLevelTemps()
    {
        // None of these per-level values is persisted here; they start the next level at zero.
        maxcombo = 0;
        lives = 0;
        broken = 0;
        grub = 0;
        timeLeft = 0;
        levelkills = 0;
        levelCoins = 0;
        levelStickers.Clear();
    }

    /// <summary>
    /// Keeps the best combo of the current level; ResetLevelTemps sets it back to 0.
    /// </summary>
    public static void setMaxCombo(int combo) { if (combo > maxcombo) maxcombo = combo; }
    public static int getMaxCombo() { return maxcombo; }

}
