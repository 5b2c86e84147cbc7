/*
 * Drives an enemy with two trigger-driven moves and a death sequence. Touching any of the three
 * health triggers rolls it toward hidePoint after a one second pause, and any despawn trigger
 * rolls it back toward showPoint. isRunning keeps the moves exclusive; during a roll, physics, the
 * collider and the normal sprite are off while the roller animation and a particle trail play. The
 * death trigger starts a timed run of fades, explosions and camera shakes that drops pickups,
 * returns control to the player and finally touches LevelFinishedTrigger.
 */
using UnityEngine;
using System.Collections;

public class SupervisorAdds : MonoBehaviour {

	public tk2dSpriteAnimator animated;
	public tk2dSpriteAnimator rollerAnim;
	public tk2dSpriteAnimator DeathFrameSprite;

	public TriggerLink healthTriggA;
	public TriggerLink healthTriggB;
	public TriggerLink healthTriggC;
	public TriggerLink despawnedA;
	public TriggerLink despawnedB;
	public TriggerLink despawnedC;
	public TriggerLink DeathTrigger;

	public TriggerLink LevelFinishedTrigger;

	public Enemy enn;
	public Transform hidePoint;
	public Transform showPoint;
	public float speed;

	Rigidbody rigid;
	Collider coll;

	public ParticleSystem rollEffectLeft;
	public ParticleSystem rollEffectRight;

	bool isRunning;

	public GameObject WhiteDeathScreen;
	public GameObject WhiteDeathSpriteOverlay;
	public GameObject DeathSpriteVisual;

	public GameObject DeathAnimationObject;
	public GameObject DeathAnimatorDefault;

	public ParticleSystem DeathExplosions;
	public ParticleSystem DeathCircle;

	public GameObject CraneBlocker;
	public tk2dClippedSprite BossLifeBarFill;

	// Use this for initialization
	void Start () {
		// Start subscribes the handlers and caches the Rigidbody and Collider that the coroutines
		// use, so triggers touched before Start runs reach nothing.
		DeathFrameSprite.gameObject.SetActive(false);
		healthTriggA.trigger.OnTriggerTouchChange += (MoveToBehind);
		healthTriggB.trigger.OnTriggerTouchChange += (MoveToBehind);
		healthTriggC.trigger.OnTriggerTouchChange += (MoveToBehind);

		despawnedA.trigger.OnTriggerTouchChange += (MoveToFront);
		despawnedB.trigger.OnTriggerTouchChange += (MoveToFront);
		despawnedC.trigger.OnTriggerTouchChange += (MoveToFront);
		DeathTrigger.trigger.OnTriggerTouchChange += (DeathRoutineStart);

		rigid = GetComponent<Rigidbody>();
		coll = GetComponent<Collider>();

	}
	
	void MoveToFront(Trigger t){
		// A despawn touch that arrives during a roll, or during the wait before one, is ignored,
		// not queued.
		if(!isRunning){
			StartCoroutine(MoveFrontRoutine());
		}
	}

    IEnumerator MoveFrontRoutine()
    {
        // The roller is mirrored to face left for this move; WaitAndRun sets the scale back to 1.
        rollerAnim.transform.localScale = new Vector3(-1f,1f,1f);
        isRunning = true;
        enn.facing = CharFacing.left;
        // With gravity and the collider off and the body kinematic, only the loop below moves it.
        rigid.useGravity = false;
        rigid.isKinematic = true;
        coll.enabled = false;
        animated.GetComponent<Renderer>().enabled = false;
        rollerAnim.GetComponent<Renderer>().enabled = true;
        rollerAnim.Play("RollLoop");
        rollEffectRight.Play();
        // speed is a distance per frame along local x and is not scaled by time; it must be
        // positive for the loop to end. For example, with speed 0.1 and a 3 unit gap the move
        // takes 30 frames.
        while (transform.position.x > showPoint.transform.position.x)
        {
            transform.Translate(Vector3.right * -speed);
            yield return new WaitForEndOfFrame();
        }

        rollEffectRight.Stop();
        animated.GetComponent<Renderer>().enabled = true;
        rollerAnim.GetComponent<Renderer>().enabled = false;
        rigid.useGravity = true;
        rigid.isKinematic = false;
        coll.enabled = true;
        enn.facing = CharFacing.right;
        isRunning = false;
    }

	void MoveToBehind(Trigger t){
		if(!isRunning){
			StartCoroutine(WaitAndRun());
		}
	}

	IEnumerator WaitAndRun(){
		// isRunning is set before the one second wait, so the wait itself blocks other moves.
		isRunning = true;
		yield return new WaitForSeconds(1f);
		rollerAnim.transform.localScale = new Vector3(1f,1f,1f);
		enn.facing = CharFacing.right;
		rigid.useGravity = false;
		rigid.isKinematic = true;
		coll.enabled = false;
		animated.GetComponent<Renderer>().enabled = false;
		rollerAnim.GetComponent<Renderer>().enabled = true;
		rollerAnim.Play("RollLoop");
		rollEffectLeft.Play();
		// Mirrors the loop in MoveFrontRoutine: +speed per frame until world x reaches
		// hidePoint's.
		while(transform.position.x < hidePoint.transform.position.x){
			transform.Translate(Vector3.right * speed);
			yield return new WaitForEndOfFrame();
		}
		animated.GetComponent<Renderer>().enabled = true;
		rollerAnim.GetComponent<Renderer>().enabled = false;
		rollEffectLeft.Stop();
		rigid.useGravity = true;
		rigid.isKinematic = false;
		coll.enabled = true;
		enn.facing = CharFacing.left;
		isRunning = false;
	}

	void DeathRoutineStart(Trigger t){
		StartCoroutine(DeathRoutine());
	}

	IEnumerator DeathRoutine(){
		// The body is frozen so that the sequence's own tweens control its position.
		rigid.useGravity = false;
		rigid.isKinematic = true;
		rigid.velocity = Vector3.zero;
		animated.GetComponent<Renderer>().enabled = false;

		// A left-facing enemy gets mirrored death visuals that match its last facing.
		if(enn.facing == CharFacing.left){
			DeathSpriteVisual.gameObject.transform.localScale = new Vector3(-1f,1f,1f);
			DeathAnimationObject.gameObject.transform.localScale = new Vector3(-1f,1f,1f);
		}

		DeathSpriteVisual.gameObject.SetActive(true);
		// The white screen fades in over 3 seconds, and BossLifeBarFill is hidden only when that
		// fade completes.
		LeanTween.alpha(WhiteDeathScreen,1f,3f).setOnComplete(()=>{
			BossLifeBarFill.gameObject.SetActive(false);
		});
		LeanTween.moveLocalY(this.gameObject,this.transform.localPosition.y+1f,4f);
		// Player control is switched to manual here and back to user near the end.
		Player.instance.controlState = CharControlState.manual;
		DeathExplosions.gameObject.SetActive(true);
		// Eight shakes follow at gaps of 1, 0.7, 0.5 and then 0.3 seconds, so the overlay flash
		// begins 3.4 seconds after this one.
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.3f,0.5f),0.2f,1f);
		yield return new WaitForSeconds(1f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.7f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.5f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.3f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.3f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.3f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.3f);
		DeathExplosions.Stop();
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.5f);
		yield return new WaitForSeconds(0.3f);
		// The overlay becomes opaque in 0.25 seconds; then the static death sprite is replaced by
		// DeathAnimationObject while DeathCircle plays.
		LeanTween.alpha(WhiteDeathSpriteOverlay,1f,0.25f);
		yield return new WaitForSeconds(0.25f);
		WhiteDeathSpriteOverlay.gameObject.SetActive(false);
		DeathCircle.Play();
		DeathSpriteVisual.gameObject.SetActive(false);
		DeathAnimationObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		// Drops 1.5 units with a bounce over 0.5 seconds; the shake and pickups come 0.2 seconds
		// in.
		LeanTween.moveLocalY(this.gameObject,this.transform.localPosition.y-1.5f,0.5f).setEase(LeanTweenType.easeOutBounce);
		yield return new WaitForSeconds(0.2f);
		cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f,0.2f),0.3f,0.1f);
		// The pickups are the breakdown PickupManager returns for 475, spawned inside the
		// collider's bounds.
		DropPickUps(PickupManager.instance.GetCurrencyBreakdown(475));
		// At time scale 0.2 the scaled 0.5 second wait below lasts about 2.5 real seconds.
		Time.timeScale = 0.2f;
		LeanTween.alpha(WhiteDeathScreen,0f,0.1f);
		DeathAnimatorDefault.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		// Normal time is restored only when the level is not paused.
		if(!Level.instance.paused){
			Time.timeScale = 1f;
		}
		Player.instance.controlState = CharControlState.user;
		// LevelFinishedTrigger fires 6 seconds after control returns to the player.
		yield return new WaitForSeconds(6f);
		LevelFinishedTrigger.trigger.Touch();
	}

	/// <summary>
	/// For each entry, spawns amountToSpawn pickups at random points inside the collider's bounds
	/// at z 0. Each is launched with an impulse of x in -2..2 and y in 1..2, times its
	/// impulseFactor; a null pickup is skipped.
	/// </summary>
	void DropPickUps(PickupSetReturn[] pickupsToDrop){
		Pickup pickup;
		Vector3 forceDir = Vector3.zero;
		Vector3 randomPos = Vector3.zero;
		for ( int i = 0; i < pickupsToDrop.Length; i++ )
		{
			for ( int j = 0; j < pickupsToDrop[i].amountToSpawn; j++ )
			{
				randomPos.x = Random.Range(coll.bounds.min.x, coll.bounds.max.x);
				randomPos.y = Random.Range(coll.bounds.min.y, coll.bounds.max.y);
				randomPos.z = 0f;
				
				pickup = PickupManager.instance.AddPickupAt(pickupsToDrop[i].pickupName, randomPos);
				
				if ( pickup != null )
				{
					forceDir.x = Random.Range(-1f,1f);
					forceDir.y = Random.Range(0f,1f);
					forceDir.Normalize();
					forceDir.x = Random.Range(-2f,2f);
					forceDir.y = Random.Range(1f,2f);
					// Velocities are zeroed first, so the impulse alone sets the launch whatever
					// motion the pickup already had.
					pickup.rigidbody.velocity = Vector3.zero;
					pickup.rigidbody.angularVelocity = Vector3.zero;
					pickup.rigidbody.AddForce(forceDir * pickup.impulseFactor, ForceMode.Impulse);
				}
			}
			
		}
	}
}
