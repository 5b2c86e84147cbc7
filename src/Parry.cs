/*
 * Counters the nearest incoming attack. When a direction key toward an attacker within three units
 * is held shortly before the hit lands, or auto-parry is on, the character turns toward that
 * attacker and strikes it on a set animation frame. CheckAbilIntent runs first and fills the
 * character's nearestIncoming index. Start then uses that index to record the victim and hit
 * point, and ChangedFrameHandler delivers the hit when the attack frame arrives. Two shout sprites
 * can be flashed by the indicator coroutines, which raise isShowingWarning while visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Parry : Ability{
	/// <summary>
	/// Bitwise OR of every HitEffect listed on the component; zero when none are set.
	/// </summary>
	protected int hitEffectMask;
	protected Vector3 impulse;
	protected int damage;
	protected int attackFrame;
	
	protected float _pressWindow;
	protected AudioClip preAttackSound;
	/// <summary>
	/// Pool that PlayAttackSound picks from at random: the component's array plus its single
	/// attackSound when that is set.
	/// </summary>
	protected List<AudioClip> attackSound;
	protected float attackSoundVolume;
	protected string attackEffectName;
	
	protected tk2dSprite parryIndicatorRight;
	protected tk2dSprite parryIndicatorLeft;
	
	/// <summary>
	/// Attacker of the nearest incoming attack as recorded in Start; it receives the counter hit.
	/// </summary>
	protected Actor victim;
	/// <summary>
	/// World position of that attacker at Start, reused as hit point and effect position even if it
	/// has moved by the attack frame.
	/// </summary>
	protected Vector3 hitPoint;

	/// <summary>
	/// True while either indicator coroutine is showing its sprite.
	/// </summary>
	public bool isShowingWarning;
	
	public Parry( ParryComponent component, Character attacker, tk2dSpriteAnimator animator ) 
		: base( component, attacker, animator ){
		_charStates = (int)CharState.parry;
		
		hitEffectMask = 0;
		if( component.hitEffects != null ){
			foreach( HitEffect effect in component.hitEffects ){
				hitEffectMask |= (int)effect;
			}
		}
		
		impulse = component.impulse;
		damage = component.damage;
		_pressWindow = component.pressWindow;
		attackFrame = component.attackFrame;
		
		attackSound = new List<AudioClip>( component.attackSounds );
		if( component.attackSound != null ){
			attackSound.Add( component.attackSound );
		}
		attackSoundVolume = component.attackSoundVolume;
		attackEffectName = component.attackEffectName;
		
		preAttackSound = component.preAttackSound;
		
		parryIndicatorRight = component.parryIndicatorRight;
		parryIndicatorLeft = component.parryIndicatorLeft;
		
		// Both indicators start hidden; only the indicator coroutines show them, for 0.3 s each.
		parryIndicatorRight.gameObject.SetActive(false);
		parryIndicatorLeft.gameObject.SetActive(false);
		
		
		isShowingWarning = false;
	}
	
	/// <summary>
	/// Longest time before the incoming hit, in seconds, at which a directional press still counts
	/// as a parry.
	/// </summary>
	public float pressWindow{
		get{return _pressWindow;}
	}
	
	public override void Start(){
		base.Start();
		// Turn toward the incoming attacker: diff.x > 0 means it is to the right. Facing only
		// changes when it points away.
		var diff = attacker.incomingAttacks[attacker.nearestIncoming].attacker.transform.position - attacker.transform.position;
		if( attacker.facing == CharFacing.left && diff.x > 0 ){
			attacker.facing = CharFacing.right;
		}else if( attacker.facing == CharFacing.right && diff.x < 0 ){
			attacker.facing = CharFacing.left;
		}
		
		// boost the combo if the attacker is the player
		if( attacker as Player ){
			(attacker as Player).comboCounter.lastHitTime -= -0.5f;
		}
		
		AudioManager.PlaySound( preAttackSound, attacker.transform.position );
		
		if( attacker is Player  ) 
		{
			// Parry healing applies only when the attacker is the player and the player's
			// healParry flag is on.
			if (  (Player.instance.healParry) )
			{
			  attacker.health += Player.instance.healParryHealth;
			}
			
			
		}
		
		// Start relies on CheckAbilIntent having required nearestIncoming to be non-negative
		// before this ability could start.
		victim = attacker.incomingAttacks[attacker.nearestIncoming].attacker;
		hitPoint = attacker.incomingAttacks[attacker.nearestIncoming].attacker.transform.position;
		
	}
	
	/// <summary>
	/// Only on the configured attack frame, and only if a victim was recorded, builds a HitInfo and
	/// hits the victim. Impulse x is mirrored by facing, e.g. impulse (4,2,0) facing left gives
	/// (-4,2,0). Returns 1 while a victim is set, otherwise 0.
	/// </summary>
	public override int ChangedFrameHandler(int frame){
		if( frame == attackFrame && victim != null ){
			HitInfo info = new HitInfo();
			info.attacker = attacker;
			info.victim = victim;
			info.hitEffectMask = hitEffectMask;
			info.damage = damage;
			info.forceMode = ForceMode.Impulse;
			info.forceVect = new Vector3( attacker.GetFacingDir() > 0 ? impulse.x : -impulse.x, impulse.y, impulse.z );
			info.hitPoint = hitPoint;
			info.buildsCombo = true;
			(victim as IDamageable).TakeHit(info);
			
			// The parry stat is counted only for the player and outside level 0.
			if( attacker as Player && Level.currentLevelNum != 0 ) {
				SteamManager.StatsAndAchievements.TotalParry++;
			}
			
			if( attacker as Player ) {
				attacker.AttackEvent(ref info);
			}
			PlayAttackSound();
			
			// An empty effect name skips the visual effect.
			if( attackEffectName != string.Empty ){
				EffectManager.FireEffect( attackEffectName, hitPoint, Vector3.one, Quaternion.identity );
			}
		}
		
		if( victim != null ){
			return 1;
		}else{
			return 0;
		}
	}
	
	/// <summary>
	/// Decides whether a parry is wanted now. Example: pressWindow 0.2, right held, attacker 2
	/// units to the right, hit due in 0.1 s gives true; the same attacker 4 units away gives false.
	/// </summary>
	public override bool CheckAbilIntent(){
		
		var punchWithIntentCondition = true;
		// action stands for no direction; it matches neither direction test in the return, so
		// intent stays false unless auto-parry is on.
		Keys.KeyEnum moveKey = Keys.KeyEnum.action;
		
		if ( Keys.KeyPressed( Keys.KeyEnum.moveLeft ) )
		{
			moveKey = Keys.KeyEnum.moveLeft;
			punchWithIntentCondition = false;
		}
		
		// When both directions are held, the one with the larger down time wins.
		if ( Keys.KeyPressed( Keys.KeyEnum.moveRight ) && 
		KeyTimes.GetDownTime( Keys.KeyEnum.moveRight ) > KeyTimes.GetDownTime( Keys.KeyEnum.moveLeft ) )
		{
			moveKey = Keys.KeyEnum.moveRight;
			punchWithIntentCondition = false;
		}
		
		
		
		var keyPressTime = -1f;

		// keyPressTime stays -1 when no direction is held, which keeps the search below from
		// running unless auto-parry is on.
		if ( punchWithIntentCondition == false) keyPressTime = KeyTimes.GetDownTime( moveKey );
		
		var timeUntilHit = -1f;
		var distance = 0f;
		// The nearest-incoming search runs only if the character has taken hits and a direction is
		// held, or under auto-parry; otherwise nearestIncoming keeps its earlier value.
		if( ( attacker.hitsTaken > 0 && keyPressTime >= 0 ) ||	Player.instance.autoParry ){
			// find out the direction of the closest incoming attack
			timeUntilHit = attacker.FindNearestIncoming();
			
			//calculate the distance, and substract the collider of the incoming hitbox center
			if( attacker.nearestIncoming >= 0 ){
				// Signed x gap between collider centres: positive when the incoming attacker is to
				// the right.
				distance = attacker.incomingAttacks[attacker.nearestIncoming].attacker.
							GetComponent<Collider>().bounds.center.x - 
							attacker.collider.bounds.center.x;
			}
		}
		
		// keyPressTime must be newer than startTime, so a key still held from the previous parry
		// cannot trigger another; a negative startTime passes. Auto-parry skips the key, distance
		// and timing tests, but carrying always blocks.
		return attacker.nearestIncoming >= 0 && 
				(
				   Player.instance.autoParry ||
					(
					 (startTime < 0 || keyPressTime > startTime) && 
					 ( (moveKey == Keys.KeyEnum.moveRight && distance > 0 && distance <= 3) ||
					   (moveKey == Keys.KeyEnum.moveLeft  && distance < 0  && distance >= -3) ) &&
					 (timeUntilHit >= 0 && timeUntilHit <= pressWindow) 
					)
				) && 
				!attacker.isCarrying;
	}

	/// <summary>
	/// Allowed only on the ground, when not currently hit or held, after at least one hit taken,
	/// once cooldown seconds have passed since finishTime, outside blocking states, and when the
	/// last hit received was not a throw.
	/// </summary>
	public override bool CheckAbilIsValid(){
		
		
		
		
		return attacker.grounded && !attacker.hitTaken && !attacker.isHeld && attacker.hitsTaken > 0 && 
				Time.time - finishTime >= cooldown && 
				!Masks.MaskContainsAny( attacker.currentStateMask, CharState.blockAbilMask ) &&
				
				!Masks.MaskContainsAny( attacker.lastHit.hitEffectMask, HitEffect.throwing);
	
	}
	
	/// <summary>
	/// Plays one random clip from the pool at attackSoundVolume; does nothing when the pool is
	/// empty.
	/// </summary>
	public void PlayAttackSound(){
		if( attackSound.Count > 0 ) {
			// Random.Range with ints excludes the upper bound, so the index stays inside the list.
			AudioManager.PlaySound( attackSound[ Random.Range( 0, attackSound.Count ) ], attackSoundVolume, attacker.transform.position );
		}
	}
	
	/// <summary>
	/// Coroutine: shows the right indicator with a shout sprite whose name ends in "right",
	/// punch-scales it for 0.3 s, then hides it. Cancelling running tweens first lets a repeated
	/// call restart the punch.
	/// </summary>
	public IEnumerator parryIndicatorRightAnimation(){
		
		isShowingWarning = true;
		
		parryIndicatorRight.gameObject.SetActive(true);
		parryIndicatorRight.SetSprite(getRandomParyLine() + "right");
		
		LeanTween.cancel(parryIndicatorRight.gameObject);
		
		LeanTween.scale( parryIndicatorRight.gameObject, new Vector2( 0.6f, 0.6f ), 0.3f ).setEase( LeanTweenType.punch );
		
		yield return new WaitForSeconds(0.3f);

		parryIndicatorRight.gameObject.SetActive(false);

		isShowingWarning = false;
	}

	/// <summary>
	/// Same as the right indicator, but with the plain shout sprite name.
	/// </summary>
	public IEnumerator parryIndicatorLeftAnimation(){
		isShowingWarning = true;
		
		parryIndicatorLeft.gameObject.SetActive(true);
		parryIndicatorLeft.SetSprite(getRandomParyLine());
		
		LeanTween.cancel(parryIndicatorLeft.gameObject);
		
		LeanTween.scale( parryIndicatorLeft.gameObject, new Vector2( 0.6f, 0.6f ), 0.3f ).setEase( LeanTweenType.punch );
		
		yield return new WaitForSeconds(0.3f);
		
		parryIndicatorLeft.gameObject.SetActive(false);
		
		isShowingWarning = false;
	}
	
	/// <summary>
	/// Random.Range(1, 5) yields 1 to 4, so names run from Shout_01 to Shout_04.
	/// </summary>
	string getRandomParyLine()
	{
		return "Shout_0" + Random.Range(1, 5).ToString();
	}
	
}
