/*
 * Runs a level's lifecycle. Awake prepares saves, the Level singleton and the actor type map.
 * Start copies per-level settings into statics, builds four wall colliders around dims, runs the
 * cache, actor and spawn-point start passes in a fixed order, and sets state to starting. Pause
 * and special pause are only requested through flags, and the next Update applies them. Update
 * also promotes starting to playing and updates the camera and effects while unpaused. Restart
 * clears pause state and reloads the active scene.
 */
using System;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TMPro;

public class Level : MonoBehaviour
{

    /// <summary>
    /// Set by Init during Awake. The static actor queries below read actors through it.
    /// </summary>
    public static Level instance;

    /// <summary>
    /// Filled in Start with discoverable actors that do not operateIndependant. It is null until
    /// then, so the static queries fail with a null reference if called earlier.
    /// </summary>
    [NonSerialized]
    public Actor[] actors = null;

    public CameraController camController;
    public float colliderThickness;
    public Vector3 dims = new Vector3(10, 5, 2);
    public TextMeshPro txtHighComboPoint;

    /// <summary>
    /// Raised by the state setter only when the value actually changes.
    /// </summary>
    public event LevelStateChangeDel OnStateChange;

    /// <summary>
    /// Start copies these inspector values into the statics below, which keep them across scene
    /// loads until the next Level starts.
    /// </summary>
    public int currentLevel;
    public int avgLevelTime;
    public int bronze, silver, gold;
    public List<int> stickers; //what stickers can appear in this level

    public static int currentLevelNum;
    public static int levelTime;
    public static int lastLevel;
    public static int bronzeScore;
    public static int silverScore;
    public static int goldScore;
    public static List<int> stickerList;

	protected Boolean _paused = false;
	protected Boolean _specialPaused = false;
    protected int _highCombo = 0;

	protected LevelState _state;
	
	protected SpawnPoint[] spawnPoints;
    private GameObject[] gameObjects;

    /// <summary>
    /// Static, so it survives scene loads. Start clears it, and after that OnLevelWasLoaded marks
    /// every later load.
    /// </summary>
    protected static bool firstLevelLoaded = true; //if its the game just launched

	/// <summary>
	/// Requests from SetPause and SetSpecialPause, consumed by Update on the next frame. Each
	/// pause/resume pair is kept mutually exclusive.
	/// </summary>
	protected bool pauseNextFrame = false;
	protected bool resumeNextFrame = false;
    protected bool specialPauseNextFrame = false;
    public bool specialResumeNextFrame = false;

    protected bool levelJustLoaded = false;

    public bool paused
    {
        get
        {
            return _paused;
        }
    }

    public bool specialPaused
    {
        get
        {
            return _specialPaused;
        }
    }

    public int highCombo
    {
        get
        {
            return _highCombo;
        }
        // Also refreshes txtHighComboPoint when one is assigned. Start resets the value to 0.
        set
        {
            _highCombo = value;
            if(txtHighComboPoint != null)
            {
                txtHighComboPoint.text = highCombo.ToString();
            }
        }
    }

    public LevelState state
    {
        get
        {
            return _state;
        }
        set
        {
            if (_state != value)
            {
                _state = value;
                if (OnStateChange != null)
                {
                    OnStateChange(value);
                }
            }
        }
    }

    /// <summary>
    /// These flags, together with the two pause states, make up checkSpecialPaused.
    /// </summary>
    public bool isGameoverByLive = false;
    public bool isTaskComplete = false;
    public bool isCountDown = false;
    public static bool dialogPaused = false;
    public bool timerStarted = false;

    //called when loading the level, not when language changes.
    //if the new level is the same scene, the script will not Awake();
    //so the Start() functions don't always happen.
    private void OnLevelWasLoaded()
    {
        if (!firstLevelLoaded) //only effects the second level
        {
            levelJustLoaded = true;
        }
    }


    /// <summary>
    /// Unity runs every Awake before any Start in the scene, so the instance and type map are ready
    /// before the Start passes.
    /// </summary>
    void Awake()
    {
        if (!SaveManager.initialized) SaveManager.init();
        SaveManager.ResetLevelTemps();
        useGUILayout = false;
        Level.Init();
        //if this is the first opened level (not a reload), then
        //the object form classes will not exist.
        //if it is the same scene, the Awake functions won't happen again when we reload
        //so reload all the Actor statics again.
        if (!levelJustLoaded)
        {
            Actor.ClearTypeMap();
            Actor.InitTypeMap();
        }

        EffectManager.GetInstance();

        // Beware messing with this when building the game!
        if (Application.isEditor && Keys.keyList.Count == 0)
        {
            UnityEngine.Object.Instantiate(Resources.Load("CustomKeyBinds"));
        }
    }

    // Use this for initialization
    public static void Init ()
	{
        // FindObjectOfType yields null when no Level exists, and instance is then null.
        instance = FindObjectOfType(typeof (Level)) as Level;
    }

    void Start () {
        if (!Application.isEditor)
        {
            Cursor.visible = false;
        }
       
        // stickerList is a fresh copy, so later edits to it leave stickers untouched.
        currentLevelNum= currentLevel;
        bronzeScore = bronze;
        silverScore = silver;
        goldScore = gold;
        lastLevel = SceneManager.GetActiveScene().buildIndex;
        levelTime = avgLevelTime;
        stickerList = new List<int>(stickers);
        Player.currency = 0;
        
        GUIManager.CollectComponents();
        EffectManager.CacheEffects();
        // Player.instance must exist by now.
        camController.SetPrimaryFocus(Player.instance.gameObject);
        camController.OnStart();


        //add out-of-bound colliders to the scene
        GameObject leftBoundary = new GameObject("Left Boundary");
        leftBoundary.layer = LayerMask.NameToLayer("Wall");
        leftBoundary.transform.parent = transform;
        BoxCollider leftBoundaryCollider = leftBoundary.AddComponent<BoxCollider>();
        leftBoundaryCollider.size = new Vector3(colliderThickness, dims.y, dims.z);
        // With dims (10,5,2) and thickness 1, the left wall is 1×5×2 and centred at local x = -6.
        // The right wall mirrors it, and the top and bottom walls span the full dims.x width.
        leftBoundary.transform.localPosition = new Vector3(dims.x * -0.5f - colliderThickness, 0, 0);

        GameObject rightBoundary = new GameObject("Right Boundary");
        rightBoundary.layer = LayerMask.NameToLayer("Wall");
        rightBoundary.transform.parent = transform;
        // The same variable is reused for each wall's collider.
        leftBoundaryCollider = rightBoundary.AddComponent<BoxCollider>();
        leftBoundaryCollider.size = new Vector3(colliderThickness, dims.y, dims.z);
        rightBoundary.transform.localPosition = new Vector3(dims.x * 0.5f + colliderThickness, 0, 0);

        GameObject topBoundary = new GameObject("Top Boundary");
        topBoundary.layer = LayerMask.NameToLayer("Wall");
        topBoundary.transform.parent = transform;
        leftBoundaryCollider = topBoundary.AddComponent<BoxCollider>();
        leftBoundaryCollider.size = new Vector3(dims.x, colliderThickness, dims.z);
        topBoundary.transform.localPosition = new Vector3(0, dims.y * 0.5f + colliderThickness, 0);

        GameObject bottomBoundary = new GameObject("Bottom Boundary");
        bottomBoundary.layer = LayerMask.NameToLayer("Wall");
        bottomBoundary.transform.parent = transform;
        leftBoundaryCollider = bottomBoundary.AddComponent<BoxCollider>();
        leftBoundaryCollider.size = new Vector3(dims.x, colliderThickness, dims.z);
        bottomBoundary.transform.localPosition = new Vector3(0, dims.y * -0.5f - colliderThickness, 0);
        
   
        // Every ICacheable is sorted by CacheableComparer and numbered in that order, so IDs
        // follow the comparer, not the search order. CacheObjects runs before any actor's OnStart
        // and ClearObjects after all of them, so the cached objects exist only during the actor
        // start pass.
        MonoBehaviour[] scripts = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
        List<ICacheable> cacheables = new List<ICacheable>();
        foreach(MonoBehaviour m in scripts)
        {
            if(m is ICacheable)
            {
                cacheables.Add(m as ICacheable);
            }
        }

        IComparer<ICacheable> comparer = new CacheableComparer();
        cacheables.Sort(comparer);

        int id = 0;
        foreach(ICacheable c in cacheables)
        {
            c.SetID(id);
            c.CacheObjects();
            id++;
        }


        // Two passes: count the qualifying actors to size the arrays, then fill actors and
        // gameObjects at matching indices and call OnStart on each.
        Actor[] actorComponents = (Actor[]) FindObjectsOfType(typeof(Actor));
        int actorCount = 0;
        foreach(Actor a in actorComponents)
        {
            if(a.discoverable && !a.operateIndependant)
            {
                actorCount++;
            }
        }


        actors = new Actor[actorCount];
        gameObjects = new GameObject[actorCount];
        id = 0;
        foreach(Actor a in actorComponents)
        {
            if (a.discoverable && !a.operateIndependant)
            {
                actors[id] = a;
                actors[id].OnStart();
                gameObjects[id] = a.gameObject;
                id++;
            }
        }


        foreach (ICacheable c in cacheables)
        {
            // Entries that now compare equal to null, as a destroyed Unity object does, are
            // skipped.
            if(c != null)
            {
                c.ClearObjects();
            }
            
        }

        // Spawn points start after every actor has started and the caches are cleared.
        spawnPoints = (SpawnPoint[]) FindObjectsOfType(typeof(SpawnPoint));
        foreach(SpawnPoint s in spawnPoints)
        {
            s.OnStart();
        }

        CombatManager.instance.SetPlayer(Player.instance);

        //do it in a loop to ensure all actors have had OnStart called
        foreach (Actor a in actors)
        {
            a.OnLateStart();
        }
        // AiManager.Init runs only when an AiManager instance exists.
        if (AiManager.instance != null)
        {
            AiManager.Init();
        }

        EffectManager.ClearEffects();

        // dialogPaused and the Keys flags are static and would otherwise carry over from the
        // previous scene.
        Keys.active = true;
        highCombo = 0;
        firstLevelLoaded = false;
        levelJustLoaded = false;

        _paused = false;
        _specialPaused = false;
        dialogPaused = false;

        // Update turns starting into playing on the first frame, so listeners see two changes in a
        // row.
        state = LevelState.starting;


    }

    public void Restart()
    {
        // Both state changes fire before the scene reloads, and the resume request is not
        // processed by Update before the load, so the time scale and key pause are reset here.
        state = LevelState.restarting;
        SetPause(false);
        Time.timeScale = 1;
        Keys.paused = false;
        state = LevelState.doneRestarting;
        // Reloads by build index. OnLevelWasLoaded then sets levelJustLoaded, so the next Awake
        // keeps the existing actor type map.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Only records the request. A later call in the same frame replaces an earlier one:
    /// SetPause(true) then SetPause(false) leaves only the resume.
    /// </summary>
    public void SetPause(bool val)
    {
        if(val)
        {
            pauseNextFrame = true;
            resumeNextFrame = false;
        }
        else
        {
            resumeNextFrame = true;
            pauseNextFrame = false;
        }
    }

    /// <summary>
    /// Unlike the flag, the velocity change is immediate. Pausing stores the rigidbody velocity and
    /// zeroes it, and resuming restores the stored value; Time.timeScale is untouched. Two pause
    /// calls without a resume overwrite the stored velocity with zero.
    /// </summary>
    public void SetSpecialPause(Character player, bool val)
    {
        if (val)
        {
            specialPauseNextFrame = true;
            specialResumeNextFrame = false;
            playerCachedVelocity = player.rigidbody.velocity;
            player.rigidbody.velocity = Vector3.zero;
        }
        else
        {
            specialResumeNextFrame = true;
            specialPauseNextFrame = false;
            player.rigidbody.velocity = playerCachedVelocity;
        }
    }

    /// <summary>
    /// Velocity captured by SetSpecialPause; starts at zero.
    /// </summary>
    Vector3 playerCachedVelocity = Vector3.zero;
    void Update()
    {
            
        // The starting state lasts exactly one frame.
        if (state == LevelState.starting)
        {
            state = LevelState.playing;
        }

        // Resume is checked before pause. The request flags are exclusive, so at most one of these
        // two blocks acts per frame.
        if (paused && resumeNextFrame)
        {
            Time.timeScale = 1;
            _paused = false;
            resumeNextFrame = false;
                state = LevelState.playing;
                Keys.active = true;
                Keys.paused = false;
        }

        // During a special pause, a pause request is dropped, not deferred, because the flag is
        // cleared either way.
        if(!paused && pauseNextFrame)
        {
            if (!specialPaused)
            {
                Time.timeScale = 0;
                _paused = true;
                state = LevelState.paused;
                Keys.paused = true;
            }
            pauseNextFrame = false;
        }

        // A special pause never changes the time scale; resuming also reactivates Keys.
        if (specialPaused && specialResumeNextFrame)
        {
            _specialPaused = false;
            specialResumeNextFrame = false;
            Keys.active = true;
        }

        if (!specialPaused && specialPauseNextFrame)
        {
            if (!specialPaused)
            {
                _specialPaused = true;
            }
            specialPauseNextFrame = false;
        }
        


        // The camera and effects update only while not paused.
        if (!paused)
        {
            camController.UpdateCam();
            EffectManager.OnLateUpdate();
        }


	}

    /// <summary>
    /// Counts actors that are T or derive from T.
    /// </summary>
    public static int GetNumActorsOfType<T>() where T : Actor
    {
        int num = 0;
        foreach (Actor a in Level.instance.actors)
        {
            if (a is T)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Sizes the result with GetNumActorsOfType, then fills it in actors order.
    /// </summary>
    public static T[] GetActorsOfType<T>() where T : Actor
    {
        T[] ret = new T[GetNumActorsOfType<T>()];
        int i = 0;
        foreach (Actor a in Level.instance.actors)
        {
            if (a is T)
            {
                ret[i] = a as T;
                i++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Draws the dims box that the boundary colliders surround.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, dims);
    }

    /// <summary>
    /// True when any pause-like condition holds, including a normal or special pause.
    /// </summary>
    public bool checkSpecialPaused(){
        return isGameoverByLive || isTaskComplete || isCountDown || dialogPaused || paused || specialPaused;
    }

}
