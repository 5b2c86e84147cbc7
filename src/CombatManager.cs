/*
 * Holds the data carried by a hit, the designer-set filters that fill it in, and the combat
 * manager that runs combo perks. The manager picks its two tier builders from the perks saved as
 * selected. It starts each builder when the player's combo points reach that tier's threshold, and
 * it finishes active builders when the player despawns. Starting a perk plays a banner that scales
 * in the perk icon and then slides off screen. The manager also maps a multiplier count to a coin
 * reward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;

/// <summary>
/// Describes one hit from attacker to victim. The constructor stamps it with the current game time,
/// which ComboButton uses to time its decay.
/// </summary>
public class HitInfo {
	public Actor attacker;
	public Actor victim;
	public Attack attackAbil;
	public int hitEffectMask;
	public int hitOtherEffectMask;
	public int targetEffectMask;
	public int damage;

	public float time;

	public ForceMode forceMode;
	public Vector3 forceVect;
	public Vector3 hitPoint;

	public bool buildsCombo;
	public bool jumpOffHit;

	public HitInfo(){
		attacker = null;
		victim = null;
		attackAbil = null;
		hitEffectMask = 0;
		hitOtherEffectMask = 0;
		targetEffectMask = 0;
		time = Time.time;
		damage = 0;
		forceMode = ForceMode.Force;
		forceVect = Vector3.zero;
		hitPoint = Vector3.zero;
		buildsCombo = false;
		jumpOffHit = false;
	}

	/// <summary>
	/// Builds a one-line dump of every field, with each effect mask turned back into flag names.
	/// </summary>
	public override string ToString ()
	{
		string asString = "Time: "+time;

		asString += ", Attacker: "+(attacker == null ? "null" : attacker.ToString());
		asString += ", Victim: "+(victim == null ? "null" : victim.ToString());

		asString += ", Attack Abil: "+(attackAbil == null ? "null" : attackAbil.animName);

		asString += ", Damage: "+damage;

		asString += ", Force Mode: "+forceMode.ToString();
		asString += ", Force Vect: "+forceVect;

		asString += ", Hit Effects: "+Masks.GetMaskString<HitEffect>(hitEffectMask);
		asString += ", Hit Other Effects: "+Masks.GetMaskString<HitOtherEffect>(hitOtherEffectMask);
		asString += ", Target Effects: "+Masks.GetMaskString<HitOtherEffect>(targetEffectMask);

		asString += ", Builds Combo: "+buildsCombo;

		asString += ", Jump Off Hit: "+jumpOffHit;

		return asString;
	}
}

/// <summary>
/// Hit setup authored in the inspector. Only Init turns the lists into the type list and masks, so
/// those getters stay empty or zero until Init runs.
/// </summary>
[Serializable]
public class HitFilter {
	
	protected int _id;

	public bool on = true;

	public List<ActorType> actorTypes = new List<ActorType>();
	public List<HitEffect> hitEffects = new List<HitEffect>();
	public List<HitOtherEffect> hitOtherEffects = new List<HitOtherEffect>();

	public ForceMode forceMode;
	public Vector3 forceVector;
	public bool buildsCombo;
	public int damage;

	private List<Type> _actorTypeList = new List<Type>();
	private int _hitEffectMask;
	private int _hitOtherEffectMask;

	public int id {
		get { return _id; }
	}

	public List<Type> actorTypeList {
		get { return _actorTypeList; }
	}

	public int hitEffectMask {
		get { return _hitEffectMask; }
	}

	public int hitOtherEffectMask {
		get { return _hitOtherEffectMask; }
	}

	public void Init(int inId){
		_id = inId;

		_actorTypeList = new List<Type>();

		foreach(ActorType at in actorTypes) {
			// Maps each listed ActorType to its Type, so HasActorType can test it with typeof.
			actorTypeList.Add(Actor.actorTypeMap[at]);
		}

		_hitEffectMask = 0;

		foreach(HitEffect he in hitEffects) {
			// Enum values are ORed together as bit flags, so listing an effect twice changes
			// nothing.
			_hitEffectMask |= (int)he;
		}

		_hitOtherEffectMask = 0;

		foreach(HitOtherEffect hoe in hitOtherEffects) {
			_hitOtherEffectMask |= (int)hoe;
		}
	}

	public bool HasActorType<T>(){
		return actorTypeList.Contains(typeof(T));
	}

	public void CopyToHitInfo(ref HitInfo hit){
		hit.hitEffectMask = hitEffectMask;
		// The filter's other-effect mask goes into the hit's targetEffectMask, not
		// hitOtherEffectMask. Attacker, victim and hit point are left untouched.
		hit.targetEffectMask = hitOtherEffectMask;
		hit.buildsCombo = buildsCombo;
		hit.damage = damage;
		hit.forceMode = forceMode;
		hit.forceVect = forceVector;
	}
}

/// <summary>
/// One reward band. A negative bound leaves that side open, so a range of -1 to 5 matches any count
/// up to 5.
/// </summary>
[Serializable]
public class CoinReward{

	public int[] multiplierRange = new int[2];
	public int currencyReward = 10;

	public bool IsValid(int multiplierCount){
		return (multiplierRange[0] < 0 || multiplierCount >= multiplierRange[0]) && (multiplierRange[1] < 0 || multiplierCount <= multiplierRange[1]);
	}
}
	
public class CombatManager : MonoBehaviour, IResetable {
	public static CombatManager instance;

	public int tier1ComboPoints = 30;
	public int tier2ComboPoints = 70;
	public List<CoinReward> coinRewards = new List<CoinReward>();

	private ComboBuilder tier1Builder;
	private ComboBuilder tier2Builder;

	private ComboBuilder doubleSpeed;
	private ComboBuilder doubleDamage;

	[SerializeField]
	protected int _resetPriority;

	public GameObject perk;
	public tk2dSpriteAnimator perkAnimation;
	public GameObject perkText;
	public tk2dSprite perkSprite;
	public AudioClip perkSound;



	#region IResettable implementation

	public event ResetEventDel OnReset;

	public int resetPriority {
		get { return _resetPriority; }
	}
	#endregion
	void Awake(){

		// instance is whichever CombatManager the scene search returns, which need not be this
		// component.
		instance = FindObjectOfType (typeof(CombatManager)) as CombatManager;

		// The selected perks are read from the save below, so the save is initialized first if it
		// has not been.
		if(!SaveManager.initialized){
			SaveManager.init();
		}
		ComboBuilder[] builders = GetComponents<ComboBuilder>();

		foreach(ComboBuilder builder in builders){
			// A builder matching both selected perks fills both tiers. The speed and damage
			// builders are recorded whether or not they are selected, for the status getters.
			if(builder.perkName == SaveManager.getSelectedPerk(1)){
				tier1Builder = builder;
			}
			if(builder.perkName == SaveManager.getSelectedPerk(2)){
				tier2Builder = builder;
			}
			if(builder is DoubleSpeedBuilder){
				doubleSpeed = builder;
			}
			if(builder is DoubleDamageBuilder){
				doubleDamage = builder;
			}
		}
	}

	void Start(){
		// The banner is parented to the camera so it stays in view, and its parts start hidden
		// until a perk fires.
		perk.transform.parent = Level.instance.camController.transform;
		perk.transform.localPosition = new Vector3 (0.0f, 1.0f, 4.3f);
		perkAnimation.gameObject.SetActive (false);
		perkText.SetActive (false);
		perkSprite.gameObject.SetActive (false);
	}

	/// <summary>
	/// This is the only place the combo and despawn handlers are hooked up, so it must run for the
	/// player before any perk can trigger.
	/// </summary>
	public void SetPlayer(Player player){
		player.comboCounter.OnComboHitGain += UserComboPointGainHandler;
		player.comboCounter.OnComboEnd += UserComboEndHandler;
		player.OnDespawn += UserDeathHandler;
	}

	public void DoReset(){
		if(OnReset != null){
			OnReset();
		}
	}

	private void UserComboPointGainHandler(int cp){
		// The isActive check keeps a running perk from restarting on later combo gains. Once cp
		// reaches tier2ComboPoints, a single gain can start both tiers.
		if(tier1Builder != null && !tier1Builder.isActive && cp >= tier1ComboPoints){
			tier1Builder.StartBuilder();
			StartCoroutine(playAnimation(tier1Builder.perkName));

		}
		if(tier2Builder != null && !tier2Builder.isActive && cp >= tier2ComboPoints){
			tier2Builder.StartBuilder();
			StartCoroutine(playAnimation(tier2Builder.perkName));
		}
	}

	/// <summary>
	/// Ending a combo only starts each builder's after-combo timer; the builders finish themselves
	/// later in their own Update.
	/// </summary>
	private void UserComboEndHandler(ComboCounter cc){
		if(tier1Builder != null){
			tier1Builder.OnComboEnd();
		}
		if(tier2Builder != null){
			tier2Builder.OnComboEnd();
		}
	}

	private void UserDeathHandler(){
		if(tier1Builder != null && tier1Builder.isActive){
			tier1Builder.FinishBuilder();
		}
		if(tier2Builder != null && tier2Builder.isActive){
			tier2Builder.FinishBuilder();
		}
	}

	/// <summary>
	/// The first matching band in list order wins, so overlapping bands resolve by order. With no
	/// match, the reward is 0.
	/// </summary>
	public int GetCurrencyReward(int multiplierCount){
		int reward = 0;

		foreach(CoinReward cr in coinRewards){
			if(cr.IsValid(multiplierCount)){
				reward = cr.currencyReward;
				break;
			}
		}

		return reward;
	}

	private IEnumerator playAnimation(string sprite){
		perkSprite.SetSprite ("AbilityPerk" + sprite);

	
			// Only English shows the animated banner; any other language shows the text object
			// instead.
			if(LocalizationManager.CurrentLanguage == "English"){
				perkAnimation.gameObject.SetActive (true);
				perkAnimation.Play ();
			}
			else{
				perkText.SetActive (true);
			}


			AudioManager.PlaySound(perkSound, perk.transform);
			// The icon appears after animationTime divided by 2.7, roughly 37% of the default
			// clip's frame count over its fps.
			float animationTime = perkAnimation.DefaultClip.frames.Length/ perkAnimation.DefaultClip.fps;
			yield return new WaitForSeconds(animationTime/2.7f);
			perkSprite.gameObject.SetActive(true);
			Vector3 startSize = perkSprite.transform.localScale;
			// The icon starts at double size and shrinks back to its starting scale over 0.4 s. A
			// punch tween is delayed until that shrink ends.
			perkSprite.transform.localScale = perkSprite.transform.localScale * 2.0f;
			LeanTween.scale(perkSprite.gameObject, startSize, 0.4f).setEase(LeanTweenType.easeInExpo);

		LeanTween.scale(perkSprite.gameObject, new Vector3(0.15f,0.15f,0.0f), 0.2f).setEase(LeanTweenType.punch).setDelay(0.4f);

		yield return new WaitForSeconds(1.0f);

		Vector3 startPos = perk.transform.localPosition;
		// After a second the banner slides to local x 20. A second later it is hidden and moved
		// back to its start position for the next perk.
		LeanTween.moveX(perk.gameObject, 20.0f, 0.5f).setEase(LeanTweenType.easeInExpo);
		yield return new WaitForSeconds(1.0f);
		perkAnimation.gameObject.SetActive (false);
		perkText.SetActive (false);
		perkSprite.gameObject.SetActive(false);
		perk.transform.localPosition = startPos;

	
	}

	/// <summary>
	/// Both status getters report false when no builder of that type is attached.
	/// </summary>
	public bool getSpeedPerkStatus(){
		return doubleSpeed == null ? false : doubleSpeed.isActive;
	}
	public bool getDamagePerkStatus(){
		return doubleDamage == null ? false : doubleDamage.isActive;
	}

}
