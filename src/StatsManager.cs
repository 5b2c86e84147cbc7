/*
 * Builds the end-of-level results screen. SetUpScore, run from the first Update, computes and
 * saves the level score, high score, combo, time and coins, and uploads leaderboard values. It
 * then creates ten StatsLine counters that tick their numbers up each frame. Coroutines poll the
 * lines to punch each one as it finishes, wobble the combo text and reveal the new high score
 * sprite once all are done. Skip, Hide and Show let the owner finish or hide counters, with
 * visibility shared through a static flag.
 */
using System;
using UnityEngine;
using TMPro;
using System.Collections;

public class StatsManager : MonoBehaviour
{
    public TextMeshPro coins;
    public TextMeshPro time;
    public TextMeshPro kills;
    public TextMeshPro combo;
    public TextMeshPro lives;
    public TextMeshPro broken;
    public TextMeshPro grub;
    public TextMeshPro comboStatTable;
    public TextMeshPro score;
    public TextMeshPro hscore;
    public ParticleSystem partComboHit;

    /// <summary>
    /// Fixed order: 0 coins, 1 combo, 2 time, 3 kills, 4 lives, 5 broken, 6 grub, 7 combo table, 8
    /// score, 9 high score. animateCombo, animateCoins and Update refer to slots 0 and 1 by number.
    /// </summary>
    private StatsLine[] stats;
    /// <summary>
    /// Being static, it is shared by every instance and keeps its value between scenes; Update
    /// calls SetUpScore only while it is false.
    /// </summary>
    public static bool initialized = false;

    public AudioClip newHiScoreSound;
    public AudioClip newHiHitSound;
    public tk2dSprite newHiScoreSprite;

    /// <summary>
    /// Per-unit score weights used by the formula in SetUpScore.
    /// </summary>
    private const int m_coins = 15;
    private const int m_time = 10;
    private const int m_kills = 100;
    private const int m_combo = 100;
    private const int m_lives = 50;
    private const int m_broken = 100;
    private const int m_grub = 100;

    public bool isSkipping = false;

    public void SetUpScore()
    {
        newHiScoreSprite.CachedRenderer.enabled = false;
        if (!SaveManager.initialized)
        {
            SaveManager.init();
        }

        // m_time is 10, which is also the number of stat lines filled below.
        stats = new StatsLine[m_time];

        stats[0] = new StatsLine(coins, SaveManager.levelCoins, 0.001f);
        stats[1] = new StatsLine(combo, SaveManager.getMaxCombo(), 0.005f);
        stats[2] = new StatsLine(time, SaveManager.timeLeft, 0.02f, true);
        stats[3] = new StatsLine(kills, SaveManager.levelkills, 0.02f);
        stats[4] = new StatsLine(lives, SaveManager.lives, 0.1f);
        stats[5] = new StatsLine(broken, SaveManager.broken, 0.05f);
        stats[6] = new StatsLine(grub, SaveManager.grub, 0.02f);
        stats[7] = new StatsLine(comboStatTable, SaveManager.getMaxCombo(), 0.005f);

        // Example: 20 coins, levelTime 300 with timeLeft 120, 5 kills, combo 8, 2 lives, 3 broken
        // and 1 grub give 300 + 1800 + 500 + 800 + 100 + 300 + 100 = 3900. The time term never
        // goes negative.
        SaveManager.setScore(
            SaveManager.levelCoins * m_coins +
            Mathf.Max(0, (Level.levelTime - SaveManager.timeLeft) * m_time) +
            SaveManager.levelkills * 100 +
            SaveManager.getMaxCombo() * 100 +
            SaveManager.lives * m_lives +
            SaveManager.broken * 100 +
            SaveManager.grub * 100
        );

        // The score is stored before the high score, and the score and high score lines are
        // created only afterwards, so they show the updated values.
        SaveManager.setHighScore(Level.currentLevelNum, SaveManager.getScore());
        SaveManager.setHighCombo(Level.currentLevelNum, SaveManager.getMaxCombo());
        SaveManager.setLevelTime(Level.currentLevelNum, SaveManager.timeLeft);

        SaveManager.saveStickers();
        // The level's coins are added to the wallet only here, after the counters have captured
        // levelCoins.
        SaveManager.setCoins(SaveManager.getCoins() + SaveManager.levelCoins);
        SaveManager.setTotalCoin(SaveManager.levelCoins);

        stats[8] = new StatsLine(score, SaveManager.getScore(), 0.0000005f);
        stats[9] = new StatsLine(hscore, SaveManager.getHighScore(Level.currentLevelNum), 0.0000005f);

        initialized = true;

        UploadLeaderboards();

        StartCoroutine(animateCombo());
        StartCoroutine(animateCoins());
        StartCoroutine(animateLines());

        SteamPlayerPrefs.Save();
    }

    /// <summary>
    /// Uploads the max combo and the total coins, then the sum of high scores for levels 11 to 27
    /// except 23, then the summed level times.
    /// </summary>
    private void UploadLeaderboards()
    {
        SteamManager.Leaderboards.UploadScore(Leaderboard.Combo, SaveManager.getMaxCombo());
        SteamManager.Leaderboards.UploadScore(Leaderboard.Coin, SaveManager.getTotalCoin());

        int totalScore = 0;
        for (int i = 11; i <= 27; ++i)
        {
            if (i != 23)
            { 
                totalScore += SaveManager.getHighScore(i);
            }
        }
        if (totalScore > 0)
        {
            SteamManager.Leaderboards.UploadScore(Leaderboard.Score, totalScore);
        }

        int totalTime = 0;
        // Walks down from level 27 and stops at the first level whose time is -1, so only a
        // contiguous run of recorded levels ending at 27 counts. If level 27 itself is -1, nothing
        // is summed and no time is uploaded.
        for (int i = 27; i >= 11; --i)
        {
            if (i != 23)
            {
                if (SaveManager.getLevelTime(i) == -1)
                {
                    break;
                }
                totalTime += SaveManager.getLevelTime(i);
            }
        }
        if (totalTime > 0)
        {
            SteamManager.Leaderboards.UploadScore(Leaderboard.Time, totalTime);
        }
    }

    public bool getStatLine(int _index)
    {
        return stats[_index].IsDone;
    }

    /// <summary>
    /// Finishes only the first unfinished line per call, so repeated calls complete the lines one
    /// by one in array order.
    /// </summary>
    public void Skip()
    {
        foreach (StatsLine s in stats)
        {
            if (!s.IsDone)
            {
                s.Skip();
                break;
            }
        }
    }

    /// <summary>
    /// Shared by every StatsLine. While it is false, UpdateText stops showing lines, so hidden
    /// lines keep counting but never report IsDone.
    /// </summary>
    private static bool allvisible = true;

    /// <summary>
    /// Animates one number from 0 to its total at one unit per tickTime seconds; for example, 200
    /// coins at 0.001 take 0.2 s. Its text is hidden by shifting it 100 units left and shown by
    /// shifting it back; the visible flag stops the shift from repeating.
    /// </summary>
    private class StatsLine
    {
        private const float delayTime = 0f;

        public TextMeshPro count;
        private int totalCount;
        private float tickTime;
        private bool isTime;

        private int currentCount;
        private float currentTime;
        public bool wasDone = false;
        private bool visible = true;

        public StatsLine(TextMeshPro count, int countVal, float tickTime)
        {
            this.count = count;
            this.tickTime = tickTime;
            this.totalCount = countVal;
            // The text starts on screen and is shifted away by Hide; the first Update shows it
            // again while allvisible is true.
            UpdateText();
            Hide();
            currentCount = 0;
            currentTime = 0;
        }

        public StatsLine(TextMeshPro count, int countVal, float tickTime, bool isTime)
            : this(count, countVal, tickTime)
        {
            this.isTime = isTime;
        }

        public bool IsDone
        {
            // Finished once shown and elapsed time covers totalCount ticks; a count of 0 or less
            // is finished at its first update.
            get { return visible && currentTime >= totalCount * tickTime; }
        }

        public void Update(float dt)
        {
            currentTime += dt;
            // The count is derived from elapsed time, so a long frame jumps several units; it is
            // capped at totalCount.
            currentCount = (int)(currentTime / tickTime);
            if (currentCount > totalCount)
                currentCount = totalCount;
            UpdateText();
        }

        private void UpdateText()
        {
            if (StatsManager.allvisible)
            {
                Show();
            }

            if (count != null)
            {
                if (isTime)
                {
                    count.text = StatsManager.formatTime(currentCount);
                }
                else
                {
                    count.text = StatsManager.formatComma(currentCount);
                }
            }
        }

        public void Hide()
        {
            if (visible)
            {
                visible = false;
                if (count != null)
                {
                    count.transform.position = count.transform.position + new Vector3(-100, 0, 0);
                }
            }
        }

        public void Show()
        {
            if (!visible)
            {
                visible = true;
                if (count != null)
                {
                    count.transform.position = count.transform.position + new Vector3(100, 0, 0);
                }
            }
        }

        public void Skip()
        {
            Show();
            currentTime = totalCount * tickTime;
            currentCount = totalCount;
            UpdateText();
        }

        /// <summary>
        /// Unlike IsDone, ignores visibility and only compares the count with its total.
        /// </summary>
        public bool isCountDone()
        {
            return currentCount >= totalCount;
        }
    } 

    private IEnumerator animateLines()
    {
        bool canEnd = false;
        // Polls every 0.1 s until every line is done or isSkipping is set, punching each line the
        // first time it finishes; wasDone limits that to once per line.
        while (!canEnd && !isSkipping)
        {
            canEnd = true;
            foreach (StatsLine s in stats)
            {
                if (s.IsDone && !s.wasDone)
                {
                    s.wasDone = true;
                    LeanTween.scale(s.count.gameObject, s.count.transform.localScale * 0.005f, 0.6f).setEase(LeanTweenType.punch);
                    LeanTween.rotateZ(s.count.gameObject, 15.0f, 0.5f).setEase(LeanTweenType.punch);
                }

                if (!s.IsDone)
                {
                    canEnd = false;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
        // When skipping, the sprite appears at rest size without the drop-in tween and the sounds.
        if (SaveManager.getScore() >= SaveManager.getHighScore(Level.currentLevelNum))
        {
            if (!isSkipping)
            {
                newHiScoreSprite.CachedRenderer.enabled = true;
                newHiScoreSprite.transform.localScale = new Vector3(8f, 8f, 4f);
                LeanTween.scale(newHiScoreSprite.gameObject, new Vector2(1.2f, 1.2f), 0.34f).setEase(LeanTweenType.easeInQuint);
                yield return new WaitForSeconds(0.34f);
                LeanTween.scale(newHiScoreSprite.gameObject, new Vector2(0.6f, 0.6f), 0.3f).setEase(LeanTweenType.punch);
                AudioManager.PlaySound(newHiHitSound, combo.transform.position);
                AudioManager.PlaySound(newHiScoreSound, newHiScoreSprite.transform.position);
            }
            else
            {
                newHiScoreSprite.CachedRenderer.enabled = true;
                newHiScoreSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
        }
    }

    /// <summary>
    /// Wobbles the combo text every 0.15 s until the combo line finishes, then plays the hit
    /// particles.
    /// </summary>
    private IEnumerator animateCombo()
    {
        while (!stats[1].IsDone)
        {
            LeanTween.rotateZ(combo.gameObject, 6.0f, 0.15f).setEase(LeanTweenType.punch);
            yield return new WaitForSeconds(0.15f);
        }
        partComboHit.Play();
    }

    /// <summary>
    /// Inserts a comma before every group of three digits counted from the right: 1234567 gives
    /// 1,234,567 for non-negative values.
    /// </summary>
    private static string formatComma(int number)
    {
        char comma = ',';
        string answer = string.Empty;
        string inp = number.ToString();

        for (int i = 0; i < inp.Length; ++i)
        {
            int numbersLeft = inp.Length - i - 1;
            answer += inp[i];
            if (numbersLeft != 0 && numbersLeft % 3 == 0)
            {
                answer += comma;
            }
        }
        return answer;
    }

    /// <summary>
    /// Formats seconds as minutes and two-digit seconds: 125 gives 2:05.
    /// </summary>
    private static string formatTime(int time)
    {
        return ((int)Math.Floor(time / 60f)).ToString() + ":" + padZeros(2, (time % 60).ToString());
    }

    private static string padZeros(int length, string ins)
    {
        for (int i = ins.Length; i < length; ++i)
        {
            ins = "0" + ins;
        }
        return ins;
    }

    private IEnumerator animateCoins()
    {
        while (!stats[0].IsDone)
        {
            yield return new WaitForSeconds(0.15f);
        }
    }

    private void Update()
    {
        if (!initialized)
        {
            SetUpScore();
        }

        for (int i = 0; i < stats.Length; ++i)
        {
            if (!stats[i].IsDone)
            {
                stats[i].Update(Time.deltaTime);
            }
        }

        // The AudioSource on this object stops once the coin count has reached its total.
        if (stats[0].isCountDone())
        {
            GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Clears the shared flag and moves every line off screen; further calls do nothing until Show.
    /// </summary>
    public void Hide()
    {
        if (allvisible)
        {
            allvisible = false;
            for (int i = 0; i < stats.Length; ++i)
            {
                stats[i].Hide();
            }
        }
    }

    /// <summary>
    /// True only when every line's count has reached its total, regardless of visibility.
    /// </summary>
    public bool isDone()
    {
        bool output = true;
        for (int i = 0; i < stats.Length; ++i)
        {
            if (!stats[i].isCountDone())
            {
                output = false;
            }
        }

        return output;
    }

    public void Show()
    {
        if (!allvisible)
        {
            allvisible = true;
            for (int i = 0; i < stats.Length; ++i)
            {
                stats[i].Show();
            }
        }
    }
}
