/*
 * Shows a combo-driven perk icon for one of two tiers. Start reads the perk saved for this tier
 * and hides the icon and fill when none is set. Each Update compares the player's combo level with
 * the tier's threshold from CombatManager and sets a fill frame in proportion to progress.
 * Reaching the threshold calls activate, which plays particles and starts a wobble coroutine that
 * runs until deactivate clears activated.
 */
using UnityEngine;
using System.Collections;

public class perkDisplay : MonoBehaviour {

    int usedCombo;
    int neededCombo;
    public enum comboTier
    {
        tier1 = 0,
        tier2
    }
    public comboTier tier;
    bool used;
    public tk2dSpriteAnimator fillAnimation;
    public tk2dSprite perkSprite;
    private bool activated;
    private int perkIndex;
    public Color offColor;
    public Color onColor;
    public ParticleSystem onParticle;
    // Use this for initialization
    void Start () {
        // Starts at -1 so the first Update sees a change and draws the fill, unless the combo
        // level is itself -1.
        usedCombo = -1;
        perkSprite.color = offColor;
        if (tier == comboTier.tier1)
        {
            perkIndex = 1;
            if (SaveManager.getSelectedPerk(1) != string.Empty)
            {
                used = true;
            }
            neededCombo = CombatManager.instance.tier1ComboPoints;
        }
        else
        {
            perkIndex = 2;
            if (SaveManager.getSelectedPerk(2) != string.Empty)
            {
                used = true;
            }
            neededCombo = CombatManager.instance.tier2ComboPoints;
        }
        // With no perk saved, both renderers stay hidden and Update returns at once, so the icon
        // never appears.
        if (!used)
        {
            fillAnimation.Sprite.CachedRenderer.enabled = false;
            perkSprite.CachedRenderer.enabled = false;
        }
        else
        {
            perkSprite.SetSprite("AbilityPerk" + SaveManager.getSelectedPerk(perkIndex));
        }
        fillAnimation.SetFrame(0);
    }
    void activate() {
        onParticle.Play();
        activated = true;
        perkSprite.color = onColor;
        StartCoroutine(animationActive());
    }
    void deactivate() {
        onParticle.Stop();
        activated = false;
        LeanTween.cancel(perkSprite.gameObject);
        perkSprite.color = offColor;
        perkSprite.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
    /// <summary>
    /// Swings the icon between -5..-7 and 5..7 degrees, 0.6 s each way, and hides the fill while
    /// active. activated is checked once per full 1.2 s cycle. After the loop ends, rotation and
    /// fill frame are reset.
    /// </summary>
    IEnumerator animationActive() {
        Hashtable animSettings = new Hashtable();
        animSettings.Add("ease", LeanTweenType.easeInOutSine);

        fillAnimation.Sprite.CachedRenderer.enabled = false;
        while (activated) {
            LeanTween.rotateZ(perkSprite.gameObject, Random.Range(-5f, -7f), 0.6f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(0.6f);
            LeanTween.rotateZ(perkSprite.gameObject, Random.Range(5f, 7f), 0.6f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(0.6f);
        }
        perkSprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
        fillAnimation.SetFrame(0);
    }
    // Update is called once per frame
    void Update () {
        if (!used){
            return;
        }
        // The fill is recomputed only when the combo level changes, and only if the fill animator
        // has a clip.
        if (usedCombo != Player.instance.comboCounter.comboLevel && fillAnimation.CurrentClip != null){

            usedCombo = Player.instance.comboCounter.comboLevel;
            if (usedCombo >= neededCombo) {
                if (!activated) {
                    activate();
                }

            }
            else
            {
                if (activated) {
                    deactivate();
                }
                int temp = 0;
                if (tier == comboTier.tier1) {
                    // Example: TotalFrames 10, usedCombo 3, neededCombo 5 gives floor(10 * 0.6) =
                    // 6, shown as zero-based frame 5.
                    temp = Mathf.FloorToInt(fillAnimation.TotalFrames * ((float)usedCombo / (float)neededCombo));
                }
                else {
                    // Tier 2 measures progress past the tier 1 threshold. Below that threshold
                    // temp stays 0 and the fill hides. Example: tier1 5, tier2 10, combo 7, 10
                    // frames gives floor(10 * 2/5) = 4, so frame 3.
                    if (Player.instance.comboCounter.comboLevel >= CombatManager.instance.tier1ComboPoints){
                        temp = Mathf.FloorToInt(fillAnimation.TotalFrames * ((float)(usedCombo - CombatManager.instance.tier1ComboPoints) / (float)(neededCombo - CombatManager.instance.tier1ComboPoints)));
                    }
                }
                // No progress hides the fill renderer instead of showing frame 0.
                if (temp == 0)
                {
                    fillAnimation.Sprite.CachedRenderer.enabled = false;
                }
                else {
                    if(!fillAnimation.Sprite.CachedRenderer.enabled)
                    {
                        fillAnimation.Sprite.CachedRenderer.enabled = true;
                    }
                    fillAnimation.SetFrame(temp - 1);
                }
            }
        }
    }
}
