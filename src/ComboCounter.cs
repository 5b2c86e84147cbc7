/*
 * Tracks the player's hit combo, its on-screen counter and the damage meter. AddHit is fed each
 * landed hit: it raises comboLevel for qualifying enemy or boss hits, grows a bonus window for
 * rapid hits, keeps a per-victim list of regular hits and adds damage-meter points. Check is
 * polled to end the combo once the gap since lastHitTime exceeds timeBetweenHits plus
 * bonusComboTime, shrinking the hit text as the window runs out. Setting comboLevel refreshes the
 * text, the milestone effects and the saved high score, and raises OnComboHitGain; ClearCombo
 * raises OnComboEnd and resets the counters.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class ComboCounter
{
    /// <summary>
    /// Backing field for comboLevel; write through the property so clamping, text, effects and
    /// events stay in step.
    /// </summary>
    protected int _comboLevel;

    /// <summary>
    /// Meter points gained this combo, clamped to dmgMeter.goalDamagePoint by IncDamgePoint.
    /// </summary>
    private int damagePoint;

    private int maxComboLevel;

    /// <summary>
    /// Cap on the count GetTargetComboCount reports for a single victim.
    /// </summary>
    private int maxTargetComboLevel;

    private float timeBetweenHits;

    /// <summary>
    /// Extra seconds added to the combo window by rapid hits; reset by slow hits and by ClearCombo.
    /// </summary>
    private float bonusComboTime;

    /// <summary>
    /// Time of the most recent hit; Check pushes it forward while the game is paused or fading so
    /// the combo window does not run down.
    /// </summary>
    public float lastHitTime = -1f;

    private float maxBonusComboTime = 3f;

    private float bonusComboTimeIncrement = 0.1f;

    private ProgressBar damageMeter;

    private TMPro.TextMeshPro hitText;

    private tk2dTextMesh damagePointText;

    private int hitCount;

    public int airHitCount;

    /// <summary>
    /// Regular hits per victim since that victim was last knocked back, launched or grounded.
    /// </summary>
    protected Dictionary<Actor, List<HitInfo>> hits = new Dictionary<Actor, List<HitInfo>>();

    protected Vector3 initHitTextPos = Vector3.zero;

    /// <summary>
    /// Position Check pins the hit text to each frame; SetHitText starts it as a copy of the
    /// initial position.
    /// </summary>
    protected Vector3 newHitTextPos = Vector3.zero;

    protected Vector3 initHitTextScale;

    protected Vector3 initDamagePointTextPos = Vector3.zero;

    protected Vector3 newDamagePointTextPos = Vector3.zero;

    protected Vector3 initDamagePointTextScale;

    /// <summary>
    /// Meter's rest position; punch tweens are reset to it before each new shake.
    /// </summary>
    private Vector3 dmgMeterStartPos;

    private DamageMeter dmgMeter;

    /// <summary>
    /// Set once the meter has first been seen active, so its start position is captured only once.
    /// </summary>
    private bool wasVisible;

    /// <summary>
    /// Set when the meter first reaches its goal; stops further shake effects on later points.
    /// </summary>
    public bool comboCompleted;

    /// <summary>
    /// Set by the first hit on a Character; before that, hits on Breakables add no meter points.
    /// </summary>
    public bool comboStarted;

    private bool hasStartEffect;

    private bool hasLevelOneEffect;

    private bool hasLevelTwoEffect;

    private bool hasLevelThreeEffect;

    public event ComboEndEventDel OnComboEnd;

    public event ComboBuildEventDel OnComboHitGain;

    public event DamagePointEventDel OnDamagePointComplete;

    /// <summary>
    /// Setter clamps to maxComboLevel (with max 15, setting 16 stores 15), then updates text and
    /// effects, records a new high combo in Level and the save, and raises OnComboHitGain on every
    /// set, including resets to 0.
    /// </summary>
    public int comboLevel
    {
        get
        {
            return _comboLevel;
        }
        set
        {
            _comboLevel = Mathf.Min(value, maxComboLevel);
            UpdateCounterText();
            if (_comboLevel > Level.instance.highCombo)
            {
                Level.instance.highCombo = _comboLevel;
                SaveManager.setMaxCombo(_comboLevel);
            }
            if (this.OnComboHitGain != null)
            {
                this.OnComboHitGain(_comboLevel);
            }
        }
    }

    /// <summary>
    /// Sets comboLevel before maxComboLevel, so Min(0, 0) still stores 0; the setter reads
    /// Level.instance, so a Level must exist already.
    /// </summary>
    public ComboCounter()
    {
        hitCount = 0;
        airHitCount = 0;
        comboLevel = 0;
        maxComboLevel = 15;
        maxTargetComboLevel = 5;
        timeBetweenHits = 2f;
        damagePoint = 0;
    }

    public ComboCounter(int inMaxComboLevel, int inMaxTargetComboLevel, float inTimeBetweenHits, float comboTimeIncrement, float maxComboTime, TMPro.TextMeshPro inTxtCounter, ProgressBar inDamageMeter, tk2dTextMesh inDamagePointText)
    {
        maxComboLevel = inMaxComboLevel;
        maxTargetComboLevel = inMaxTargetComboLevel;
        timeBetweenHits = inTimeBetweenHits;
        bonusComboTimeIncrement = comboTimeIncrement;
        maxBonusComboTime = maxComboTime;
        if (inTxtCounter != null)
        {
            SetHitText(inTxtCounter);
        }
        if (inDamageMeter != null)
        {
            damageMeter = inDamageMeter;
            damageMeter.OnStart();
            // The meter component is looked up by the scene object name "Damage Meter", so that
            // object must exist whenever a progress bar is passed.
            dmgMeter = GameObject.Find("Damage Meter").GetComponent<DamageMeter>();
            dmgMeterStartPos = dmgMeter.transform.localPosition;
        }
        if (inDamagePointText != null)
        {
            SetDamagePointText(inDamagePointText);
        }
        comboLevel = 0;
        damagePoint = 0;
    }

    public void SetHitText(TMPro.TextMeshPro inHitText)
    {
        hitText = inHitText;
        initHitTextPos = hitText.transform.localPosition;
        // Copies the start position into the pinned position Check applies to the text.
        newHitTextPos.x = initHitTextPos.x;
        newHitTextPos.y = initHitTextPos.y;
        newHitTextPos.z = initHitTextPos.z;
        initHitTextScale = hitText.transform.localScale;
    }

    public void SetDamagePointText(tk2dTextMesh inDamagePointText)
    {
        damagePointText = inDamagePointText;
        initDamagePointTextPos = damagePointText.transform.localPosition;
        newDamagePointTextPos.x = initDamagePointTextPos.x;
        newDamagePointTextPos.y = initDamagePointTextPos.y;
        newDamagePointTextPos.z = initDamagePointTextPos.z;
        initDamagePointTextScale = damagePointText.transform.localScale;
    }

    /// <summary>
    /// Enemy hits count only if they build combo, the enemy is not invincible and not blocking; a
    /// launch hit counts only while the enemy's launched count is at most 2, so repeated relaunches
    /// of one enemy stop adding to the combo.
    /// </summary>
    public void AddHit(ref HitInfo hit)
    {
        if (hit.victim is Enemy)
        {
            Enemy enemy = hit.victim as Enemy;
            if (hit.buildsCombo && !enemy.enemyInvincibility && !Masks.MaskContainsAny(enemy.currentStateMask, CharState.block))
            {
                if (Masks.MaskContainsAny(hit.hitEffectMask, HitEffect.launch) && enemy.launched <= 2)
                {
                    comboLevel++;
                }
                else if (!Masks.MaskContainsAny(hit.hitEffectMask, HitEffect.launch))
                {
                    comboLevel++;
                }
            }
        }
        // Boss hits that build combo always count; the other boss type counts only while
        // vulnerable.
        if (hit.victim is GGNewBehaviour || hit.victim is BossPBehaviour)
        {
            if (hit.buildsCombo && (hit.victim is BossPBehaviour || (hit.victim is GGNewBehaviour && ((GGNewBehaviour)hit.victim).vulnerable)))
            {
                comboLevel++;
            }
        }
        // A hit within 0.1 s of the last one lengthens the window by bonusComboTimeIncrement while
        // below the cap; with increment 0.1 and bonus 2.95 against a cap of 3, one more quick hit
        // gives 3.05.
        if (hit.time - lastHitTime < 0.1f && bonusComboTime < maxBonusComboTime)
        {
            bonusComboTime += bonusComboTimeIncrement;
        }
        // Slow hits drop the bonus: with defaults (2 s window, no bonus) a gap over 1 s resets it.
        // Both tests run before lastHitTime is updated.
        if (Time.time - lastHitTime > (timeBetweenHits + bonusComboTime) / 2f)
        {
            bonusComboTime = 0f;
        }
        lastHitTime = hit.time;
        hitCount++;
        // Air hits are counted from the player's grounded state, not from the victim.
        if (!Player.instance.grounded)
        {
            airHitCount++;
        }
        if (hit.victim is Character || hit.victim is Breakable)
        {
            if (hit.victim is Character)
            {
                comboStarted = true;
            }
            if (comboStarted)
            {
                // Character is checked first, so an actor that is both is scored as a Character.
                IDamageable d;
                if (hit.victim is Character)
                {
                    d = hit.victim as Character;
                }
                else
                {
                    d = hit.victim as Breakable;
                }
                if (dmgMeter != null)
                {
                    CheckDamageType(d);
                }
            }
        }
        // A hit that is both regular and knockback/launch/ground is recorded and then cleared at
        // once, leaving that victim's count at 0.
        if (hit.victim != null)
        {
            if (Masks.MaskContainsAny(hit.hitEffectMask, HitEffect.regular))
            {
                if (!hits.ContainsKey(hit.victim))
                {
                    hits.Add(hit.victim, new List<HitInfo>());
                }
                hits[hit.victim].Add(hit);
            }
            if (Masks.MaskContainsAny(hit.hitEffectMask, HitEffect.knockback | HitEffect.launch | HitEffect.ground))
            {
                ClearHits(hit.victim);
            }
        }
    }

    /// <summary>
    /// Characters add points only while their health is above 0; Breakables always add.
    /// </summary>
    public void CheckDamageType(IDamageable d)
    {
        int num;
        if (d is Character)
        {
            Character character = d as Character;
            num = (int)character.damageMeterType;
            if (character.health > 0)
            {
                IncDamgePoint(num, false);
            }
        }
        else
        {
            Breakable breakable = d as Breakable;
            num = (int)breakable.damageMeterType;
            IncDamgePoint(num, false);
        }
    }

    /// <summary>
    /// Types 0, 1 and 2 add the meter's small, medium or large amount (or the Finish amount when
    /// IsFinish); any other type adds nothing, and nothing is added once the goal is reached. With
    /// goal 100, points 95 and medium 10, points become 105, are clamped to 100 and
    /// OnDamagePointComplete fires because the previous value 95 was below the goal; a later call
    /// neither adds nor fires again.
    /// </summary>
    public void IncDamgePoint(int type, bool IsFinish = false)
    {
        if (dmgMeter != null)
        {
            // Previous points, used to detect crossing the goal and whether anything changed.
            float num = damagePoint;
            switch (type)
            {
                case 0:
                    if (damagePoint < dmgMeter.goalDamagePoint)
                    {
                        if (!IsFinish)
                        {
                            damagePoint += dmgMeter.damagePointOfSmall;
                        }
                        else
                        {
                            damagePoint += dmgMeter.FinishSmall;
                        }
                    }
                    break;
                case 1:
                    if (damagePoint < dmgMeter.goalDamagePoint)
                    {
                        if (!IsFinish)
                        {
                            damagePoint += dmgMeter.damagePointOfMedium;
                        }
                        else
                        {
                            damagePoint += dmgMeter.FinishMedium;
                        }
                    }
                    break;
                case 2:
                    if (damagePoint < dmgMeter.goalDamagePoint)
                    {
                        if (!IsFinish)
                        {
                            damagePoint += dmgMeter.damagePointOfLarge;
                        }
                        else
                        {
                            damagePoint += dmgMeter.FinishLarge;
                        }
                    }
                    break;
            }
            if (damagePoint >= dmgMeter.goalDamagePoint)
            {
                damagePoint = dmgMeter.goalDamagePoint;
                if (num < dmgMeter.goalDamagePoint && this.OnDamagePointComplete != null)
                {
                    this.OnDamagePointComplete();
                }
                // The big completion punch plays only the first time the goal is reached.
                if (!comboCompleted)
                {
                    LeanTween.cancel(dmgMeter.gameObject);
                    dmgMeter.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                    dmgMeter.transform.localPosition = new Vector3(dmgMeterStartPos.x, dmgMeterStartPos.y, dmgMeter.transform.localPosition.z);
                    LeanTween.rotateZ(dmgMeter.gameObject, UnityEngine.Random.Range(-9f, 9f), 0.6f).setEase(LeanTweenType.punch);
                    LeanTween.moveLocalX(dmgMeter.gameObject, 0.05f, 0.2f).setEase(LeanTweenType.punch);
                    dmgMeter.whiteFlasher.startWhiteFlash();
                    dmgMeter.endPartEffect.gameObject.SetActive(true);
                    dmgMeter.endPartEffect.Play();
                    dmgMeter.endWhiteFlash.startWhiteFlash();
                }
                comboCompleted = true;
            }
            // Captures the rest position the first time the player's meter is active, so later
            // resets return it there.
            if (!wasVisible && Player.instance.damageMeter.gameObject.activeInHierarchy)
            {
                dmgMeterStartPos = dmgMeter.transform.localPosition;
                wasVisible = true;
            }
            if (damageMeter != null)
            {
                // Fill fraction, for example 50 of 100 gives 0.5.
                damageMeter.progress = (float)damagePoint / dmgMeter.goalDamagePoint;
            }
            // When points changed below the goal, the meter is reset and gets one of three punches
            // picked with equal odds from a random value in [0, 3).
            if (num != damagePoint && !comboCompleted)
            {
                LeanTween.cancel(dmgMeter.gameObject);
                dmgMeter.transform.localPosition = new Vector3(dmgMeterStartPos.x, dmgMeterStartPos.y, dmgMeter.transform.localPosition.z);
                dmgMeter.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                float num2 = UnityEngine.Random.Range(0f, 3f);
                if (num2 < 1f)
                {
                    LeanTween.moveLocalX(dmgMeter.gameObject, 0.05f, 0.2f).setEase(LeanTweenType.punch);
                }
                else if (num2 < 2f)
                {
                    LeanTween.moveLocalY(dmgMeter.gameObject, 0.05f, 0.2f).setEase(LeanTweenType.punch);
                }
                else if (num2 < 3f)
                {
                    LeanTween.rotateZ(dmgMeter.gameObject, UnityEngine.Random.Range(-4f, 4f), 0.2f).setEase(LeanTweenType.punch);
                }
                dmgMeter.whiteFlasher.startWhiteFlash();
            }
            UpdateDamagePointText();
        }
    }

    /// <summary>
    /// Returns the victim's recorded regular hits capped at maxTargetComboLevel, for example 7 hits
    /// with cap 5 gives 5; null or unknown targets give 0.
    /// </summary>
    public int GetTargetComboCount(Actor target)
    {
        int result = 0;
        if (target != null)
        {
            if (hits.ContainsKey(target))
            {
                result = Mathf.Min(hits[target].Count, maxTargetComboLevel);
            }
            else
            {
                result = 0;
            }
        }
        return result;
    }

    public void UpdateCounterText()
    {
        if (hitText != null)
        {
            // Zero hides the counter; 1 uses the singular label, anything higher the plural.
            if (comboLevel == 0)
            {
                hitText.text = string.Empty;
            }
            else if (comboLevel == 1)
            {
                hitText.text = comboLevel + " " + ScriptLocalization.Get("Menu/Hit");
            }
            else
            {
                hitText.text = comboLevel + " " + ScriptLocalization.Get("Menu/Hits");
            }
            // While the player's peel effect runs, the counter is hidden whatever the level.
            if (Player.instance.peelEffect.peeling)
            {
                hitText.text = string.Empty;
            }
        }
        checkForEffect();
    }

    /// <summary>
    /// Each milestone effect (start, 30, 60, 100) plays once per combo; all flags reset only when
    /// the level returns to 0 after a start effect.
    /// </summary>
    private void checkForEffect()
    {
        if (comboLevel > 0 && !hasStartEffect)
        {
            hasStartEffect = true;
            Player.instance.comboStartEffect.Play();
        }
        if (comboLevel == 0 && hasStartEffect)
        {
            hasStartEffect = false;
            hasLevelOneEffect = false;
            hasLevelTwoEffect = false;
            hasLevelThreeEffect = false;
        }
        if (comboLevel >= 30 && !hasLevelOneEffect)
        {
            Player.instance.comboOneEffect.Play();
            cameraEffectAdditions.Instance.shakeCamera(0.3f);
            hasLevelOneEffect = true;
        }
        if (comboLevel >= 60 && !hasLevelTwoEffect)
        {
            Player.instance.comboTwoEffect.Play();
            cameraEffectAdditions.Instance.shakeCamera(0.3f);
            hasLevelTwoEffect = true;
        }
        if (comboLevel >= 100 && !hasLevelThreeEffect)
        {
            Player.instance.comboThreeEffect.Play();
            cameraEffectAdditions.Instance.shakeCamera(0.3f);
            hasLevelThreeEffect = true;
        }
    }

    public void UpdateDamagePointText()
    {
        if (damagePointText != null)
        {
            // Shows points and goal separated by " I ".
            damagePointText.text = damagePoint + " I " + dmgMeter.goalDamagePoint;
        }
    }

    /// <summary>
    /// Meant to be polled; it needs hitText set whenever hits have been counted, since it scales
    /// that text.
    /// </summary>
    public void Check()
    {
        // Shifting lastHitTime by the frame time freezes the elapsed gap while paused or fading.
        if (Level.instance.checkSpecialPaused() || AutoFade.Fading)
        {
            lastHitTime += Time.deltaTime;
        }
        if (hitCount > 0 && !Level.instance.isGameoverByLive)
        {
            if (Time.time - lastHitTime > timeBetweenHits + bonusComboTime)
            {
                ClearCombo();
            }
            else
            {
                // Fraction of the window used up: with a 2 s window and 0.5 s since the last hit,
                // num is 0.25 and the text is scaled to 0.75 of its initial size.
                float num = (Time.time - lastHitTime) / (timeBetweenHits + bonusComboTime);
                hitText.transform.localScale = initHitTextScale * (1f - num);
                hitText.transform.localPosition = newHitTextPos;
            }
        }
        // A completed task ends the combo on every poll.
        if (Level.instance.isTaskComplete)
        {
            ClearCombo();
        }
    }

    /// <summary>
    /// OnComboEnd is raised before the reset so handlers can still read the final comboLevel and
    /// hitCount; damagePoint and airHitCount are left untouched.
    /// </summary>
    public void ClearCombo()
    {
        if (this.OnComboEnd != null)
        {
            this.OnComboEnd(this);
        }
        bonusComboTime = 0f;
        comboLevel = 0;
        hitCount = 0;
        hits.Clear();
    }

    public void ClearHits(Actor a)
    {
        if (!(a == null) && hits.ContainsKey(a))
        {
            hits[a].Clear();
        }
    }
}
