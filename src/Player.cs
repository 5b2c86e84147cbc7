/*
 * Drives the player character on top of the shared Character base: lives and currency kept in
 * statics, two power meters, power-ups, targeting, parry warnings, air control with wall sliding,
 * and damage rules. OnStart wires the meters, the combo counter and the warp triggers, and sets
 * the starting lives; Spawn then resets the meters, the combo and the target on each respawn.
 * Update drains power, fills the special meter, runs the power-up sequence, drops targets and
 * camera focus objects that are too far away, and looks for an incoming attack to warn about.
 * FixedUpdate applies air control and the per-axis speed cap. Damage first checks
 * PlayerCanDoInvincible, which shares deadInvincibilityStartTime with Spawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Linq;
using TMPro;

public class Player : Character
{
  /// <summary>
  /// Static, so the count outlives any single Player object; only the lives property writes it.
  /// </summary>
  protected static int _lives;
  private const int oneUpInterval = 1000;
  [SerializeField]
  protected int _defLives = 3;
  public int maxPower = 15;
  public float powerRegenSpeed = 5f;
  private float _power = 0.0f;
  private float _defaultPowerRegenSpeed = 0.0f;
  private float _specialPower = 15f;
  [HideInInspector]
  public float timeRetrySmash = 0.0f;
  public ProgressBar powerMeter;
  public ProgressBar specialMeter;
  public ComboCounter comboCounter;
  public int maxComboLevel = 10;
  public TextMeshPro hitText;
  public ProgressBar damageMeter;
  public tk2dTextMesh damagePointText;
  public int currencyLostOnDeath = 100;
  public float targetBreakDistance = 5f;
  protected float _def_targetBreakDistance;
  public bool wallSlide;
  [SerializeField]
  private float airControl = 1f;
  [SerializeField]
  private float airControlCap = 9f;
  [SerializeField]
  private LayerMask wallSlideLayers;
  [SerializeField]
  private LayerMask normalWallFallLayers;
  [SerializeField]
  private float slideSpeed = 2f;
  [SerializeField]
  private float slideAccelSpeed = 0.02f;
  public TextMeshPro currencyCountText;
  public ParticleSystem tauntEffect;
  [HideInInspector]
  public bool stunKD = false;
  public Vector3 maxSpeed = new Vector3();
  protected static int _currency;
  /// <summary>
  /// Index 0 holds the time until the hit and index 1 the Time.time when it was recorded; both
  /// start at -1.
  /// </summary>
  protected float[] hitCueTimes;
  protected float initHitCueZ;
  public List<TriggerPosPair> triggerPosPairs = new List<TriggerPosPair>();
  public float warpFadeOutTime = 0.8f;
  public float warpFadeInTime = 1.5f;
  /// <summary>
  /// Per-instance threshold at which the currency setter grants a life; it moves each time it is
  /// crossed.
  /// </summary>
  private PickupSetReturn[] pickups;
  private Vector3 min;
  private Vector3 max;
  public float comboTimeBetweenHits = 1.4f;
  public float bonusComboTimeIncrement = 0.1f;
  public float maxBonusComboTime = 3f;
  private IncomingAttack curIncoming;
  private int coinsToNextUp = oneUpInterval;
  protected List<GameObject> camToRemove = new List<GameObject>();
  protected Vector3 capSpeed = Vector3.zero;
  public strugglePeelEffect peelEffect;
  [HideInInspector]
  public bool poweredUp = false;
  private float startUpTime;
  private float poweredUpTime;
  private bool auraOn = false;
  private bool chargeUp = false;
  [HideInInspector]
  public PowerUpType powerUpType = PowerUpType.InfSmash;
  [HideInInspector]
  public bool autoParry = false;
  [HideInInspector]
  public bool doubleSpeed = false;
  [HideInInspector]
  public bool doubleDamage = false;
  [HideInInspector]
  public int healParryHealth = 0;
  [HideInInspector]
  public bool healParry = false;
  private float percentToTakeOffHit = 0.0f;
  private bool defenseBoost = false;
  private ParticleSystem currentAura;
  public List<ParticleSystem> auraList;
  public bool resetTimeAfterDeath = true;
  public AudioClip indicatorLifeSound;
  public ParticleSystem poisonEffect;
  public ParticleSystem comboStartEffect;
  public ParticleSystem comboOneEffect;
  public ParticleSystem comboTwoEffect;
  public ParticleSystem comboThreeEffect;
  public string chargeAnimName = "PowerUpCharge";
  private tk2dSpriteAnimationClip chargeAnimationClip;
  private tk2dSpriteAnimator indicatorAnimator;
  /// <summary>
  /// Set by Spawn and cleared to -1 by the first damage taken; PlayerCanDoInvincible gives three
  /// seconds of protection from this time.
  /// </summary>
  protected float deadInvincibilityStartTime = -1;
  /// <summary>
  /// Set in Awake to the first Player found in the scene; the static currency setter and several
  /// methods go through it, so it must be set before currency is changed.
  /// </summary>
  public static Player instance = null;

  public int lives
  {
    get
    {
      return Player._lives;
    }
    set
    {
      // Clamped to -1..99, so adding a life at 99 keeps 99. Reaching -1 raises OnGameOver before
      // the value is saved, and every write is saved, including unchanged ones.
      Player._lives = Mathf.Clamp(value, -1, 99);
      if (Player._lives < 0)
      {
        this.OnGameOver();
      }
      SaveManager.lives = Player._lives;
    }
  }

  public event Player.GameOverEvent OnGameOver;

  public event Player.EnemyReset resetEnemies;

  public event Player.CheckAnnoucement UpdateAnnouncements;

  public float power
  {
    get
    {
      return this._power;
    }
    set
    {
      this._power = Mathf.Clamp(value, 0.0f, (float) maxPower);
      // The meter shows 1 - power/maxPower, so with maxPower 15 and power 5 it reads about 0.67,
      // and it is full when power is 0.
      if (this.powerMeter)
        this.powerMeter.progress = (maxPower - this._power) / maxPower;
    }
  }

  public float defaultPowerRegenSpeed
  {
    get
    {
      return this._defaultPowerRegenSpeed;
    }
  }

  public float specialPower
  {
    get
    {
      return this._specialPower;
    }
    set
    {
      // The 0..15 range and the divisor do not depend on maxPower. Update adds 10 per second, so
      // the meter fills from 0 in 1.5 s.
      this._specialPower = Mathf.Clamp(value, 0.0f, 15f);
      if (this.specialMeter)
        this.specialMeter.progress = this._specialPower / 15f;
    }
  }

  public static int currency
  {
    get
    {
      return Player._currency;
    }
    set
    {
      Player._currency = value;
      // Reads Player.instance, so it relies on Awake having run.
      if (Player.instance.currencyCountText)
        Player.instance.currencyCountText.text = value.ToString();
      // One-up threshold. After crossing it, the next one becomes 2 * threshold - currency + 1000:
      // at threshold 1000 and currency 1050, the next is at 1950. If that is not above currency,
      // the next becomes currency + 1000.
      if (Player._currency < Player.instance.coinsToNextUp)
        return;
      Player.instance.coinsToNextUp += Player.instance.coinsToNextUp - Player._currency + oneUpInterval;
      if (Player.instance.coinsToNextUp <= Player._currency)
        Player.instance.coinsToNextUp = Player._currency + oneUpInterval;
      ++Player.instance.lives;
      Player.instance.PlayIndicatorAnimation();
    }
  }

  /// <summary>
  /// Stores the amount and the flag only; nothing else in this class reads them.
  /// </summary>
  public void HealParry(int addHealth, bool on)
  {
    UnityEngine.Debug.Log("Amount of healh to add if parry " + addHealth);
    this.healParryHealth = addHealth;
    this.healParry = on;
  }

  public void DefenseBoost(int percent, bool on)
  {
    // Stored as a fraction, so 25 becomes 0.25; ApplyDamage subtracts damage multiplied by this
    // value while defenseBoost is on.
    this.percentToTakeOffHit = (float) percent / 100f;
    UnityEngine.Debug.Log("Defense Boost percent " + this.percentToTakeOffHit);
    this.defenseBoost = on;
  }

  public override void Awake()
  {
    base.Awake();
    // FindObjectOfType returns the first active Player in the scene, not necessarily this one if
    // there are several.
    Player.instance = UnityEngine.Object.FindObjectOfType(typeof (Player)) as Player;
  }

  private void WarpPlayerHandler(Trigger t)
  {
    // Warps only on the touch state, so other trigger states cannot move the player.
    if (t.state != TriggerState.touch)
      return;
    Vector3 newPos = Vector3.zero;
    bool flag = false;
    foreach (TriggerPosPair triggerPosPair in this.triggerPosPairs)
    {
      if (t == triggerPosPair.trigger)
      {
        flag = true;
        newPos = triggerPosPair.spawner.transform.position;
        if (triggerPosPair.usePeeling)
          this.peelEffect.peelOff();
        break;
      }
    }
    if (!flag)
      return;
    // The pair's spawner position is passed to the fade; a trigger that is not in triggerPosPairs
    // causes no fade.
    AutoFade.FadeInLevel(0.5f, newPos);
  }

  private void ComboHitGainHandler(int hitCount)
  {
    this.UpdateAnnouncements(hitCount);
    // Level 0 never unlocks the achievement, and a count of exactly 100 does not unlock it either.
    if (hitCount <= 100 || Level.currentLevelNum == 0)
      return;
    SteamManager.StatsAndAchievements.UnlockAchievement("ACH_100_COMBO");
  }

  private void ComboEndHandler(ComboCounter sender)
  {
    this.UpdateAnnouncements(-1);
  }

  public override void OnDeath()
  {
    base.OnDeath();
    // Lowering lives may raise OnGameOver in the setter; the lives < 0 check below then skips the
    // respawn fade and the enemy reset.
    --this.lives;
    this.indicatorAnimator.Stop();
    this.indicatorAnimator.gameObject.SetActive(false);
    this.DisableCurrentPowerUp();
    // The loss is capped by the current balance: with 60 coins and currencyLostOnDeath 100, 60 are
    // lost and 60 worth of pickups are dropped.
    int num = Mathf.Min(this.currencyLostOnDeath, Player.currency);
    Player.currency -= num;
    SaveManager.levelCoins -= num;
    this.DropPickUps(PickupManager.instance.GetCurrencyBreakdown(num));
    SaveManager.incDeaths();
    if (this.lives < 0)
      return;
    AutoFade.FadeInLevel(2.5f);
    this.StartCoroutine(this.DelayEnemyReset());
  }

  private void DropPickUps(PickupSetReturn[] pickupsToDrop)
  {
    Vector3 vector3_1 = Vector3.zero;
    Vector3 vector3_2 = Vector3.zero;
    for (int index1 = 0; index1 < pickupsToDrop.Length; ++index1)
    {
      for (int index2 = 0; index2 < pickupsToDrop[index1].amountToSpawn; ++index2)
      {
        // Every pickup spawns at the top centre of the player's collider, on z = 0.
        vector3_2.x = this.collider.bounds.center.x;
        vector3_2.y = this.collider.bounds.max.y;
        vector3_2.z = 0.0f;
        Pickup pickup = PickupManager.instance.AddPickupAt(pickupsToDrop[index1].pickupName, vector3_2);
        if (pickup)
        {
          pickup.timeToFade = 4f;
          pickup.fadeDuration = 1f;
          vector3_1.x = UnityEngine.Random.Range(-5f, 5f);
          vector3_1.y = 20f;
          // Velocity is cleared first so a reused pickup gets only the new impulse: 20 upward and
          // a random -5..5 sideways. It fades after 4 s over 1 s.
          pickup.rigidbody.velocity = Vector3.zero;
          pickup.rigidbody.angularVelocity = Vector3.zero;
          pickup.rigidbody.AddForce(vector3_1, ForceMode.Impulse);
        }
      }
    }
  }

  private IEnumerator DelayEnemyReset()
  {
    // Runs alongside the 2.5 s fade that OnDeath starts; the reset handlers are called after 2 s.
    yield return new WaitForSeconds(2f);
    this.resetEnemies();
  }

  public void PlayIndicatorAnimation()
  {
    AudioManager.PlaySound(this.indicatorLifeSound, this.transform);
    this.indicatorAnimator.gameObject.SetActive(true);
    this.indicatorAnimator.Play();
    // The indicator stays visible for 3 s; OnDeath hides it at once if the player dies in that
    // time.
    this.StartCoroutine(this.StopIndicatorAnimation());
  }

  private IEnumerator StopIndicatorAnimation()
  {
    yield return new WaitForSeconds(3f);
    this.indicatorAnimator.Stop();
    this.indicatorAnimator.gameObject.SetActive(false);
  }

  public tk2dSpriteAnimator GetSpriteAnimator()
  {
    return this.spriteAnimator;
  }

  public override void OnStart()
  {
    base.OnStart();
    KeyTimes.InitializeKeys();
    // Needs a child named StruggleIndicator with a tk2dSpriteAnimator, or the GetComponent call
    // here fails.
    this.indicatorAnimator = this.transform.Find("StruggleIndicator").GetComponent<tk2dSpriteAnimator>();
    this.indicatorAnimator.gameObject.SetActive(false);
    // Each OnStart resets the shared static lives to the inspector default.
    this.lives = this._defLives;
    if (this.powerMeter)
      this.powerMeter.OnStart();
    else
      UnityEngine.Debug.LogError("Power Meter not linked");
    if (this.specialMeter)
      this.specialMeter.OnStart();
    else
      UnityEngine.Debug.LogError("Special Meter not linked");
    // The regen speed, and below it the break distance, are recorded here so DisableCurrentPowerUp
    // and ResetTargetBreakDistance can restore them.
    this._defaultPowerRegenSpeed = this.powerRegenSpeed;
    this.chargeAnimationClip = this.spriteAnimator.GetClipByName(this.chargeAnimName);
    this._def_targetBreakDistance = this.targetBreakDistance;
    this.SetControlState(CharControlState.user);
    this.comboCounter = new ComboCounter(this.maxComboLevel, this.maxTargetComboLevel, this.comboTimeBetweenHits, this.bonusComboTimeIncrement, this.maxBonusComboTime, this.hitText, this.damageMeter, this.damagePointText);
    this.comboCounter.OnComboEnd += new ComboEndEventDel(this.ComboEndHandler);
    this.comboCounter.OnComboHitGain += new ComboBuildEventDel(this.ComboHitGainHandler);
    // The -1 entries mean no hit cue has been recorded yet.
    this.hitCueTimes = new float[2]{ -1f, -1f };
    // Reassigning the same value runs the currency setter, which refreshes currencyCountText and
    // checks the one-up threshold.
    if (Player.currency == 0)
      Player.currency = 0;
    else
      Player.currency = Player.currency;
    using (List<TriggerPosPair>.Enumerator enumerator = this.triggerPosPairs.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        TriggerPosPair current = enumerator.Current;
        // Only pairs with both a spawner and a trigger are subscribed; others are logged and
        // skipped.
        if (current.spawner && current.trigger)
          current.trigger.OnTriggerTouchChange += new TriggerEventDel(this.WarpPlayerHandler);
        else
          UnityEngine.Debug.LogError(this.ToString() + " has null Trigger Pos Pair");
      }
    }
  }

  public void ResetTargetBreakDistance()
  {
    this.targetBreakDistance = this._def_targetBreakDistance;
  }

  public override void GroundCheck()
  {
    base.GroundCheck();
    // The overlap layer wins while doOverlapLayer and hitChar are both set; otherwise the layer
    // returns to default, except in the dying or relativistic states, where it is left unchanged.
    if (this.doOverlapLayer && this.hitChar)
      this.gameObject.layer = this.overlapLayer;
    else if (!Masks.MaskContainsAny(this.currentStateMask, CharState.dyingState | CharState.relativisticState))
      this.gameObject.layer = this.defaultLayer;
  }

  public override void AttackIncoming(Actor attacker, float timeUntilHit)
  {
    base.AttackIncoming(attacker, timeUntilHit);
    Enemy enemy = attacker as Enemy;
    if (!enemy)
      return;
    // The point lies on the player's collider, offset from its centre toward the enemy by the
    // collider's half-width.
    Player.instance.AddHitCue(this.collider.bounds.center + (enemy.collider.bounds.center - this.collider.bounds.center).normalized * this.collider.bounds.extents.x, timeUntilHit);
  }

  public virtual void AddHitCue(Vector3 p, float t)
  {
    // Only the two times are stored here; p is not kept.
    this.hitCueTimes[0] = t;
    this.hitCueTimes[1] = Time.time;
  }

  public override void Spawn()
  {
    base.Spawn();
    // Starts the three-second spawn protection checked by PlayerCanDoInvincible.
    this.deadInvincibilityStartTime = Time.time;
    this.power = 0.0f;
    this.specialPower = 0.0f;
    if (this.comboCounter != null)
    {
      this.comboCounter.OnDamagePointComplete += new DamagePointEventDel(this.KillAllEnemies);
      this.comboCounter.ClearCombo();
    }
    this.ResetTargetBreakDistance();
    this.SetTarget((Actor) null);
    this.peelEffect.peelOn();
  }

  public void setPowerUp(float time, Player.PowerUpType type)
  {
    // Any running power-up is ended first, so a new one replaces it rather than stacking.
    this.DisableCurrentPowerUp();
    switch (type)
    {
      case Player.PowerUpType.Invincibility:
        // Indices 1 to 4 are used, so auraList needs at least five entries. MoreTime has no case
        // and only sets the shared flags below.
        this.currentAura = this.auraList[1];
        break;
      case Player.PowerUpType.InfSmash:
        // Power then drains at twice maxPower per second, so a full bar empties in 0.5 s.
        this.powerRegenSpeed = this.maxPower * 2;
        this.currentAura = this.auraList[2];
        break;
      case Player.PowerUpType.DoubleDamage:
        this.doubleDamage = true;
        Player.instance.ModifyAbilities(AbilityModType.comboAmount);
        Player.instance.ModifyAbilities(AbilityModType.attackSpeed, 2f);
        this.currentAura = this.auraList[3];
        break;
      case Player.PowerUpType.SpeedUp:
        this.doubleSpeed = true;
        Player.instance.ModifyAbilities(AbilityModType.cooldown);
        Player.instance.ModifyAbilities(AbilityModType.movementSpeed, 2f);
        this.currentAura = this.auraList[4];
        break;
    }
    this.chargeUp = true;
    this.poweredUp = true;
    this.powerUpType = type;
    this.poweredUpTime = time;
    this.startUpTime = Time.time;
  }

  private void EnablePowerUp()
  {
    // Called from Update each frame while powered up and in the normal, running or jumping state.
    // The first call starts the charge animation; a later call, once that clip has stopped
    // playing, turns the aura on.
    if (this.chargeUp && !this.auraOn)
    {
      this.spriteAnimator.Play(this.chargeAnimationClip);
      this.chargeUp = false;
    }
    else if (!this.auraOn && !this.spriteAnimator.IsPlaying(this.chargeAnimationClip) && !this.chargeUp)
    {
      this.auraOn = true;
      this.currentAura.Play(true);
    }
    // The effect lasts poweredUpTime plus 1.1 s from setPowerUp: with time 10 it ends 11.1 s
    // later, but the check only runs while EnablePowerUp is being called.
    if (Time.time - this.startUpTime < this.poweredUpTime + 1.1f)
      return;
    this.DisableCurrentPowerUp();
  }

  public void DisableCurrentPowerUp()
  {
    // Does nothing unless a power-up is active. Invincibility needs no case because
    // PlayerCanDoInvincible reads poweredUp directly.
    if (!this.poweredUp)
      return;
    switch (this.powerUpType)
    {
      case Player.PowerUpType.InfSmash:
        this.powerRegenSpeed = this._defaultPowerRegenSpeed;
        break;
      case Player.PowerUpType.DoubleDamage:
        this.doubleDamage = false;
        // The comboAmount change is made again here only when CombatManager reports that the
        // damage perk is off; the speed case below does the same with the speed perk.
        if (!CombatManager.instance.getDamagePerkStatus())
        {
          Player.instance.ModifyAbilities(AbilityModType.comboAmount);
          break;
        }
        break;
      case Player.PowerUpType.SpeedUp:
        this.doubleSpeed = false;
        if (!CombatManager.instance.getSpeedPerkStatus())
        {
          Player.instance.ModifyAbilities(AbilityModType.cooldown);
          break;
        }
        break;
    }
    this.poweredUp = false;
    // The aura is cleared only if EnablePowerUp got far enough to turn it on.
    if (!this.auraOn)
      return;
    this.auraOn = false;
    this.currentAura.Clear(true);
  }

  public override void Update()
  {
    // Key states are refreshed before the base update so that this frame's input is current for
    // it.
    KeyTimes.CheckKeys();
    base.Update();
    // Power does not drain during a smash attack.
    if (!Masks.MaskContainsAny(this.currentStateMask, CharState.smashAttack))
      this.power -= this.powerRegenSpeed * Time.deltaTime;
    this.specialPower += 10f * Time.deltaTime;
    if (this.comboCounter != null)
      this.comboCounter.Check();
    if (this.poweredUp && Masks.MaskContainsAny(this.currentStateMask, CharState.normal | CharState.running | CharState.jumping))
      this.EnablePowerUp();
    // The target is dropped once it is at least targetBreakDistance away (5 by default) or once it
    // is dead.
    if (this.targetObject && this.dirToTargetObject.magnitude >= this.targetBreakDistance)
      this.SetTarget((Actor) null);
    if (this.targetObject && this.targetObject is Character && Masks.MaskContainsAny(((Character) this.targetObject).currentStateMask, CharState.dead))
      this.SetTarget((Actor) null);
    if (Level.instance.camController.secondaryFocusObjects.Count > 0 && !Level.instance.camController.lockFocus)
    {
      // Secondary focus objects that are as far away as the break distance are collected first and
      // removed after the loop ends; the scratch list is then emptied for the next frame.
      using (List<GameObject>.Enumerator enumerator = Level.instance.camController.secondaryFocusObjects.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          GameObject current = enumerator.Current;
          if ((current.transform.position - this.transform.position).magnitude >= this.targetBreakDistance)
            this.camToRemove.Add(current);
        }
      }
      using (List<GameObject>.Enumerator enumerator = this.camToRemove.GetEnumerator())
      {
        while (enumerator.MoveNext())
          Level.instance.camController.RemoveSecondaryFocus(enumerator.Current);
      }
      this.camToRemove.Clear();
    }
    // The taunt effect follows an exact match with the casting state, not a mask overlap.
    if (this.currentStateMask == (int) CharState.casting)
    {
      if (!this.tauntEffect.isPlaying)
        this.tauntEffect.Play();
    }
    else if (this.tauntEffect.isPlaying)
      this.tauntEffect.Stop();
    // The parry search below runs only in the normal or running state, while not carrying and with
    // no warning already showing.
    if (this.parry.isShowingWarning || this.isCarrying || !Masks.MaskContainsAny(this.currentStateMask, CharState.normal | CharState.running))
      return;
    float time = -1f;
    // The collider's diagonal sets the reach: a size of (1, 2, 0) gives about 2.24, so attackers
    // up to about 4.47 away count.
    float num1 = this.collider.bounds.size.magnitude;
    int index = -1;
    for (int index1 = 0; index1 < this.incomingAttacks.Length; ++index1)
    {
      if (this.incomingAttacks[index1].attacker != null && Time.time < this.incomingAttacks[index1].time && this.incomingAttacks[index1].time >= 0f)
      {
        float num2 = this.incomingAttacks[index1].time - Time.time;
        // An attack qualifies if it is still pending, the attacker is within reach, and the
        // attacker's y lies between the player's feet and the top of the collider. Of those, the
        // one that lands soonest is kept.
        if (num2 >= 0f && Vector3.Distance(this.transform.position, this.incomingAttacks[index1].attacker.transform.position) <= num1 * 2f && ((double) this.transform.position.y + this.collider.bounds.size.y > (double) this.incomingAttacks[index1].attacker.transform.position.y && (double) this.transform.position.y < (double) this.incomingAttacks[index1].attacker.transform.position.y) && (index < 0 || num2 < time))
        {
          index = index1;
          time = num2;
        }
      }
    }
    // A warning is given only when the chosen hit is less than parry.pressWindow away.
    if (index < 0 || time < 0f || time >= this.parry.pressWindow)
      return;
    // Comparing attacker and time against curIncoming keeps the same attack from being warned
    // about twice.
    if (this.curIncoming.attacker == null)
      this.warnAgainstForParry(this.incomingAttacks[index]);
    else if (this.curIncoming.attacker != this.incomingAttacks[index].attacker || this.curIncoming.time != this.incomingAttacks[index].time)
      this.warnAgainstForParry(this.incomingAttacks[index]);
  }

  private void warnAgainstForParry(IncomingAttack _incoming)
  {
    this.curIncoming = _incoming;
    // The indicator animation used depends on which way the player faces.
    if ((CharFacing) this.facing == CharFacing.right)
      this.StartCoroutine(this.parry.parryIndicatorRightAnimation());
    else
      this.StartCoroutine(this.parry.parryIndicatorLeftAnimation());
  }

  public override void FixedUpdate()
  {
    base.FixedUpdate();
    // Air control applies only while airborne and not hit-flying, knocked down, recovering or
    // transitioning; otherwise gravity is turned back on, because a wall slide turns it off.
    if (!this.grounded && !Masks.MaskContainsAny(this.currentStateMask, CharState.hitFlying | CharState.knockedDown | CharState.recovering | CharState.transitioning))
      this.ApplyAirControl();
    else
      this.rigidbody.useGravity = true;
    Vector3 velocity = this.rigidbody.velocity;
    // The cap is skipped while a power-up is active or when every axis is already within maxSpeed.
    if (this.poweredUp || Mathf.Abs(velocity.x) <= this.maxSpeed.x && Mathf.Abs(velocity.y) <= this.maxSpeed.y && Mathf.Abs(velocity.z) <= this.maxSpeed.z)
      return;
    // Each axis is clamped on its own: with maxSpeed.x 10, an x speed of -14 becomes -10, while y
    // and z keep their values if they are within their limits.
    this.capSpeed.x = Mathf.Clamp(velocity.x, -this.maxSpeed.x, this.maxSpeed.x);
    this.capSpeed.y = Mathf.Clamp(velocity.y, -this.maxSpeed.y, this.maxSpeed.y);
    this.capSpeed.z = Mathf.Clamp(velocity.z, -this.maxSpeed.z, this.maxSpeed.z);
    this.rigidbody.velocity = this.capSpeed;
  }

  public void SetTarget(Actor newTarget)
  {
    Character character1 = this.targetObject as Character;
    if (newTarget == null)
    {
      if (character1)
      {
        // The previous target loses camera focus only if it was never hit or its last hit was a
        // super smash or a grab.
        if ((int) character1.hitsTaken == 0 || Masks.MaskContainsAny(character1.lastHit.hitEffectMask, HitEffect.superSmash | HitEffect.grab))
          Level.instance.camController.RemoveSecondaryFocus(this.targetObject.gameObject);
      }
      this.targetObject = (PhysicsActor) null;
    }
    else
    {
      // Non-enemies and the current target are ignored, so calling with the same enemy again
      // changes nothing.
      if (newTarget == null || newTarget == this.targetObject || !(newTarget is Enemy))
        return;
      if (character1)
      {
        if ((int) character1.hitsTaken == 0 || Masks.MaskContainsAny(character1.lastHit.hitEffectMask, HitEffect.superSmash | HitEffect.grab))
          Level.instance.camController.RemoveSecondaryFocus(this.targetObject.gameObject);
      }
      this.targetObject = newTarget as PhysicsActor;
      Level.instance.camController.AddSecondaryFocus(this.targetObject.gameObject);
    }
  }

  public override void TakeHit(HitInfo info)
  {
    // While invincibility is set, hits are dropped before the base class handles them.
    if (this.invincibility)
      return;
    base.TakeHit(info);
  }

  public override void ApplyDamage(HitInfo info)
  {
    // During spawn protection or an Invincibility power-up no damage is taken; instead
    // invincibility is set, so TakeHit drops later hits until it is cleared.
    if (!this.PlayerCanDoInvincible())
    {
      // Any damage taken ends spawn protection at once.
      this.deadInvincibilityStartTime = -1f;
      if (this.defenseBoost)
        this.health = Mathf.Clamp(this.health - (int) ((double) info.damage * (double) this.percentToTakeOffHit), 0, this.defaultHealth);
      else if (Masks.MaskContainsAll(this.currentStateMask, CharState.hit))
      {
        // A player already in the hit state takes half damage, truncated toward zero: 15 becomes
        // 7.
        int num = (int) (info.damage * 0.5);
        this.health = Mathf.Clamp(this.health - num, 0, this.defaultHealth);
      }
      else
        base.ApplyDamage(info);
      if (!Masks.MaskContainsAny(info.hitEffectMask, HitEffect.poison))
        return;
      // Poison adds a separate drain on top of the hit itself.
      this.StartCoroutine(this.ApplyPoisonDamage());
    }
    else
      this.invincibility = true;
  }

  private IEnumerator ApplyPoisonDamage()
  {
    this.poisonEffect.Play();
    // Six ticks of 20 each, one second apart starting at once, remove up to 120 health. This
    // bypasses ApplyDamage, so the defense boost and invincibility do not reduce it.
    for (int tick = 0; tick <= 5; ++tick)
    {
      this.health = Mathf.Clamp(this.health - 20, 0, this.defaultHealth);
      yield return new WaitForSeconds(1f);
    }
    this.poisonEffect.Stop();
    this.poisonEffect.Clear();
  }

  protected void ApplyAirControl()
  {
    Vector3 velocity = this.rigidbody.velocity;
    // Gravity and wallSlide are reset on every call, so a slide lasts only while its conditions
    // hold.
    this.rigidbody.useGravity = true;
    this.wallSlide = false;
    if (Keys.KeyPressed(Keys.KeyEnum.moveLeft))
    {
      // Three short rays at heights 0.2, 0.4 and 0.6 look for a slide wall on the left, and only
      // count while falling.
      if ((Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.2f, 0.0f), Vector3.left, 0.65f, (int) this.wallSlideLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.4f, 0.0f), Vector3.left, 0.65f, (int) this.wallSlideLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.6f, 0.0f), Vector3.left, 0.65f, (int) this.wallSlideLayers)) && velocity.y < 0f)
      {
        this.rigidbody.useGravity = false;
        velocity.x = 0.0f;
        // The fall speed grows by slideAccelSpeed on each call, capped at slideSpeed: from -0.5 it
        // goes to -0.52, while a fall of -5 is clamped at once to -2.
        velocity.y -= this.slideAccelSpeed;
        velocity.y = Mathf.Clamp(velocity.y, -this.slideSpeed, 0.0f);
        this.wallSlide = true;
      }
      else if ((Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.2f, 0.0f), Vector3.left, 0.65f, (int) this.normalWallFallLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.8f, 0.0f), Vector3.left, 0.65f, (int) this.normalWallFallLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 1.4f, 0.0f), Vector3.left, 0.65f, (int) this.normalWallFallLayers)) && velocity.y < 0f)
        velocity.x = 0.0f;
      else
        velocity.x -= this.airControl;
    }
    // Not an else branch, so holding both keys applies both sides.
    if (Keys.KeyPressed(Keys.KeyEnum.moveRight))
    {
      if ((Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.2f, 0.0f), Vector3.right, 0.65f, (int) this.wallSlideLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.4f, 0.0f), Vector3.right, 0.65f, (int) this.wallSlideLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.8f, 0.0f), Vector3.right, 0.65f, (int) this.wallSlideLayers)) && velocity.y < 0f)
      {
        this.rigidbody.useGravity = false;
        velocity.x = 0.0f;
        velocity.y -= this.slideAccelSpeed;
        velocity.y = Mathf.Clamp(velocity.y, -this.slideSpeed, 0.0f);
        this.wallSlide = true;
      }
      else if ((Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.2f, 0.0f), Vector3.right, 0.65f, (int) this.normalWallFallLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 0.8f, 0.0f), Vector3.right, 0.65f, (int) this.normalWallFallLayers) || Physics.Raycast(this.transform.position + new Vector3(0.0f, 1.4f, 0.0f), Vector3.right, 0.65f, (int) this.normalWallFallLayers)) && velocity.y < 0f)
        velocity.x = 0.0f;
      else
        velocity.x += this.airControl;
    }
    // Sideways speed is capped at airControlCap (9 by default), and z is zeroed to keep the player
    // on the play plane.
    velocity.x = Mathf.Clamp(velocity.x, -this.airControlCap, this.airControlCap);
    velocity.z = 0.0f;
    this.rigidbody.velocity = velocity;
  }

  protected override void OnCollisionExit(Collision col)
  {
    base.OnCollisionExit(col);
    // After leaving a collision while on the overlap layer, the collider goes back to the default
    // layer, unless the player is dying or in the relativistic state.
    if (!Masks.MaskContainsAny(this.gameObject.layer, this.overlapLayer) || Masks.MaskContainsAny(this.currentStateMask, CharState.dyingState | CharState.relativisticState))
      return;
    this.SetCol(this.defaultLayer);
  }

  protected override void CheckSpecialPause()
  {
    if (!Level.instance.isTaskComplete)
      return;
    // Once the level task is complete, the intended abilities are forced to idle.
    this._abilIntentAndValidMask = (int) CharState.idle;
  }

  protected override IEnumerator Invincible(float time)
  {
    yield return new WaitForSeconds(time);
    this.invincibility = false;
  }

  public bool PlayerCanDoInvincible()
  {
    if (!Player.instance.poweredUp || !Player.instance.powerUpType.Equals(Player.PowerUpType.Invincibility))
    {
      // Protection holds while an Invincibility power-up is active, or for 3 s after Spawn; -1
      // means there is no spawn window.
      if (this.deadInvincibilityStartTime < 0f || (double) Time.time - (double) this.deadInvincibilityStartTime > 3.0)
        return false;
    }
    return true;
  }

  public delegate void GameOverEvent();

  public delegate void EnemyReset();

  public delegate void CheckAnnoucement(int hitCount);

  public enum PowerUpType
  {
    Invincibility,
    InfSmash,
    /// <summary>
    /// MoreTime has no branch in setPowerUp or DisableCurrentPowerUp.
    /// </summary>
    MoreTime,
    SpeedUp,
    DoubleDamage,
  }
}
