/*
 * A world button on the level map. In Awake it works out from SaveManager trophies and
 * SteamPlayerPrefs flags which of its levels are beaten, unlocked or locked. It drops a boss level
 * from its lists until the level before the boss is beaten, then either unlocks itself or removes
 * itself from mapManager. Highlighting drives mapManager's shared world-name label and biscuit
 * marker and starts a bounce coroutine that SetUnhighlight stops through isAnimating. Pressing the
 * button asks mapManager to show levelButtons. newLevelButtons is indexed in step with lvlIds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class newMapWorldButton : GUIButton
{



    public string worldName;
    public string destroyedFrameName;

    public tk2dSprite worldHidder;

    public int[] lvlIds;
    int numActive = 0;
    
    public List<GUIButton> levelButtons = new List<GUIButton>();
    public List<newMapLevelButton> newLevelButtons = new List<newMapLevelButton>();

    public newMapManager mapManager;

    private bool isAnimating;
    private bool animationRunning;
    Hashtable stepOne;
    Hashtable stepTwo;
    Hashtable Punch;

    Vector3 startPos;
    Vector3 startScale;

    public Transform biscuitSpot;

    public bool isBeaten;

    public menuFlowDirection btnMoveOption;

    public bool hasBossLevel;
    public bool unlockToBoss;


    public override void Awake()
    {
        // A world with no level ids is marked beaten at once.
        if (lvlIds.Length == 0)
        {
            SteamPlayerPrefs.SetInt(worldName + "Beaten", 1);
        }

        startPos = transform.localPosition;
        startScale = transform.localScale;
        stepOne = new Hashtable();
        stepOne.Add("ease", LeanTweenType.easeOutSine);

        stepTwo = new Hashtable();
        stepTwo.Add("ease", LeanTweenType.easeOutSine);


        Punch = new Hashtable();
        Punch.Add("ease", LeanTweenType.punch);

        if (hasBossLevel)
        {
            // The boss gate reads the second-to-last id, so hasBossLevel needs at least two ids.
            // Example: ids {20,21,22,23} with no trophy on 22 become {20,21,22}, and the last
            // newLevelButton and first levelButton are dropped.
            if (SaveManager.getTrophy(lvlIds[lvlIds.Length - 2]) == 0)
            {
                foreach (GUIButton l in levelButtons)
                {
                    l.transform.Translate(2.5f, 0, 0);
                }
                int[] temp = new int[lvlIds.Length - 1];
                List<GUIButton> temp2 = new List<GUIButton>();
                List<newMapLevelButton> temp3 = new List<newMapLevelButton>();
                for (int i = 0; i < lvlIds.Length - 1; i++)
                {
                    temp[i] = lvlIds[i];
                    temp2.Add(levelButtons[i + 1]);
                    temp3.Add(newLevelButtons[i]);
                }
                levelButtons = temp2;
                newLevelButtons = temp3;
                lvlIds = temp;
            }
            else
            {
                // Once the pre-boss level is beaten, the boss stays in the lists and mapManager is
                // told not to hide it.
                unlockToBoss = true;
                mapManager.skipHidingLevel = true;
            }
        }
        for (int i = 0; i < lvlIds.Length; i++)
        {


            if (SaveManager.getTrophy(lvlIds[i]) == 0)
            {
                // This loop only ever clears isBeaten, so the flag stays true only if it started
                // true and every level has a trophy.
                isBeaten = false;
                newLevelButtons[i].clearedSprite.gameObject.SetActive(false);
                newLevelButtons[i].setVisualForTrophies(false);
            }
            else
            {
                // highestBeaten keeps the largest beaten id seen.
                if (SteamPlayerPrefs.GetInt("highestBeaten", 0) < lvlIds[i])
                {
                    SteamPlayerPrefs.SetInt("highestBeaten", lvlIds[i]);
                }
                // The "ShowedCleared" flag makes the clear animation play only once per level. If
                // several levels qualify, levelToClear ends as the last index and completeLevel is
                // started for each.
                if (SteamPlayerPrefs.GetInt("ShowedCleared" + lvlIds[i].ToString(), 0) == 0)
                {
                    mapManager.levelToClear = i;
                    SteamPlayerPrefs.SetInt("ShowedCleared" + lvlIds[i].ToString(), 1);
                    newLevelButtons[i].clearedSprite.gameObject.SetActive(false);
                    StartCoroutine(mapManager.completeLevel());
                }
                else
                {
                    newLevelButtons[i].clearedSprite.gameObject.SetActive(true);
                    newLevelButtons[i].switchToBrokenVisual();
                    newLevelButtons[i].setVisualForTrophies(true);
                }
                
            }
            // A level is unlocked if its id is 0 or 11, it has a trophy, the id just below has a
            // trophy, or it is 24 with a trophy on 22. Example: id 15 unlocks once 14 has one.
            if (lvlIds[i] == 0 || lvlIds[i] == 11 || SaveManager.getTrophy(lvlIds[i]) != 0 || SaveManager.getTrophy((lvlIds[i] - 1)) != 0 || (lvlIds[i] == 24 && SaveManager.getTrophy(22) != 0))
            {
                setActive(i);
                numActive++;
            }
            else
            {
                setNotActive(i);
            }
        }
        if (standardFrame == "Level01")
        {
            isUnlocked = true;
        }
        // Unlocks the world only if it has an active level and the tutorial flag is set or its
        // frame is "level01". The hider is hidden and pushed back to z 100.
        if (numActive > 0 && ((standardFrame != "level01" && SteamPlayerPrefs.GetInt("DoneTutorial", 0) == 1) || standardFrame == "level01"))
        {
            if(worldHidder != null)
            {
                worldHidder.CachedRenderer.enabled = false;
                worldHidder.transform.localPosition = new Vector3(0, 0, 100);
            }
            isUnlocked = true;
        }
        else if (standardFrame != "Level01")
        {
            // Any other locked world except "Level01" is removed from mapManager's buttons.
            mapManager.removeButton(this);
        }
        // This check runs before the next one sets the Beaten flag, so one Awake either shows the
        // broken sprite directly or plays the break animation, not both.
        if (isBeaten && SteamPlayerPrefs.GetInt(worldName + "Beaten", 0) == 1 && destroyedFrameName != string.Empty)
        {
            setToBrokenSprite();
        }
        if(isBeaten && SteamPlayerPrefs.GetInt(worldName + "Beaten", 0) == 0 && destroyedFrameName != string.Empty)
        {
            mapManager.animateBreak(this);
            SteamPlayerPrefs.SetInt(worldName + "Beaten", 1);
        }
    }

    public ParticleSystem breakParticle;

    public bool isUnlocked;

    /// <summary>
    /// Reacts only when the world has an active level and mapManager is not showing a level list.
    /// The name label's tweens are cancelled and its transforms reset before the punch, so fast
    /// re-highlights don't stack. isAnimating together with animationRunning stops a second bounce
    /// coroutine from starting.
    /// </summary>
    public override void SetHighlight() {
        if (numActive > 0 && !mapManager.isShowingLevel) {
            mapManager.curFlow = btnMoveOption;
            if (!AutoFade.Fading) {
                // The saved index is skipped during a fade.
                SteamPlayerPrefs.SetInt("lastSelectedWorld", menuSelection.getSelectedIndex());
            }
            AudioManager.PlaySound(mapManager.houseSwitch, transform.position);
            mapManager.worldNameShower.text = I2.Loc.ScriptLocalization.Get("Menu/" + worldName);
            LeanTween.cancel(mapManager.worldNameShower.gameObject);
            LeanTween.cancel(mapManager.worldNameFrame.gameObject);
            mapManager.worldNameFrame.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
            mapManager.worldNameFrame.gameObject.transform.localScale = new Vector3(1, 1, 1);
            mapManager.worldNameShower.gameObject.transform.localScale = Vector3.one;
            LeanTween.rotateZ(mapManager.worldNameFrame.gameObject, 5, 0.35f).setEase(LeanTweenType.punch);
            LeanTween.scaleY(mapManager.worldNameFrame.gameObject, 1, 0.25f).setEase(LeanTweenType.punch);
            mapManager.placeBiscuit(biscuitSpot);
            StartCoroutine(pauseMenuSelection());
            if (!isAnimating)
            {
                isAnimating = true;
                if (!animationRunning)
                {
                    StartCoroutine(isHighlight());
                }
            }
        }
        if (pressTipSprite != null) {
            pressTipSprite.SetActive(true);
        }
    }

    IEnumerator pauseMenuSelection()
    {
        // Turns off left/right navigation on menuSelection.
        menuSelection.leftRightKeys = false;
        yield return new WaitForSeconds(0.25f);
    }

    protected override void GUIInputStateDown() {
        if (menuSelection != null) {
            // Pressing down on this button clears the highlight from every other button.
            menuSelection.UnhighlightExceptForButton(this);
        }
    }

    public override void SetUnhighlight() {
        if (isAnimating) {
            isAnimating = false;
        }
        if (pressTipSprite != null) {
            pressTipSprite.SetActive(false);
        }
    }

    public void setToBrokenSprite()
    {
        // All four state frames point at the broken frame, so hover and press don't bring back the
        // intact look.
        standardFrame = destroyedFrameName;
        overFrame = destroyedFrameName;
        downFrame = destroyedFrameName;
        upFrame = destroyedFrameName;
        gameObject.GetComponent<tk2dSprite>().SetSprite(destroyedFrameName);
    }

    /// <summary>
    /// Worlds with no active level ignore presses.
    /// </summary>
    public override void ApplyAction()
    {
        if (numActive > 0)
        {
            base.ApplyAction();
            if (!hasBossLevel)
            {
                mapManager.showLevel(levelButtons);
            }
            else
            {
                // The boss-reveal list is used only when the level being cleared is the
                // second-to-last index and the boss was unlocked. Example: 4 ids and levelToClear
                // 2.
                if(mapManager.levelToClear != -1 && mapManager.levelToClear == lvlIds.Length - 2 && unlockToBoss)
                {
                    mapManager.showLevelListNewBoss(levelButtons);
                }
                else
                {
                    mapManager.showLevel(levelButtons);
                }
            }
        }
    }

    /// <summary>
    /// One bounce per loop: squash, lift 0.15, settle to 4x4, drop back, then punch. isAnimating is
    /// checked after each wait, so an unhighlight stops it within one step, and StopAnimation
    /// restores the start scale and position.
    /// </summary>
    private IEnumerator isHighlight() {
        while (isAnimating){
            animationRunning = true;
            LeanTween.scale(gameObject, new Vector2(4.25f, 3.5f), 0.2f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(0.2f);
            if (!isAnimating){
                StopAnimation();
                animationRunning = false;
                break;
            }
            LeanTween.moveLocalY(gameObject, startPos.y + 0.15f, 0.3f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(0.05f);
            if (!isAnimating){
                StopAnimation();
                animationRunning = false;

                break;
            }
            LeanTween.scale(gameObject, new Vector2(4f,4f), 0.15f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(0.15f);
            if (!isAnimating){
                StopAnimation();
                animationRunning = false;

                break;
            }
            LeanTween.moveLocalY(gameObject, startPos.y, 0.1f).setEase(LeanTweenType.easeOutSine);
            LeanTween.scale(gameObject, new Vector2(3.9f, 4.1f), 0.2f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(0.2f);
            if (!isAnimating)
            {
                StopAnimation();
                animationRunning = false;

                break;
            }
            gameObject.transform.localScale = new Vector3(4, 4, 1);
            LeanTween.scale(gameObject, new Vector2(0.1f, 0.1f), 0.45f).setEase(LeanTweenType.punch);
            yield return new WaitForSeconds(0.3f);
            if (!isAnimating){
                StopAnimation();
                animationRunning = false;

                break;
            }
            animationRunning = false;
        }
    }
    /// <summary>
    /// Cancels every tween on this object, including ones started outside the bounce.
    /// </summary>
    void StopAnimation()
    {
        LeanTween.cancel(gameObject);
        transform.localScale = startScale;
        transform.localPosition = startPos;
    }
    void setActive(int _levelIcon)
    {
        newLevelButtons[_levelIcon].levelUnlocked = true;
        newLevelButtons[_levelIcon].isActive = true;
        // Unlocked levels are marked usable and tinted with mapManager's unlocked color. Locked
        // ones only get the locked tint.
        newLevelButtons[_levelIcon].GetComponent<tk2dSprite>().color = mapManager.unlockedColor;
    }
    void setNotActive(int _levelIcon)
    {
        newLevelButtons[_levelIcon].GetComponent<tk2dSprite>().color = mapManager.lockedColor;
    }
}
