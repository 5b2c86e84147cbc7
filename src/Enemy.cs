/*
 * An enemy character run by prioritized goals that are copied from its GoalComponents at start.
 * Update keeps the active goal running while it is valid, then lets any higher-priority valid goal
 * replace it, then runs the base character update. Incoming hits can make it bouncy, send it into
 * a block, or chain onto other enemies it collides with while in a hit or dead state. On death it
 * drops currency and health pickups, and it reports path node contacts to listeners.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Enemy : Character, IPathAgent, IStimulusAgent {
    //instance fields
    protected Goal _activeGoal;
    protected Goal oldGoal;
    protected int _currentGoalState;
    protected int _previousGoalState;

    protected List<Goal> goals = new List<Goal>();
    /// <summary>
    /// Filled from the priority-sorted list, so each list is in descending priority and GetGoal
    /// returns its highest-priority entry.
    /// </summary>
    protected Dictionary<int, List<Goal>> goalStateMap = new Dictionary<int, List<Goal>>();

    protected bool _bouncy;
    protected int _bouncyHits;
    /// <summary>
    /// Once bouncyHits reaches this value, AddBouncyHit stops adding bounce to the hit, and Update
    /// is allowed to clear bouncy.
    /// </summary>
    public int maxBouncyHits = 2;

    public PhysicMaterial physMaterialBouncy;

    /// <summary>
    /// Compared with Random.Range(0, 1) using &lt;=, so 1.0 passes the roll every time and 0 passes
    /// only on an exact zero roll.
    /// </summary>
    public float chanceToBlock = 1.0f;
    [HideInInspector]
    public float blockStartTime = -1.0f;
    public float blockTime = 1.0f;

    public bool smashImmune;

    [HideInInspector]
    public bool instantDeathDelay;
    [HideInInspector]
    public float instantDeathDelayStart;
    [HideInInspector]
    public float instantDeathDelayTime;

    [HideInInspector]
    public bool killedByInstantDeath;

    [HideInInspector]
    public int launched;

    public int healthDropAmount = 20;

    public float currencyFactor = 1.0f;

    public int bossMoneyDrop;
    protected PathNode _lastNode;
    protected PathNode _currentNode;
    //properties
    public Goal activeGoal {
        get {
            return _activeGoal;
        }
        set {
            _activeGoal = value;
        }
    }
    public int currentGoalState {
        get {
            return _currentGoalState;
        }
    }
    public int previousGoalState {
        get {
            return _previousGoalState;
        }
    }
    public bool bouncy {
        get {
            return _bouncy;
        }
        set {
            // The collider's material is swapped only when the value changes, so repeated sets
            // cost nothing.
            if (bouncy != value) {
                _bouncy = value;

                if (value) //enable
                    collider.material = physMaterialBouncy;
                else //disable
                    collider.material = physMaterialStandard;
            }
        }
    }
    public int bouncyHits {
        get {
            return _bouncyHits;
        }
        set {
            _bouncyHits = value;
        }
    }
    public PathNode lastNode {
        get {
            return _lastNode;
        }
    }
    public PathNode currentNode {
        get {
            return _currentNode;
        }
    }

    public PathNode closestNode {
        get {
            return PathManager.ClosestNodeToPoint(transform.position);
        }
    }

    public PathNode closestNodeInSight {
        get {
            // Searches from the collider's bounds center rather than the transform position.
            return PathManager.ClosestNodeToPoint(collider.bounds.center, int.MinValue);
        }
    }

    //events
    public event NodeTouchDelegate OnNodeTouched;
    public event NodeTouchDelegate OnNodeUnTouched;

    //methods
    public override void OnStart() {
        base.OnStart();
        bouncy = false;
        // Assigned directly because _bouncy starts false, so the setter call above sees no change
        // and leaves the material alone.
        collider.material = physMaterialStandard;

        SetControlState(CharControlState.auto);

        targetObject = null;

        bouncyHits = 0;

        overlapLayer = LayerMask.NameToLayer("EnemyOverlap");
        deadOverlapLayer = LayerMask.NameToLayer(deadOverlapLayerName);

        //get goals
        List<GoalComponent> getGoals = new List<GoalComponent>(GetComponents<GoalComponent>());

        //for now, sort on priority
        getGoals.Sort(SortGoal);

        foreach (GoalComponent getGoal in getGoals) {
            // Each goal is copied for this enemy. The components are then destroyed below, so
            // afterwards goals exist only in goals and goalStateMap.
            Goal goalCopy = getGoal.GetGoalObjectCopy(this);
            
            goals.Add(goalCopy);
            if (!goalStateMap.ContainsKey(goalCopy.goalStateMask))
                goalStateMap.Add(goalCopy.goalStateMask, new List<Goal>());
            goalStateMap[goalCopy.goalStateMask].Add(goalCopy);
        }

        for (int i = getGoals.Count - 1; i >= 0; i--)
            Destroy(getGoals[i]);
        getGoals.Clear();
    }

    public override void Spawn() {
        base.Spawn();
        locked = false;
        canBreakEnvironment = true;
        launched = 0;


        _currentNode = null;
        _lastNode = null;

        // Clearing both goal states before FinishActiveGoal leaves the enemy at state 0 after a
        // respawn. FinishActiveGoal copies 0 into the previous state.
        _previousGoalState = 0;
        _currentGoalState = 0;
        if (activeGoal != null)
            FinishActiveGoal();
        FollowPath goal = GetGoal<FollowPath>(GoalState.followPath);
        // Dropping the follow-path goal's path means a respawned enemy does not resume its old
        // route.
        if (goal != null && goal.path != null) {
            goal.path = null;
        }
    }

    public override void GroundCheck() {
        base.GroundCheck();

        //overlap layer?
        if (doOverlapLayer && hitChar && !bouncy)
            gameObject.layer = overlapLayer;
    }

    protected override void CheckSpecialPause() {
        base.CheckSpecialPause();
        // Game over, dialog pauses and task completion all end the active goal, so no goal keeps
        // acting during them.
        if (Level.instance.isGameoverByLive || Level.dialogPaused || Level.instance.isTaskComplete) {
            if (activeGoal != null)
                FinishActiveGoal();
        }
    }

    public override void Update() {
        //update goal from goal state
        if (activeGoal != null) {
            if (activeGoal.GoalStillValid())
                activeGoal.Update();
            else
                FinishActiveGoal();
        }
        // Goals are scanned from highest priority down. Reaching the goal whose mask overlaps the
        // current goal state stops the scan, because everything after it ranks lower. A valid,
        // enabled goal found earlier preempts the active one: that goal is finished, the new
        // goal's mask becomes the current state, and the new goal is started.
        foreach (Goal goal in goals) {
            if (goal.on) {
                if (Masks.MaskContainsAny(goal.goalStateMask, currentGoalState))
                    break;
                if (goal.GoalIsValid() && 
                    !Masks.MaskContainsAny(goal.goalStateMask, currentGoalState)) {
                    FinishActiveGoal();
                    _currentGoalState = goal.goalStateMask;
                    activeGoal = goal;
                    activeGoal.Start();
                    break;
                }
                
            }
        }

        base.Update();

        // Finishing the level task sets every enemy's health to zero each frame.
        if (Level.instance.isTaskComplete) {
            health = 0;
        }

        if (grounded)
            launched = 0;

        //bouncy check
        if (!hitTaken || Masks.MaskContainsAny(currentStateMask, CharState.dead)
            || bouncyHits >= maxBouncyHits) {
            if (!Masks.MaskContainsAny(currentStateMask, CharState.run))
                bouncy = false;
        }

        //check block
        if (blockStartTime >= 0.0f && Time.time - blockStartTime >= blockTime) {
            //finish the block =]
            if (activeAbility != null && activeAbility is Block)
                FinishActiveAbil();
        }

        //course death
        if (instantDeathDelay && instantDeathDelayStart + instantDeathDelayTime <= Time.time) {
            Debug.Log(instantDeathDelayStart + instantDeathDelayTime + " " + Time.time);
            instantDeathDelay = false;
            health = 0;
        }
    }

    public override void FixedUpdate() {
        //die + set invincible layer --> # if statemachine changes to something else again, bad!
        if (gameObject.layer == defaultLayer && Masks.MaskContainsAny(currentStateMask, CharState.dead)) {
            locked = false;
            SetCol(LayerMask.NameToLayer(deadOverlapLayerName));
        }

        //reset overlap layer --> only if recovered!
        if (gameObject.layer == overlapLayer || gameObject.layer == deadOverlapLayer) {
            // The enemy leaves either overlap layer only when it is not held and is out of the
            // damage, bounce, grab and dead states.
            if (!isHeld && !Masks.MaskContainsAny(currentStateMask,
                (CharState)(CharState.damage | CharState.bounce | CharState.grab | CharState.dead))) 
                SetCol(defaultLayer);
        }

        base.FixedUpdate();
    }

    public override void DeSpawn() {
        base.DeSpawn();
        // On despawn the player stops targeting this enemy and the camera drops it as a secondary
        // focus.
        if (Player.instance.targetObject == this)
            Player.instance.SetTarget(null);
        Level.instance.camController.ForceRemoveSecondaryFocus(gameObject);
    }

    public override void OnDeath() {
        // isDead makes the drops, kill count and stats happen once, however often OnDeath is
        // called.
        if (!isDead) {
            base.OnDeath();
            isDead = true;

            //disable bouncy
            bouncy = false;

            //drop pickups
            //get currency ammount from ComboCounter
            int currencyToDrop = CombatManager.instance.GetCurrencyReward(
                Player.instance.comboCounter.comboLevel);
            //add factor
            currencyToDrop = (int)Mathf.Round(currencyToDrop * currencyFactor);
            if (isBoss)
                currencyToDrop = bossMoneyDrop;

            {
                PickupSetReturn[] pickupsToDrop = PickupManager.instance.GetCurrencyBreakdown(
                    currencyToDrop);
                DropPickUps(pickupsToDrop);
            }
            {
                PickupSetReturn[] pickupsToDrop = PickupManager.instance.GetHealthBreakdown(
                    healthDropAmount);
                DropPickUps(pickupsToDrop);
            }

            //progress checker
            SaveManager.incKills();
            if (Level.currentLevelNum != 0)
                SteamManager.StatsAndAchievements.TotalDodocoDefeated++;
            //after dying
            killedByInstantDeath = false;

            //inc damage point
            if (Player.instance.comboCounter != null)
                Player.instance.comboCounter.IncDamgePoint((int)damageMeterType, true);
        }
    }

    void DropPickUps(PickupSetReturn[] pickupsToDrop) {
        Pickup p;
        Vector3 force = Vector3.zero;
        Vector3 pos = Vector3.zero;
        // Each pickup spawns at a random point inside the collider's bounds with z set to 0. It is
        // thrown along the last hit's force when the player dealt that hit without an instant
        // death, and otherwise in a random upward direction. Non-boss pickups get a normalized
        // push and fade after 10 seconds over 5. For a boss, the force is overwritten after
        // normalizing with x in [-2, 2] and y in [1, 2], so its length varies.
        for (int i = 0; i < pickupsToDrop.Length; i++) {
            for (int j = 0; j < pickupsToDrop[i].amountToSpawn; j++) {
                //random pos
                pos.x = Random.Range(collider.bounds.min.x, collider.bounds.max.x);
                pos.y = Random.Range(collider.bounds.min.y, collider.bounds.max.y);
                pos.z = 0.0f;
                p = PickupManager.instance.AddPickupAt(
                    pickupsToDrop[i].pickupName,
                    pos);
                
                if (p != null) {
                    //generate random direction
                    if (!killedByInstantDeath && lastHit != null && lastHit.attacker is Player) {
                        force.x = lastHit.forceVect.x;
                        force.y = lastHit.forceVect.y;
                    }
                    else {
                        force.x = Random.Range(-1.0f, 1.0f);
                        force.y = Random.Range(0.0f, 1.0f);
                    }
                    if (!isBoss) {
                        p.timeToFade = 10.0f;
                        p.fadeDuration = 5.0f;

                        force.Normalize();
                        p.rigidbody.velocity = Vector3.zero;
                        p.rigidbody.angularVelocity = Vector3.zero;
                        p.rigidbody.AddForce(force * p.impulseFactor, ForceMode.Impulse);
                    }
                    else {
                        force.Normalize();
                        force.x = Random.Range(-2.0f, 2.0f);
                        force.y = Random.Range(1.0f, 2.0f);
                        p.rigidbody.velocity = Vector3.zero;
                        p.rigidbody.angularVelocity = Vector3.zero;
                        p.rigidbody.AddForce(force * p.impulseFactor, ForceMode.Impulse);
                    }
                }
            }
        }
    }

    public override void AttackIncoming(Actor attacker, float timeUntilHit) {
        base.AttackIncoming(attacker, timeUntilHit);
        // The block roll succeeds only if the enemy is not held, is not grabbed, bouncing, damaged
        // or stunned, and can use a block. Ending the active ability makes the queued block start
        // next. An attack marked autoGuard is left running.
        if (Random.Range(0.0f, 1.0f) <= chanceToBlock && !isHeld &&
            !Masks.MaskContainsAny(currentStateMask, (CharState)(CharState.grab |
            CharState.bounce | CharState.damage | CharState.stun)) &&
            Masks.MaskContainsAny(abilValidMask, CharState.block)) {

            //not doing an attack or attack not autoguard
            if (!(activeAbility is Attack && ((Attack)activeAbility).autoGuard)) {
                nextAbilStateMask = (int)CharState.block;

                FinishActiveAbil();
            }
        }
    }
    public override void TakeHit(HitInfo info) {
        // With enemyInvincibility set, the hit is ignored entirely. A bounce hit on a living enemy
        // that is not stun-immune starts a fresh bouncy run, resetting bouncyHits to 0 if it was
        // not bouncy.
        if (!enemyInvincibility) {
            if (!Masks.MaskContainsAny(currentStateMask, CharState.dead) &&
                Masks.MaskContainsAny(info.hitEffectMask, HitEffect.bounce) && !stunImmune) {
                if (!bouncy)
                    bouncyHits = 0;
                bouncy = true;
            }
            //cancel ability if not executing a "hit"
            //or auto guarding
            //! (state is attack and autoGuard = true)
            if (!Masks.MaskContainsAny(currentStateMask, (CharState)(CharState.attack | CharState.bounce |
                CharState.damage | CharState.diveCancel | CharState.stun)) && !HaveAutoGuard())
                FinishActiveAbil();

            //add to camera focus
            if (Masks.MaskContainsAny(info.hitEffectMask, HitEffect.smash) && 
                !Masks.MaskContainsAny(currentStateMask, CharState.dead) && 
                info.attacker == Player.instance) 
                Level.instance.camController.AddSecondaryFocus(gameObject);

            // The first launch since landing deals damage and later launches deal none. The ground
            // check in Update resets the count.
            if (Masks.MaskContainsAny(info.hitEffectMask, HitEffect.launch)) {
                launched++;
                if (launched > 1)
                    info.damage = 0;
            }

            base.TakeHit(info);
        }
    }

    public void TakeHitBreakable(Vector3 velocity, int damage) {
        // Health is clamped to the range 0 to defaultHealth. With 30 health and 50 damage the
        // result is 0, not -20.
        health = Mathf.Clamp(health - damage, 0, defaultHealth);
        AddForce(ForceMode.Impulse, velocity, new Vector3(4, 4, 4));
    }

    /// <summary>
    /// Builds a zero-damage, zero-force hit from the last hit's effects. While bouncyHits is below
    /// maxBouncyHits the hit adds bounce and stun; once it reaches the limit, forceBounce is
    /// removed and only stun is added. With the default of 2, the first call bounces and the second
    /// does not. The hit counts toward the player's combo.
    /// </summary>
    public void AddBouncyHit(GameObject otherObject, Vector3 point, Vector3 norm) {
        bouncyHits++;

        //create info
        HitInfo info = new HitInfo();
        info.attacker = otherObject.GetComponent<Actor>();
        info.victim = this;

        info.attackAbil = null;
        if (bouncyHits < maxBouncyHits) {
            info.hitEffectMask = lastHit.hitEffectMask | (int)HitEffect.bounce | (int)HitEffect.stun;
        }
        else {
            info.hitEffectMask = (lastHit.hitEffectMask & (~(int)HitEffect.forceBounce)) | (int)HitEffect.stun;
        }
        info.hitOtherEffectMask = lastHit.hitOtherEffectMask;
        info.forceVect = Vector3.zero;
        info.forceMode = ForceMode.Impulse;
        info.damage = 0;
        info.buildsCombo = true;

        info.hitPoint = point;
        info.time = Time.time;
        TakeHit(info);
        Player.instance.comboCounter.AddHit(ref info);
    }

    protected override void OnCollisionEnter(Collision col) {
        base.OnCollisionEnter(col);
        GameObject other = col.gameObject;

        //get normal
        Vector3 normal;

        // contactPts is looked up by the colliding object; when it has no entry the normal is zero
        // and the facing check below cannot pass.
        if (contactPts.ContainsKey(col.gameObject))
            normal = contactPts[col.gameObject].normal;
        else normal = Vector3.zero;

        //check bounce
        if (bouncy && other != Player.instance.gameObject && other.tag != "Character") {
            // A bouncy enemy striking a non-character surface head-on turns to face away from the
            // surface.
            if (Vector3.Dot(normal, col.relativeVelocity.normalized) > 0.25f) {
                if (facing == CharFacing.left && normal.x < 0.0f) {
                    facing = CharFacing.right;
                }
                else if (facing == CharFacing.right && normal.x > 0.0f) {
                    facing = CharFacing.left;
                }
            }
        }

        //if hit and object has character tag, hit it
        if (activeAbility != null) {
            // While in a hit, an enemy that touches another enemy passes part of its last hit on
            // to it. This happens only inside the hit ability's hitOtherTime window, only if the
            // last hit allows hitting enemies, and only once per enemy per hit.
            if (Masks.MaskContainsAny(activeAbility.charStates, CharState.hit)) {
                Hit hit = activeAbility as Hit;
                if (other.tag == "Character") {
                    Enemy o = other.GetComponent<Enemy>();
                    if (o != null && spriteAnimator.TotalElapsedTime <= hit.hitOtherTime &&
                        Masks.MaskContainsAny(lastHit.hitOtherEffectMask, HitOtherEffect.hitEnemies)) {

                        //create hit
                        if (!hit.HitBeenAppliedTo(o)) {
                            HitInfo hitOther = new HitInfo();

                            hitOther.attacker = this;
                            hitOther.attackAbil = lastHit.attackAbil;
                            if (Masks.MaskContainsAny(lastHit.hitOtherEffectMask, HitOtherEffect.stunEnemies)) {
                                // With stunEnemies, the passed hit deals 75% damage and 75% force
                                // with bounce and stun, so 20 damage becomes 15. Otherwise it
                                // deals 50% damage and 80% force and keeps the last hit's effects
                                // minus forceBounce, plus bounce, so 20 becomes 10.
                                hitOther.damage = (int)(lastHit.damage * 0.75f);
                                hitOther.hitEffectMask = (int)(HitEffect.bounce | HitEffect.stun);
                                hitOther.forceMode = ForceMode.Impulse;
                                hitOther.forceVect = lastHit.forceVect * 0.75f;
                            } else {
                                hitOther.damage = (int)(lastHit.damage * 0.5f);
                                hitOther.hitEffectMask = (lastHit.hitEffectMask & (~(int)HitEffect.forceBounce)) | (int)HitEffect.bounce;
                                hitOther.forceMode = ForceMode.Impulse;
                                hitOther.forceVect = lastHit.forceVect * 0.8f;
                            }
                            hitOther.time = Time.time;
                            hitOther.victim = o;
                            hitOther.buildsCombo = true;
                            o.canBreakEnvironment = canBreakEnvironment;

                            o.locked = false;
                            o.TakeHit(hitOther);

                            //notify player death attack was successful
                            Player.instance.AttackEvent(ref hitOther);

                            //check to launch this
                            if (Masks.MaskContainsAny(lastHit.hitOtherEffectMask, HitOtherEffect.ricochetOffEnemies)) {
                                // The ricochet reverses and halves the x force and adds 65% of x
                                // to y. A last force of (10, 2, 0) becomes (-5, 8.5, 0). Without
                                // the ricochet effect, the enemy only gets a quarter of the last
                                // force as a push.
                                bouncyHits++;
                                Vector3 forceVect = new Vector3(lastHit.forceVect.x * -0.5f,
                                    lastHit.forceVect.y + lastHit.forceVect.x * 0.65f,
                                    lastHit.forceVect.z);
                                
                                HitInfo info = new HitInfo();
                                info.attacker = o;
                                info.victim = this;
                                info.time = Time.time;

                                info.hitEffectMask = (lastHit.hitEffectMask & (~(int)HitEffect.forceBounce)) | (int)HitEffect.bounce;
                                info.buildsCombo = false;
                                info.attackAbil = null;
                                info.forceVect = forceVect;
                                info.forceMode = ForceMode.Impulse;
                                clearVelFirst = true;
                                TakeHit(info);
                            } else {
                                AddForce(ForceMode.Impulse, lastHit.forceVect * 0.25f);
                            }

                            hit.ApplyHitTo(o);
                        }
                    }
                }
                // The sound and collide time update on every collision during a hit, not only when
                // another enemy is struck.
                hit.PlayHitObjectSound();
                hit.lastCollideTime = Time.time;
            } else if (Masks.MaskContainsAny(activeAbility.charStates, CharState.dead)) {
                // A dead enemy passes a hit on only when its last hit carried stunEnemies or
                // ricochetOffEnemies. It always uses the 75% stun variant, and there is no
                // per-enemy once-only check.
                if (other.tag == "Character") {
                    Enemy o = other.GetComponent<Enemy>();
                    if (o != null && lastHit != null && 
                        Masks.MaskContainsAny(lastHit.hitOtherEffectMask, 
                            (HitOtherEffect)(HitOtherEffect.stunEnemies | HitOtherEffect.ricochetOffEnemies))) {

                        //create hit
                        HitInfo hitOther = new HitInfo();

                        hitOther.attacker = this;
                        hitOther.attackAbil = lastHit.attackAbil;
                        hitOther.damage = (int)(lastHit.damage * 0.75f);
                        hitOther.hitEffectMask = (int)(HitEffect.bounce | HitEffect.stun);
                        hitOther.forceMode = ForceMode.Impulse;
                        hitOther.forceVect = lastHit.forceVect * 0.75f;
                        hitOther.time = Time.time;
                        hitOther.victim = o;
                        hitOther.buildsCombo = true;
                        o.canBreakEnvironment = canBreakEnvironment;

                        o.locked = false;
                        o.TakeHit(hitOther);

                        //notify player death attack was successful
                        Player.instance.AttackEvent(ref hitOther);

                        //check to launch this
                        if (Masks.MaskContainsAny(lastHit.hitOtherEffectMask, HitOtherEffect.ricochetOffEnemies)) {
                            bouncyHits++;
                            Vector3 forceVect = new Vector3(lastHit.forceVect.x * -0.5f,
                                lastHit.forceVect.y + lastHit.forceVect.x * 0.65f,
                                lastHit.forceVect.z);
                            
                            HitInfo info = new HitInfo();
                            info.attacker = o;
                            info.victim = this;
                            info.time = Time.time;

                            info.hitEffectMask = (lastHit.hitEffectMask & (~(int)HitEffect.forceBounce)) | (int)HitEffect.bounce;
                            info.buildsCombo = false;
                            info.attackAbil = null;
                            info.forceVect = forceVect;
                            info.forceMode = ForceMode.Impulse;
                            clearVelFirst = true;
                            TakeHit(info);
                        } else {
                            AddForce(ForceMode.Impulse, lastHit.forceVect * 0.25f);
                        }
                    }
                }
            }
        }
    }

    protected override void OnCollisionExit(Collision col) {
        base.OnCollisionExit(col);
        //no force if both hit
        Enemy other = col.gameObject.GetComponent<Enemy>();
        // When the two enemies separate, this enemy's motion is zeroed unless the other enemy is
        // in a hit and this enemy's last hit carried bounce, launch or stun.
        if (other != null && lastHit != null) {
            if (!Masks.MaskContainsAny(other.currentStateMask, CharState.hit) ||
                !Masks.MaskContainsAny(lastHit.hitEffectMask,
                    (HitEffect)(HitEffect.bounce | HitEffect.launch | HitEffect.stun))) {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }
    }

    public override bool CheckAbilIntent(Ability abil) {
        // Matches abil.charStates exactly, so an ability spanning several states falls through to
        // true. Most listed states need a queued request and no putty spawning. A grab can also
        // continue from a previous grab. A boss launches only while spawning putties. A jump needs
        // a hit taken.
        switch (abil.charStates) {
            case (int)CharState.attack:
            case (int)CharState.dive:
            case (int)CharState.taunt:
            case (int)CharState.fly:
            case (int)CharState.block:
            case (int)CharState.charge:
            case (int)CharState.carry:
            case (int)CharState.talk:
            case (int)CharState.read:
            case (int)CharState.throwHeld:
            case (int)CharState.reaction:
            case (int)CharState.run:
                return Masks.MaskContainsAny(nextAbilStateMask, abil.charStates) &&
                    !isSpawningPutties;
            case (int)CharState.grab:
                return Masks.MaskContainsAny(previousStateMask, CharState.grab) ||
                    Masks.MaskContainsAny(nextAbilStateMask, abil.charStates);
            case (int)CharState.launch:
                if (isBoss)
                    return isSpawningPutties;
                return Masks.MaskContainsAny(nextAbilStateMask, abil.charStates);
            case (int)CharState.jump:
                return hitTaken && !isSpawningPutties;
        }
        return true;
    }

    public virtual void FinishActiveGoal() {
        // activeGoal is cleared before Finish is called, so code run by Finish sees no active
        // goal.
        oldGoal = activeGoal;
        activeGoal = null;
        if (oldGoal != null) {
            oldGoal.Finish();
        }
        _previousGoalState = _currentGoalState;
        _currentGoalState = 0;
    }

    /// <summary>
    /// Returning 1 when x ranks lower puts higher priorities first. Null entries compare as equal.
    /// </summary>
    int SortGoal(GoalComponent x, GoalComponent y) {
        if (x == null || y == null) return 0;
        else if (x.priority < y.priority) return 1;
        else if (x.priority > y.priority) return -1;
        else return 0;
    }

    public int GetNumGoalsByType<T>() where T : Goal {
        int count = 0;
        foreach (Goal goal in goals) {
            if (goal is T)
                count++;
        }
        return count;
    }

    public T GetGoalByType<T>() where T : Goal {
        foreach (Goal goal in goals) {
            if (goal is T)
                return goal as T;
        }
        return null;
    }

    public T[] GetGoalsByType<T>() where T : Goal {
        // The first pass counts matches so the array is sized exactly. The second pass fills it in
        // list order.
        T[] ret = new T[GetNumGoalsByType<T>()];

        int incr = 0;
        foreach (Goal goal in goals) {
            if (goal is T) {
                ret[incr] = goal as T;
                incr++;
            }
        }
        return ret;
    }

    public T GetGoal<T>(GoalState goalStates) where T : Goal {
        // The key must equal the whole mask exactly. A goal stored under a combined mask is not
        // found by one of its single states.
        if (!goalStateMap.ContainsKey((int)goalStates))
            return null;
        return goalStateMap[(int)goalStates][0] as T;
    }

    public int validStimulusTypes {
        get {
            Reaction reaction = GetAbility<Reaction>(CharState.reaction);
            // Returns 0 when the enemy has no Reaction ability.
            return reaction != null ? reaction.validStimulusTypes : 0;
        }
    }

    /// <summary>
    /// Queues the reaction and ends the current ability so it starts next; a locked enemy (hit,
    /// stunned, dead or held) does not react.
    /// </summary>
    public void RecieveStimulus(ref Stimulus s) {
        if (Masks.MaskContainsAny(currentStateMask, CharState.hardLockState))
            return;
        // The OR keeps any states already queued alongside the reaction.
        nextAbilStateMask |= (int)CharState.reaction;
        FinishActiveAbil();
    }

    public void NodeTouched(PathNode node) {
        _currentNode = node;
        if (OnNodeTouched != null)
            OnNodeTouched(node);
    }

    public void NodeUnTouched(PathNode node) {
        // lastNode takes the current node, which is not necessarily the node passed in.
        // currentNode is then cleared.
        _lastNode = currentNode;
        _currentNode = null;
        if (OnNodeUnTouched != null)
            OnNodeUnTouched(node);
    }
}

[System.Serializable]
public class TriggerPosPair {
    public Trigger trigger;
    public GameObject spawner;

    public bool usePeeling = true;
}
