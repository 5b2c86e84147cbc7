/*
 * Drives a boss that appears when startTrigger fires and starts its behaviour coroutine. The
 * coroutine then waits until endDialog clears isStarting, and after that it dispatches once per
 * frame on curState. Walking patrols between the left and right end markers, with one pound loop
 * at the center per pass and one at each end; pounds throw rolling rocks. Punching only ends when
 * EndAction sets Walking, and falls only end when EndKnockedDown does. TakeHit deals full damage
 * only while the boss is both stunned and vulnerable, and each lost quarter of health forces a
 * fall. Zero health plays a scripted death, while the struggle-death trigger resets the fight
 * through Restart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GGNewBehaviour : Actor, IDamageable
{
    /// <summary>
    /// Waiting keeps the coroutine alive but runs no update; PoundLoop is the readying pause
    /// between pounds, and GroundPounding is the pound and its taunt.
    /// </summary>
    public enum GGState { Walking, Punching, GroundPounding, Stunned, Dead, PoundLoop, Waiting }

    public int maxHealth;
    public GGState curState;

    protected int _health;
    protected HitInfo _lastHit;
    protected int _hitsTaken;

    public event HitEventDel OnHitTaken;
    public event HealthChangedEventDel OnHealthChanged;

    public int defaultHealth { get { return maxHealth; } }
    /// <summary>
    /// The setter raises OnHealthChanged on every assignment, including the resets in Start and
    /// Restart.
    /// </summary>
    public int health { get { return _health; } set { _health = value; if (OnHealthChanged != null) OnHealthChanged(this); } }
    public HitInfo lastHit { get { return _lastHit; } }
    public int hitsTaken { get { return _hitsTaken; } }

    public Trigger startTrigger;

    public Trigger struggleDeathTrigger;

    public Transform leftEndTrans, RightEndTrans, CenterTrans;
    public float walkSpeed, attackRange;

    /// <summary>
    /// Set when the center pound loop begins and cleared at either end, so the center stop happens
    /// once per pass.
    /// </summary>
    private bool hasMiddlePounded;

    public Animation _anim;
    public tk2dSpriteAnimator _animSprite;

    public float timeForTaunt;

    /// <summary>
    /// True only during the taunt after a pound animation; a hit then stuns, and the stun keeps
    /// this flag set, so later hits deal full damage.
    /// </summary>
    public bool vulnerable;

    public float durationStun = 3;

    private float timeStunStarted;

    public string walkAnimationName, tauntAnimationName;

    Renderer rend;

    bool isWalking = false;

    public OnGGDeath deathTrigger;

    public tk2dClippedSprite lifebar;

    float timeLastPunch;

    bool goingLeft = true;
    public float timeBetweenPunches = 1;

    public Trigger endDialog;

    /// <summary>
    /// Whole quarters of maxHealth lost as of the last hit, from 0 to 4; a hit that raises it
    /// forces a fall.
    /// </summary>
    int curFraction = 0;

    /// <summary>
    /// True when the current pound loop began at the center, which makes SpawnPoundRock throw two
    /// rocks instead of one.
    /// </summary>
    bool atMiddle = false;

    public GameObject rockPrefab;

    public Transform leftRockSpawn, rightRockSpawn;

    /// <summary>
    /// Pounds done in the current loop; after the second one, PoundLoop returns to Walking.
    /// </summary>
    int curDirPound = 0;

    private bool _dying = false;

    public GameObject whiteDeathOverlay;

    public GameObject blankDeathScreen;

    public Rigidbody rigid;

    public Collider coll;

    public ParticleSystem deathBossFire;
    public ParticleSystem deathDisappearEffect;

    public AudioClip tauntHitSound;
    public AudioClip deathSound;
    public AudioClip hitSound;
    public AudioClip groundPoundSound;

    Vector3 startPos;

    public Trigger LastHitTrigger;

    /// <summary>
    /// isBehavioring stops a second BehaviourRoutine from starting, and isPounding stops
    /// PoundUpdate from starting PoundRoutine again while one is running.
    /// </summary>
    private bool isBehavioring = false, isPounding = false;

    /// <summary>
    /// Seconds of readying left before the next pound; it is reset to 1 after each pound begins.
    /// </summary>
    private float timeBeforeNextPound = 1;

    /// <summary>
    /// ////Start behaviour with delay for opening talk.
    /// </summary>
    private bool isStarting = true;


    /// <summary>
    /// The boss stays hidden until startTrigger fires, and the lifebar starts clipped to zero width
    /// so GenerateLifeBar can grow it later.
    /// </summary>
    private void Start()
    {
        startPos = transform.position;
        rend = GetComponent<Renderer>() as Renderer;
        rend.enabled = false;
        startTrigger.OnTriggerTouchChange += ActivateTriggerHandler;
        endDialog.OnTriggerTouchChange += StartBehaviourTrigger;
        struggleDeathTrigger.OnTriggerTouchChange += Restart;
        health = maxHealth;
        lifebar.gameObject.SetActive(false);
        lifebar.clipTopRight = new Vector2(0, 1);
    }

    /// <summary>
    /// Puts the boss back at its start position, facing left, at full health and in Waiting, so the
    /// loop idles until StartBehaviourTrigger sets Walking again.
    /// </summary>
    private void Restart(Trigger t)
    {
        health = maxHealth;
        transform.position = startPos;
        transform.localRotation = Quaternion.Euler(0,-180,0);
        UpdateLifebar();

        if (isBehavioring)
        {
            StopCoroutine(BehaviourRoutine());
        }
        // Forces a positive x scale so sprite mirroring does not carry over into the next attempt.
        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        curState = GGState.Waiting;
        hasMiddlePounded = false;
        isWalking = false;
        goingLeft = true;
    }

    /// <summary>
    /// Clearing isStarting releases the wait at the top of BehaviourRoutine, and Walking is the
    /// first state that loop runs.
    /// </summary>
    private void StartBehaviourTrigger(Trigger t)
    {
        lifebar.gameObject.SetActive(true);
        StartCoroutine(GenerateLifeBar());
        isStarting = false;

        curState = GGState.Walking;
    }

    /// <summary>
    /// The coroutine starts here with the entry animation but does nothing until endDialog fires.
    /// </summary>
    private void ActivateTriggerHandler(Trigger t)
    {
        rend.enabled = true;
        _anim.Play("GGEntry");

        if (!isBehavioring)
        {
            StartCoroutine(BehaviourRoutine());
        }
    }

    /// <summary>
    /// Widens the clip by deltaTime each frame, so the bar fills from 0 to 1 in about a second, for
    /// example about 60 steps of 0.0167 at 60 fps.
    /// </summary>
    private IEnumerator GenerateLifeBar()
    {
        while (lifebar.clipTopRight.x < 1)
        {
            lifebar.clipTopRight = new Vector2(lifebar.clipTopRight.x + Time.deltaTime, 1);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// /Animationevent1.
    /// </summary>
    public void StartBehaviour()
    {
    }

    public void PlayTauntHitSound()
    {
        AudioManager.PlaySound(tauntHitSound, transform);
    }

    public void PlayDeathSound()
    {
        AudioManager.PlaySound(deathSound, transform);
    }

    public void PlayGroundPoundSound()
    {
        AudioManager.PlaySound(groundPoundSound, transform);
    }

    public void HitSound()
    {
        AudioManager.PlaySound(hitSound, transform);
    }

    IEnumerator BehaviourRoutine()
    {
        Debug.Log("Starting Behavbiour");
        isBehavioring = true;
        while (isStarting)
        {
            yield return new WaitForEndOfFrame();
        }
        // The loop ends once the boss or the player reaches zero health; while _dying is set, no
        // state update runs.
        while (health > 0 && Player.instance.health > 0)
        {
            if (!_dying)
            {
                switch (curState)
                {
                    case GGState.Walking:
                        {

                            WalkUpdate();
                        }
                        break;
                    case GGState.Stunned:
                        {
                            StunUpdate();
                        }
                        break;
                    case GGState.Punching:
                        {
                            PunchUpdate();
                        }
                        break;
                    case GGState.GroundPounding:
                        {
                            PoundUpdate();
                        }
                        break;
                    case GGState.PoundLoop:
                        {
                            PoundLoop();
                        }
                        break;
                    case GGState.Waiting:
                        {
                            break;
                        }
                }
            }
            yield return new WaitForEndOfFrame();
        }
        isBehavioring = false;
        Debug.Log("Stoping Behavbiour");
    }

    /// <summary>
    /// Counts timeBeforeNextPound down while playing Ready and turning toward the player. When it
    /// expires, the boss either pounds and increments curDirPound, or goes back to Walking after
    /// two pounds. PoundRoutine returns here only when isWalking is false; at the ends isWalking is
    /// false, so the trace is 0, pound, 1, pound, 2, Walking.
    /// </summary>
    void PoundLoop()
    {
        if (timeBeforeNextPound <= 0)
        {
            if (curDirPound >= 2)
            {
                curState = GGState.Walking;
                curDirPound = 0;
                return;
            }
            curState = GGState.GroundPounding;
            curDirPound++;
            timeBeforeNextPound = 1;
        }
        else
        {
            if (!_animSprite.IsPlaying("Ready") && !_animSprite.IsPlaying("Hit"))
            {
                _animSprite.Play("Ready");
            }
            timeBeforeNextPound -= Time.deltaTime;
            // A y angle of 180 means the boss faces left. The boss turns to face right when the
            // player is to its right, and the else branch mirrors this.
            if (transform.rotation.eulerAngles.y == 180)
            {
                if (transform.position.x < Player.instance.transform.position.x)
                {
                    goingLeft = false;
                    transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
            else
            {
                if (transform.position.x > Player.instance.transform.position.x)
                {
                    goingLeft = true;
                    transform.localRotation = Quaternion.Euler(0, -180, 0);
                }
            }
        }
    }

    /// <summary>
    /// Both directions call Translate along local right; because the y rotation flips the boss,
    /// local right points toward the current heading. The checks run in order: the first center
    /// crossing, then reaching an end, then a normal walk step.
    /// </summary>
    void WalkUpdate()
    {
        if (goingLeft)
        {

            if (transform.position.x <= CenterTrans.transform.position.x && hasMiddlePounded == false)
            {
                hasMiddlePounded = true;
                atMiddle = true;
                curState = GGState.PoundLoop;
                curDirPound = 0;
                return;
            }
            else if (transform.position.x <= leftEndTrans.transform.position.x)
            {
                // At the left end the boss turns right, pounds in place, and re-arms the center
                // pound for the return pass.
                goingLeft = false;
                transform.rotation = Quaternion.Euler(0, 0, 0);
                isWalking = false;
                atMiddle = false;
                curState = GGState.PoundLoop;
                curDirPound = 0;
                hasMiddlePounded = false;
            }
            else
            {
                // A punch needs the player on the side being walked toward, at least
                // timeBetweenPunches since the last punch started, and a distance within
                // attackRange. For example, with a last punch at t=10 and a gap of 1, the earliest
                // next punch is at t=11. The step below still runs on the frame the state
                // switches.
                if (Player.instance.transform.position.x <= transform.position.x && Time.time - timeLastPunch >= timeBetweenPunches && Vector3.Distance(transform.position, Player.instance.transform.position) <= attackRange)
                {
                    // isWalking makes EndAction and PoundRoutine return to Walking afterwards.
                    isWalking = true;
                    curState = GGState.Punching;
                }
                transform.Translate(Vector3.right * walkSpeed * Time.deltaTime);
                // Walk is not restarted over a playing Hit clip, so the hit flash finishes first.
                if (!_animSprite.IsPlaying(walkAnimationName) && !_animSprite.IsPlaying("Hit"))
                {
                    _animSprite.Play(walkAnimationName);
                }
            }
        }
        else
        {
            if (transform.position.x >= CenterTrans.transform.position.x && hasMiddlePounded == false)
            {
                atMiddle = true;
                hasMiddlePounded = true;
                curState = GGState.PoundLoop;
                curDirPound = 0;
                return;
            }
            else if (transform.position.x >= RightEndTrans.transform.position.x)
            {
                goingLeft = true;
                atMiddle = false;
                transform.rotation = Quaternion.Euler(0, 180, 0);
                isWalking = false;
                curState = GGState.PoundLoop;
                curDirPound = 0;
                hasMiddlePounded = false;
            }
            else
            {
                if (Player.instance.transform.position.x >= transform.position.x && Time.time - timeLastPunch >= timeBetweenPunches && Vector3.Distance(transform.position, Player.instance.transform.position) <= attackRange)
                {
                    isWalking = true;
                    curState = GGState.Punching;
                }
                transform.Translate(Vector3.right * walkSpeed * Time.deltaTime);
                if (!_animSprite.IsPlaying(walkAnimationName) && !_animSprite.IsPlaying("Hit"))
                {
                    _animSprite.Play(walkAnimationName);
                }
            }
        }
    }

    /// <summary>
    /// Restarts GGPunch whenever it is not playing, so punches repeat until EndAction leaves this
    /// state; timeLastPunch holds the latest start time for the cooldown.
    /// </summary>
    void PunchUpdate()
    {
        if (!_anim.IsPlaying("GGPunch"))
        {
            timeLastPunch = Time.time;
            _anim.Play("GGPunch");
        }
    }

    /// <summary>
    /// When isWalking is false, the state is left unchanged.
    /// </summary>
    public void EndAction()
    {
        if (isWalking)
        {
            curState = GGState.Walking;
        }
    }

    void PoundUpdate()
    {
        if (!isPounding)
        {
            isPounding = true;
            StartCoroutine(PoundRoutine());
        }
    }

    /// <summary>
    /// At the middle, two rocks are spawned and sent apart; the rock sent at +10 is always mirrored
    /// in x, and which spawn point gets it depends on facing. At an end, a single rock leaves
    /// leftRockSpawn at -10 when the boss is right of center and at +10, mirrored, otherwise. Each
    /// rock is parented to its spawn point and its local position is zeroed, so it starts exactly
    /// there.
    /// </summary>
    public void SpawnPoundRock()
    {
        if (atMiddle)
        {
            if (Mathf.RoundToInt(transform.localRotation.eulerAngles.y) == 180)
            {
                GameObject newRock = (GameObject)Instantiate(rockPrefab, leftRockSpawn.position, Quaternion.identity);
                newRock.SetActive(true);
                newRock.GetComponent<RollingRockObject>().gg = this;
                newRock.transform.SetParent(leftRockSpawn);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(-10);
                newRock = (GameObject)Instantiate(rockPrefab, rightRockSpawn.position, Quaternion.identity);
                newRock.transform.SetParent(rightRockSpawn);
                newRock.transform.localScale = new Vector3(-newRock.transform.localScale.x, newRock.transform.localScale.y, newRock.transform.localScale.z);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(10);
            }
            else
            {
                GameObject newRock = (GameObject)Instantiate(rockPrefab, leftRockSpawn.position, Quaternion.identity);
                newRock.SetActive(true);
                newRock.GetComponent<RollingRockObject>().gg = this;
                newRock.transform.SetParent(leftRockSpawn);
                newRock.transform.localScale = new Vector3(-newRock.transform.localScale.x, newRock.transform.localScale.y, newRock.transform.localScale.z);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(10);
                newRock = (GameObject)Instantiate(rockPrefab, rightRockSpawn.position, Quaternion.identity);
                newRock.transform.SetParent(rightRockSpawn);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(-10);
            }
            
            
        }
        else
        {
            if (transform.position.x > CenterTrans.position.x)
            {
                GameObject newRock = (GameObject)Instantiate(rockPrefab, leftRockSpawn.position, Quaternion.identity);
                newRock.SetActive(true);
                newRock.GetComponent<RollingRockObject>().gg = this;
                newRock.transform.SetParent(leftRockSpawn);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(-10);
            }
            else
            {
                GameObject newRock = (GameObject)Instantiate(rockPrefab, leftRockSpawn.position, Quaternion.identity);
                newRock.SetActive(true);
                newRock.GetComponent<RollingRockObject>().gg = this;
                newRock.transform.SetParent(leftRockSpawn);
                newRock.transform.localScale = new Vector3(-newRock.transform.localScale.x, newRock.transform.localScale.y, newRock.transform.localScale.z);
                newRock.transform.localPosition = Vector3.zero;
                newRock.GetComponent<RollingRockObject>().SendRock(10);
            }
        }
    }

    /// <summary>
    /// Keeps the boss invulnerable for the whole GGGroundPound clip. It then opens up to two taunt
    /// windows of timeForTaunt each, with a taunt sound 0.33 s into each. With timeForTaunt at 1,
    /// the boss can be stunned for about 2 s after the pound. A hit that sets Stunned ends the
    /// windows early.
    /// </summary>
    IEnumerator PoundRoutine()
    {
        float timer = Time.time;
        vulnerable = false;
        _anim.Play("GGGroundPound");
        while (_anim.IsPlaying("GGGroundPound"))
        {
            yield return new WaitForEndOfFrame();
        }
        vulnerable = true;
        timer = Time.time;
        bool hasSounded = false;
        if (curState == GGState.GroundPounding)
        {
            _animSprite.Play(tauntAnimationName);
        }
        while ((Time.time - timer) < timeForTaunt && curState == GGState.GroundPounding)
        {
            if ((Time.time - timer) >= 0.33f && hasSounded == false)
            {
                hasSounded = true;
                PlayTauntHitSound();
            }
            if (curState != GGState.GroundPounding)
            {
                StopCoroutine(PoundRoutine());
            }
            yield return new WaitForEndOfFrame();
        }
        hasSounded = false;
        timer = Time.time;
        if (curState == GGState.GroundPounding)
        {
            _animSprite.Play(tauntAnimationName);
        }
        while ((Time.time - timer) < timeForTaunt && curState == GGState.GroundPounding)
        {
            if ((Time.time - timer) >= 0.33f && hasSounded == false)
            {
                hasSounded = true;
                PlayTauntHitSound();
            }
            if (curState != GGState.GroundPounding)
            {
                StopCoroutine(PoundRoutine());
            }
            yield return new WaitForEndOfFrame();
        }
        hasSounded = false;
        timer = Time.time;
        // isPounding is cleared on every exit so that the next PoundUpdate can start a new pound.
        isPounding = false;
        if (curState == GGState.GroundPounding)
        {

            // This only runs if the pound was not interrupted; a stun leaves vulnerable set.
            vulnerable = false;
            if (isWalking)
            {
                curState = GGState.Walking;
            }
            else
            {
                curState = GGState.PoundLoop;
            }
        }
    }

    void StunUpdate()
    {
        // durationStun counts from timeStunStarted, set by a hit during the taunt or by a quarter-health fall.
        if (Time.time - timeStunStarted >= durationStun)
        {
            curState = GGState.Walking;
        }
        else
        {
            // Stun is only started when no clip is playing at all, so a running Hit or other clip
            // finishes first.
            if (!_animSprite.IsPlaying("Stun") && !_animSprite.Playing)
            {
                _animSprite.Play("Stun");

            }
        }
    }

    /// <summary>
    /// /Animationevent
    /// </summary>
    public void EndKnockedDown()
    {
        // Clears the pound flags so the next pound can start, then resumes walking.
        curState = GGState.Walking;
        isWalking = true;
        isPounding = false;
        vulnerable = false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.3f);
        Gizmos.DrawSphere(transform.position, attackRange);
    }

    /// <summary>
    /// Sets the clip width to the share of health left, for example 750 of 1000 gives 0.75.
    /// </summary>
    void UpdateLifebar()
    {
        lifebar.clipTopRight = new Vector2((float)health / (float)maxHealth, 1);
    }



    /// <summary>
    /// The pound check comes first, so the hit that interrupts a taunt already deals full damage.
    /// Any other hit deals 20% of its damage, floored, so 12 becomes 2 and 4 becomes 0. Then
    /// healthFraction = floor(4 × lost share): with max 100 and health 74, 4 × 0.26 = 1.04 gives 1,
    /// and if curFraction was 0 a fall follows.
    /// </summary>
    public virtual void TakeHit(HitInfo info)
    {
        if (_dying)
        {
            return;
        }

        if (isPounding && vulnerable && curState == GGState.GroundPounding)
        {
            curState = GGState.Stunned;
            _animSprite.Play("Stun");
            timeStunStarted = Time.time;
        }

        if (curState == GGState.Stunned && vulnerable)
        {
            health -= info.damage;

        }
        else
        {
            health -= Mathf.FloorToInt((float)info.damage * 0.2f);
        }
        UpdateLifebar();
        float healthFraction = (1 - ((float)(float)health / (float)(float)maxHealth));
        healthFraction = 4 * healthFraction;
        healthFraction = Mathf.FloorToInt(healthFraction);
        // Starts the death sequence once, and setting _dying makes every later hit return at the
        // top.
        if (health <= 0 && !_dying)
        {
            StartCoroutine(DeathAnimation());
            LastHitTrigger.Touch();
            _dying = true;
            return;
        }
        else if (healthFraction > curFraction)
        {
            // The stun timer only restarts if the boss was not already stunned, so a fall during a
            // taunt stun does not extend it. Clearing vulnerable makes hits during the fall deal
            // reduced damage.
            if (curState != GGState.Stunned)
            {
                timeStunStarted = Time.time;
            }
            curState = GGState.Stunned;
            vulnerable = false;
            _anim.Play("GGFall");

        }
        else
        {
            // The hit flash and sound are skipped while punching or pounding so those animations
            // are not cut.
            if (curState != GGState.Punching && curState != GGState.GroundPounding)
            {
                _animSprite.Play("Hit");
                HitSound();
            }
        }
        curFraction = (int)healthFraction;
    }


    /// <summary>
    /// Fades in blankDeathScreen, freezes the boss on a hit sprite, takes player control and
    /// disables physics. It then pulses the camera and scale at gaps of 1, 0.7, 0.5, 0.3, 0.3 and
    /// 0.3 s, followed by the white overlay. After about 3.5 s the boss vanishes, player control
    /// returns, and deathTrigger fires.
    /// </summary>
    IEnumerator DeathAnimation()
    {
        LeanTween.alpha(blankDeathScreen, 1, 3);
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + 1, 4);
        lifebar.gameObject.SetActive(false);
        _animSprite.Stop();
        _animSprite.Sprite.SetSprite("hit_06");
        deathBossFire.Play();
        Player.instance.controlState = CharControlState.manual;
        rigid.useGravity = false;
        coll.enabled = false;
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.3f, 0.5f), 0.2f, 1f);
        LeanTween.scale(gameObject, Vector3.one * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(1);
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
        LeanTween.scale(gameObject, Vector3.one * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.7f);
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
        LeanTween.scale(gameObject, Vector3.one * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.5f);
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
        LeanTween.scale(gameObject, Vector3.right * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.3f);
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
        LeanTween.scale(gameObject, Vector3.one * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.3f);
        cameraEffectAdditions.Instance.shakeCamera(new Vector2(0.1f, 0.2f), 0.3f, 0.5f);
        LeanTween.scale(gameObject, Vector3.up * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.3f);
        LeanTween.alpha(whiteDeathOverlay, 1, 0.5f);
        LeanTween.scale(gameObject, Vector3.one * 0.04f, 0.2f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.4f);
        deathDisappearEffect.Play();
        deathBossFire.Stop();
        _animSprite.Sprite.CachedRenderer.enabled = false;
        whiteDeathOverlay.gameObject.SetActive(false);
        LeanTween.alpha(blankDeathScreen, 0, 0.4f);
        Player.instance.controlState = CharControlState.user;
        deathTrigger.IsDead();
    }
}
