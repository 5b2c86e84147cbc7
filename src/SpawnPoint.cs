/*
 * Keeps a fixed pool of copies of one prefab and puts them into play one at a time, with an
 * optional delay, a blocked-area check and a pre-spawn animation. CacheObjects builds the pool
 * into the objects dictionary, whose true list holds objects in play and whose false list holds
 * ones waiting. SpawnObjects only arms a request; Update counts time and calls SpawnObject, which
 * moves the first waiting object into play, and DeSpawnObject moves one back. Linked triggers, a
 * player struggle death and DoReset re-arm spawning and reset the counters. CacheObjects must run
 * before any method that reads the lists, including OnStart when spawnOnLevelStart is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour, ICacheable, IResetable
{
    /// <summary>
    /// While false, Update does nothing and SpawnObject refuses; DoReset puts back the value this
    /// had when OnStart ran.
    /// </summary>
    public bool on = true;
    /// <summary>
    /// Overwritten in OnStart with the current on, so the false here is not what DoReset restores.
    /// </summary>
    protected bool _def_on = false;
    /// <summary>
    /// Applied to a spawned Character and, as the sign of the pre-spawn animator's x scale, to the
    /// animation: right gives 1, anything else gives -1.
    /// </summary>
    public CharFacing spawnFacing = CharFacing.right;

    public event ResetEventDel OnReset;
    /// <summary>
    /// Raised when spawning is finished (on is false or maxSpawns is reached) and no object is left
    /// in play.
    /// </summary>
    public event SpawnEventDel OnFinalDespawn;
    public event SpawnObjectEventDel OnObjectSpawn;
    /// <summary>
    /// Raised by TriggerDespawn, and by DeSpawnObject except on its first call and whenever
    /// useByDespawnTrigger is set.
    /// </summary>
    public event SpawnObjectEventDel OnObjectDespawn;

    public GameObject objectPrefab;
    /// <summary>
    /// When set, the prefab object itself becomes pool entry 0 instead of being cloned, so the pool
    /// holds it plus maxObjects - 1 clones.
    /// </summary>
    public bool includePrefab;
    public Color color = Color.green;
    public int maxObjects = 10;
    /// <summary>
    /// Spawns allowed until a reset or ClearObjects zeroes numSpawns; a negative value means no
    /// limit.
    /// </summary>
    public int maxSpawns = 1;

    /// <summary>
    /// When set, OnStart subscribes onStruggleDeath to the player's resetEnemies.
    /// </summary>
    public bool resetByStruggleDeath = false;
    public bool resetByTrigger = false;
    /// <summary>
    /// With resetByTrigger, a trigger resets only if an object has despawned since the last trigger
    /// reset, as tracked by deadReset.
    /// </summary>
    public bool resetAfterDeath = false;

    /// <summary>
    /// With resetByTrigger, clears the objects in play before the reset.
    /// </summary>
    public bool destroyCurrentObjectFromResetByTrigger = false;
    /// <summary>
    /// Checked before resetByTrigger: a touch then only clears the objects in play and spawns
    /// nothing.
    /// </summary>
    public bool destroyCurrentObjectFromTrigger = false;

    /// <summary>
    /// Starts true so the first trigger reset goes through; a trigger reset and onStruggleDeath
    /// clear it, and DeSpawnObject sets it again.
    /// </summary>
    private bool deadReset = true; // flag to prevent from fake death

    public int uuid
    {
        get { return _uuid; }
    }

    /// <summary>
    /// Delay used by the parameterless SpawnObjects; the level-start and reset spawns use zero
    /// instead.
    /// </summary>
    public float respawnTime = 1.0f;
    /// <summary>
    /// Delay of the current request, overwritten by every SpawnObjects call.
    /// </summary>
    protected float timeBetweenSpawns = 1.0f;

    /// <summary>
    /// Arms a zero-delay spawn in OnStart and in DoReset; it also turns off the camera shake in
    /// spawnHitAnim.
    /// </summary>
    public bool spawnOnLevelStart = true;

    /// <summary>
    /// When set, Update holds the spawn while CheckSpawnArea finds anything, but the timer keeps
    /// running, so once the area clears the spawn happens on that frame if the delay has already
    /// passed.
    /// </summary>
    public bool checkAreaFirst = true;
    public bool showCheckGizmos = true;
    /// <summary>
    /// x, y and z are the sphere centre in the spawn point's local space; w is its radius.
    /// </summary>
    public Vector4 checkArea = new Vector4(0, 0, 0, 1);

    /// <summary>
    /// Layers whose colliders inside the check sphere block spawning.
    /// </summary>
    public LayerMask checkLayers = -2146948864;

    public List<Trigger> triggers = new List<Trigger>();

    [SerializeField]
    protected int _resetPriority = 200;

    public int resetPriority
    {
        get
        {
            return _resetPriority;
        }
    }

    public int orderPriority
    {
        get
        {
            return 100;
        }
    }

    protected int _uuid = 0;


    
    // Objects Cache
    protected Dictionary<bool, List<GameObject>> objects = new Dictionary<bool, List<GameObject>>();//active, inactive
    // Respawning
    protected bool doSpawn = false;
    /// <summary>
    /// Seconds since the request was armed or the last successful spawn, compared with
    /// timeBetweenSpawns by a strict greater-than.
    /// </summary>
    protected float spawnElapsedTime = 0;
    /// <summary>
    /// Successful spawns since the last reset or ClearObjects, checked against maxSpawns.
    /// </summary>
    protected int numSpawns = 0;

    /// <summary>
    /// Spawns still owed by the current request; SpawnObjects sets it to 0 or 1 and each spawn
    /// decrements it.
    /// </summary>
    protected int numObjectsToSpawn = 0;

    // Animation end delay
    public tk2dSpriteAnimator preSpawnAnimator;
    public bool usePreSpawnAnimation = false;
    /// <summary>
    /// Keeps SpawnObject from restarting the pre-spawn animation on the frames it waits for it;
    /// each SpawnObjects call clears it.
    /// </summary>
    private bool preSpawnAnimPlayed = false;
    /// <summary>
    /// Set by PreSpawnAnimEndHandler when a clip completes; with usePreSpawnAnimation, SpawnObject
    /// spawns only after this.
    /// </summary>
    protected bool preSpawnFadeFinished = false;

    // Portal Potti, Pre-Spawn Animation Exception
    public bool portalPotti = false;
    /// <summary>
    /// Clip named after the animator's default clip plus "Reverse", looked up in OnStart and played
    /// after each spawn when portalPotti is set.
    /// </summary>
    private tk2dSpriteAnimationClip portalPottiCloseClip;

    // Skip !!! effect if in initial spawn point
    public bool skipPeelAdditionalEffect = false;

    /// <summary>
    /// Stops DeSpawnObject from raising OnObjectDespawn; TriggerDespawn still raises it.
    /// </summary>
    public bool useByDespawnTrigger = false;
    /// <summary>
    /// Stops DeSpawnObject from raising OnFinalDespawn; TriggerFinalDespawn can still raise it.
    /// </summary>
    public bool useByFinalDespawnTrigger = false;

    // if check point reset with next action
    private bool started = true;

    // Used for checkpoint
    public CheckPoint defaultCheckPoint;

    [System.NonSerialized]
    public CheckPoint currentCheckPoint;

    /// <summary>
    /// uuid is written into the names of pooled clones, so it has to be set before CacheObjects.
    /// </summary>
    public void SetID(int id)
    {
        _uuid = id;
    }

    /// <summary>
    /// Wires the linked triggers and the pre-spawn animator and records the starting on value; with
    /// spawnOnLevelStart it arms a zero-delay spawn, which reads the pool lists.
    /// </summary>
    public virtual void OnStart()
    {
        if (objectPrefab == null)
        {
            Debug.LogError(this + " has null object prefab");
        }

        foreach (Trigger t in triggers)
        {
            if (t == null)
            {
                Debug.LogError(this.ToString() + " has a null trigger");
            }
            else
            {
                // Every touch change of a linked trigger reaches TriggerEventHandler, which acts
                // only on the touch state.
                t.OnTriggerTouchChange += TriggerEventHandler;
            }
        }

        _def_on = on;

        // how to determine if the object has animation playing before spawn
        if (preSpawnAnimator != null)
        {
            preSpawnAnimator.AnimationCompleted += this.PreSpawnAnimEndHandler;


            // how to initialize animation after prespawn animation
            if (!portalPotti)
            {
                // default
                preSpawnAnimator.gameObject.SetActive(false);
                // Hidden until SpawnObject shows it, and placed at a fixed offset from its parent.
                preSpawnAnimator.transform.localPosition = new Vector3(0.15f, 1f, 0f);
            }
            else
            {
                // portal potti
                // change from CloseBasementPortalLoop to CloseBasementPortalClose
                portalPottiCloseClip = preSpawnAnimator.GetClipByName(preSpawnAnimator.DefaultClip.name + "Reverse");
                
            }
        }

        if (spawnOnLevelStart)
        {
            SpawnObjects(0.0f);
        }


        if (resetByStruggleDeath)
        {
            Player.instance.resetEnemies += onStruggleDeath;
        }
    }

    /// <summary>
    /// Acts only while on, and only on the touch state, so the later touching and notTouching
    /// changes of the same trigger do nothing. The cases run in order:
    /// destroyCurrentObjectFromTrigger clears without spawning, resetByTrigger resets and spawns,
    /// and otherwise it requests one spawn after respawnTime.
    /// </summary>
    private void TriggerEventHandler(Trigger trigger)
    {
        if (on)
        {
            if (trigger.state == TriggerState.touch)
            {
                if (destroyCurrentObjectFromTrigger)
                {
                    ClearObjects();
                }
                else if (resetByTrigger)
                {
                    // Only clear if destroyCurrentObjectFromResetByTrigger is true. 
                    // It is used for prevent from negative side effect when not use.
                    if (destroyCurrentObjectFromResetByTrigger)
                        ClearObjects();

                    // it is added for preventing any bug.
                    if (!resetAfterDeath || (resetAfterDeath == true && deadReset == true))
                    {
                        // Under resetAfterDeath, a second touch before anything despawns is
                        // ignored, because only DeSpawnObject sets deadReset back to true.
                        deadReset = false;
                        DoReset();
                        // Re-arms with respawnTime, which replaces the zero delay that DoReset may
                        // just have set when spawnOnLevelStart is true.
                        SpawnObjects();
                    }
                }
                else // normal case
                {
                    SpawnObjects();
                }
            }
        }
    }

    /// <summary>
    /// Puts on and the spawn counters back to their start values; objects already in play stay in
    /// play.
    /// </summary>
    public void DoReset()
    {
        on = _def_on;
        numSpawns = 0;
        doSpawn = false;
        numObjectsToSpawn = 0;
        spawnElapsedTime = 0;

        // Used for checkpoint
        if (defaultCheckPoint != null)
        {
            defaultCheckPoint.UpdateSpawnPoint(this);
        }

        // The counters are zeroed above first, so this new request is not undone; an object
        // inactive in the hierarchy gets no request.
        if (gameObject.activeInHierarchy)
        {
            if (spawnOnLevelStart)
            {
                SpawnObjects(0f);
            }
        }


        if (OnReset != null)
            OnReset();

        // Portal Potti exceptional code
        if (preSpawnAnimator != null)
        {
            // With portalPotti the animator stays visible until a spawn; otherwise it stays hidden
            // until SpawnObject shows it.
            if (portalPotti)
            {
                // Activate the object until first spawn event occurred.
                preSpawnAnimator.gameObject.SetActive(true);
            }
            else
            {
                preSpawnAnimator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces both lists and puts every pooled object in the active list, enabled. SpawnObject
    /// can use an object only after DeSpawnObject or onStruggleDeath has moved it to the inactive
    /// list.
    /// </summary>
    public void CacheObjects()
    {
        objects[true] = new List<GameObject>();
        objects[false] = new List<GameObject>();
        if (objectPrefab == null)
        {
            Debug.LogError(this + " has null object prefab");
        }

        // Example with maxObjects 4: entry 0 is the prefab and clones 1 to 3 follow; without
        // includePrefab, entries 0 to 3 are all clones.
        if (includePrefab)
        {
            // The prefab - we don't copy it
            objects[true].Add(objectPrefab);

            // Ghetto.. need to do this so we can resuse the code below..
            Actor a = objects[true][0].GetComponent<Actor>();
            if (a is ISpawnable)
            {
                ((ISpawnable)a).spawnPoint = this;
            }
            // Need to create our copies of the prefab
            for (int i = 1; i < maxObjects; i++)
            {
                objects[true].Add(Instantiate(objectPrefab, transform.position, Quaternion.identity) as GameObject);
                // Appends " - uuid - index" to the name Instantiate gave the clone.
                objects[true][i].name = objects[true][i].name + " - " + uuid + " - " + i;
                objects[true][i].SetActive(true);
                a = objects[true][i].GetComponent<Actor>();
                if (a is ISpawnable)
                {
                    ((ISpawnable)a).spawnPoint = this;
                }

                // Gives cacheable components on the clone the chance to build their own pools; the
                // prefab entry at index 0 is not processed this way.
                MonoBehaviour[] smbs = a.GetComponents<MonoBehaviour>();
                foreach (MonoBehaviour smb in smbs)
                {
                    if (smb is ICacheable)
                    {
                        ((ICacheable)smb).CacheObjects();
                    }
                }
            }

            // Dont mess with the name since we need the original prefab to be like that.
            if (a is Player == false)
            {
                // a holds the Actor of the last clone, or of the prefab when maxObjects is 1 or
                // less; only when it is not a Player does the prefab get the index 0 suffix its
                // clones follow.
                objectPrefab.name = objectPrefab.name + " - " + uuid + " - 0";
            }

        }
        else
        {
            // maxObjects clones and no prefab entry.
            for (int i = 0; i < maxObjects; i++)
            {
                objects[true].Add(Instantiate(objectPrefab, transform.position, Quaternion.identity) as GameObject);
                objects[true][i].name = objects[true][i].name + " - " + uuid + " - " + i;
                objects[true][i].SetActive(true);
                Actor a = objects[true][i].GetComponent<Actor>();
                if (a is ISpawnable)
                {
                    ((ISpawnable)a).spawnPoint = this;
                }

                MonoBehaviour[] smbs = a.GetComponents<MonoBehaviour>();
                foreach (MonoBehaviour smb in smbs)
                {
                    if (smb is ICacheable)
                    {
                        ((ICacheable)smb).CacheObjects();
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only for objects in the in-play list.
    /// </summary>
    public bool GetObjectActive(GameObject go)
    {
        return objects[true].Contains(go);
    }

    /// <summary>
    /// The offset goes through the full local-to-world matrix, so the spawn point's rotation and
    /// scale move the centre, while the radius w is used unscaled. Returns true when anything
    /// overlaps, which Update treats as blocked.
    /// </summary>
    public bool CheckSpawnArea()
    {
        Collider[] hits = Physics.OverlapSphere(transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(checkArea.x, checkArea.y, checkArea.z)),
            checkArea.w, checkLayers);
        return hits != null && hits.Length > 0;
    }

    public void ClearObjects()
    {
        // Loops over a copy, because DeSpawnObject removes from objects[true] and changing a List
        // during foreach throws.
        List<GameObject> cache = new List<GameObject>();
        // Zeroed before despawning, so the final-despawn test inside DeSpawnObject fails while on
        // is true. Example: maxSpawns 1, numSpawns now 0, and 0 >= 1 is false, so OnFinalDespawn
        // is not raised.
        numSpawns = 0;
        foreach (GameObject go in objects[true])
        {
            cache.Add(go);
        }
        foreach (GameObject go in cache)
        {
            DeSpawnObject(go);
        }
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, so goodScale is read after
    /// SpawnObject applied the facing sign and the tween returns the animator to that facing.
    /// </summary>
    private IEnumerator spawnHitAnim(Transform _trans)
    {
        if (!skipPeelAdditionalEffect)
        {
            // play hit animation effect : !!!
            cameraEffectAdditions.Instance.playPreEnnEffOn(_trans);

            // play scale in-out effect
            Vector3 goodScale = preSpawnAnimator.transform.localScale;
            preSpawnAnimator.transform.localScale = new Vector2(2f, 2f);
            // Eases from scale 2 back over 0.15 seconds; the 0.2 second wait outlasts it before
            // the follow-up effect.
            LeanTween.scale(preSpawnAnimator.gameObject, goodScale, 0.15f).setEase(LeanTweenType.easeInCirc);
            yield return new WaitForSeconds(0.2f);


            // The shake and the second effect are skipped for spawn points that spawn at level
            // start.
            if (!spawnOnLevelStart)
            {
                cameraEffectAdditions.Instance.shakeCamera(0.1f, 0.33f);

                cameraEffectAdditions.Instance.playEnnEffOn(_trans);
            }
        }

    }

    /// <summary>
    /// Returns true only when an object was put into play. It returns false when off, over
    /// maxSpawns, waiting on the pre-spawn animation or when the first waiting slot is null; Update
    /// then retries every frame, since the timer is reset only on success.
    /// </summary>
    private bool SpawnObject()
    {
        if (on)
        {
            // Example: maxSpawns 2 with numSpawns 2 blocks all spawns until a reset; maxSpawns -1
            // never blocks.
            if (maxSpawns < 0 || numSpawns < maxSpawns)
            {
                // Starts the pre-spawn animation once per request; the object comes on a later
                // frame, after PreSpawnAnimEndHandler sets preSpawnFadeFinished.
                if (preSpawnAnimator != null && usePreSpawnAnimation && !preSpawnAnimator.Playing && !preSpawnAnimPlayed)
                {
                    if (!portalPotti)
                    {
                        // Play pre-spawn animation - Currently; Peel
                        preSpawnAnimator.gameObject.SetActive(true);
                        // Added cause facing not work for preSpawnAnimator
                        Vector3 tempPreAnimScale = preSpawnAnimator.transform.localScale;
                        tempPreAnimScale.x = spawnFacing == CharFacing.right ? 1 : -1;
                        preSpawnAnimator.transform.localScale = tempPreAnimScale;
                    }
                    preSpawnAnimator.Play(preSpawnAnimator.DefaultClip);
                    preSpawnAnimPlayed = true;
                    preSpawnFadeFinished = false;

                    if (usePreSpawnAnimation)
                    {
                        StartCoroutine(spawnHitAnim(this.transform));
                    }
                    
                }

                if (!usePreSpawnAnimation || preSpawnFadeFinished)
                {
                    // Slot 0 of the waiting list is the one used and despawns append at the end,
                    // so objects come back in the order they were added.
                    if (objects[false][0] == null)
                        return false;
                    objects[true].Add(objects[false][0]);
                    objects[false].RemoveAt(0);
                    // Enabled before Spawn runs on its actor.
                    objects[true][objects[true].Count - 1].SetActive(true);
                    Actor actor = objects[true][objects[true].Count - 1].GetComponent<Actor>();
               
                    if (actor != null)
                    {
                        ISpawnable spawnableActor = actor as ISpawnable;
                        if (spawnableActor != null)
                        {
                            spawnableActor.Spawn();
                        }
                        Character charActor = actor as Character;
                        if (charActor != null)
                        {
                            charActor.facing = spawnFacing;
                        }
                    }
                    // Only rotation is copied from the spawn point; this method does not set
                    // position.
                    objects[true][objects[true].Count - 1].transform.rotation = transform.rotation;
                    // Reaching zero makes Update end the request on its next frame.
                    numObjectsToSpawn--;
                    numSpawns++;

                    if (OnObjectSpawn != null)
                        OnObjectSpawn(objects[true][objects[true].Count - 1]);

                    // Portal Potti Exception, Change Animation from Open to Close
                    if (portalPotti)
                    {
                        preSpawnAnimator.Play(portalPottiCloseClip);
                    }

                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs on every clip completion of the pre-spawn animator, including the portalPotti close
    /// clip.
    /// </summary>
    private void PreSpawnAnimEndHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (!portalPotti)
        {
            preSpawnAnimator.gameObject.SetActive(false);
        }
        preSpawnFadeFinished = true;
    }

    /// <summary>
    /// Same finished test as DeSpawnObject, but it also fires while one object is still in play:
    /// Count - 1 &lt;= 0 holds for counts 0 and 1.
    /// </summary>
    public void TriggerFinalDespawn()
    {
        if (!on || (maxSpawns >= 0 && numSpawns >= maxSpawns))
        {
            if (objects[true].Count - 1 <= 0)
                if (OnFinalDespawn != null)
                    OnFinalDespawn();
        }
    }

    /// <summary>
    /// Raises OnObjectDespawn without changing the lists; it still raises the event when
    /// useByDespawnTrigger mutes DeSpawnObject.
    /// </summary>
    public void TriggerDespawn(GameObject go)
    {
        if (OnObjectDespawn != null)
        {
            OnObjectDespawn(go);
        }
    }

    /// <summary>
    /// Moves go to the end of the waiting list and out of play, calls its DeSpawn and re-allows a
    /// resetAfterDeath trigger reset. It then raises the despawn event and, once spawning is
    /// finished and nothing is left in play, the final-despawn event.
    /// </summary>
    public void DeSpawnObject(GameObject go)
    {
        objects[false].Add(go);
        objects[true].Remove(go);
        Actor actor = go.GetComponent<Actor>();
        if (actor != null && actor is ISpawnable)
        {
            ((ISpawnable)actor).DeSpawn();
        }
        // set the flag
        if (deadReset == false)
            deadReset = true;

        if (OnObjectDespawn != null)
        {
            // The first despawn seen while a listener is attached is swallowed; nothing in this
            // class sets started back to true.
            if (started)
            {
                started = false;
            }
            else if (!useByDespawnTrigger)
            {
                // The last waiting entry is go, appended above.
                OnObjectDespawn(objects[false][objects[false].Count - 1]);
            }
        }

        if (!useByFinalDespawnTrigger)
        {
            // Example: maxSpawns 3, numSpawns 3 and the last object in play despawns, so
            // OnFinalDespawn fires.
            if (!on || (maxSpawns >= 0 && numSpawns >= maxSpawns))
            {
                if (objects[true].Count <= 0)
                {
                    if (OnFinalDespawn != null)
                        OnFinalDespawn();
                }
            }
        }
    }

    public void SpawnObjects()
    {
        SpawnObjects(respawnTime);
    }

    /// <summary>
    /// Arms a request for at most one object: 0 when nothing is waiting, otherwise 1, so 4 waiting
    /// still gives 1. Clearing preSpawnAnimPlayed lets the pre-spawn animation play again for this
    /// request.
    /// </summary>
    public void SpawnObjects(float delay)
    {
        // optimize the number of the gameobject to spawn
        numObjectsToSpawn = objects[false].Count - 1 < 0 ? objects[false].Count : 1; 
        timeBetweenSpawns = delay;
        spawnElapsedTime = 0;
        doSpawn = true;
        preSpawnAnimPlayed = false;
    }

    private void Update()
    {
        if (on && doSpawn)
        {
            spawnElapsedTime += Time.deltaTime;
            if (!checkAreaFirst || (checkAreaFirst && !CheckSpawnArea()))
            {
                if (numObjectsToSpawn > 0)
                {
                    if (spawnElapsedTime > timeBetweenSpawns)
                    {
                        if (SpawnObject())
                        {
                            // Reset only on success, so a failed attempt retries on the next
                            // frame.
                            spawnElapsedTime = 0f;
                        }
                    }
                }
                else
                {
                    // The request is done, or it was armed with nothing waiting.
                    doSpawn = false;
                }
            }
        }
    }


    /// <summary>
    /// Pulls every object out of play without DeSpawnObject, so no despawn events fire and
    /// deadReset stays false, then resets; a resetAfterDeath trigger then waits for a later
    /// despawn.
    /// </summary>
    public void onStruggleDeath()
    {
        List<GameObject> cache = new List<GameObject>();
        foreach (GameObject go in objects[true])
        {
            cache.Add(go);
        }
        foreach (GameObject go in cache)
        {
            {
                objects[false].Add(go);
                objects[true].Remove(go);
                Actor actor = go.GetComponent<Actor>();
                if (actor != null && actor is ISpawnable)
                {
                    ((ISpawnable)actor).DeSpawn();
                }
            }
        }
        deadReset = false;

        DoReset();
    }

    /// <summary>
    /// Draws a marker at the spawn point, the check sphere at its unrotated offset and the prefab
    /// collider outline in the spawn point's local frame; a capsule is drawn as a box of diameter
    /// by height by diameter, and a sphere uses only the prefab's x scale.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, 0.2f);
        if (showCheckGizmos)
        {
            Gizmos.DrawWireSphere(transform.position + new Vector3(checkArea.x, checkArea.y, checkArea.z), checkArea.w);
        }
        if (objectPrefab != null && objectPrefab.GetComponent<Collider>() != null)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Collider c = objectPrefab.GetComponent<Collider>();
            if (c is BoxCollider)
            {
                BoxCollider bc = c as BoxCollider;
                Gizmos.DrawWireCube(Vector3.zero, Vector3.Scale(bc.size, objectPrefab.transform.localScale));
            }
            else if (c is CapsuleCollider)
            {
                CapsuleCollider bc = c as CapsuleCollider;
                Vector3 size = new Vector3(bc.radius * 2, bc.height, bc.radius * 2);
                Gizmos.DrawWireCube(Vector3.zero, Vector3.Scale(size, objectPrefab.transform.localScale));
            }
            else if (c is SphereCollider)
            {
                SphereCollider sc = c as SphereCollider;
                Gizmos.DrawWireSphere(Vector3.zero, sc.radius * objectPrefab.transform.localScale.x);
            }
            // Restores the matrix so later gizmos are not drawn in this local frame.
            Gizmos.matrix = Matrix4x4.identity;
        }
        else
        {
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }
}
