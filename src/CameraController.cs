/*
 * Moves the camera each time UpdateCam is called, following a primary focus object in x and y at a
 * depth set by minimumDistance. When secondary focus objects are present, it centres on the box
 * around them and the focus point and pulls back to fit them. It then adds the offset and, when
 * enabled, lets the current CameraRegion clamp the target. The camera eases toward that target and
 * a shake is added on top. OnStart must run first, because it records the defaults that DoReset
 * and the Reset helpers restore.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour, IResetable {
    public string cameraName = "default";
    public GameObject primaryFocusObject;
    public List<GameObject> secondaryFocusObjects = new List<GameObject>();

    public float minimumDistance = 3f;
    public float maximumDistance = 10f;
    public float moveSpeed = 0.1f;
    /// <summary>
    /// When resetTime is positive, UpdateCam runs DoReset once Time.time is resetTime seconds past
    /// resetStartTime, then sets both back to -1 so the reset fires only once.
    /// </summary>
    public float resetTime = -1f;
    public float resetStartTime = -1f;
    public Vector3 offset = new Vector3(0f, 2f, 0f);
    public AnimationCurve shakeCurve;

    public bool lockFocus = false;

    [SerializeField] protected int _resetPriority = 5000;
    [SerializeField] protected bool _useRegion = false;
    public bool useRegion {
        get{
            return _useRegion;
        }
        set{
            _useRegion = value;
        }
    }
    public CameraRegion currentRegion = null;

    /// <summary>
    /// Target that minimumDistance moves toward while forceZoom is set; only forceCameraZoom writes
    /// it.
    /// </summary>
    protected float curDistance;

    protected Vector3 newPos  = new Vector3();
    protected Vector3 min = new Vector3();
    protected Vector3 max = new Vector3();
    protected float largeDelta;
    /// <summary>
    /// -1 means no shake is running; AddShake sets it to 0 to start one.
    /// </summary>
    protected float shakeElapsed = -1f;
    protected float shakeStrength;
    protected float shakeDuration;
    protected Vector3 randShakeVect;
    protected Vector3 actShakeVect;

    protected bool started = false;
    protected bool forceZoom = false;
        
    /// <summary>
    /// Frustum planes are cached, and UpdateCam clears the flag, so ContiansBounds recomputes them
    /// at most once between updates.
    /// </summary>
    protected Plane[] planes;
    protected bool planesUpdatedThisFrame = false;

    #region default
    /// <summary>
    /// Filled by OnStart; until then they hold type defaults such as 0 and null.
    /// </summary>
    protected GameObject _def_primaryFocusObject;
    protected float _def_minimumDistance;
    protected float _def_maximumDistance;
    protected float _def_moveSpeed;
    protected Vector3 _def_offset;
    protected bool _def_useRegion;
    protected CameraRegion _def_region;
    #endregion default

    public GameObject[] UI;

    public event ResetEventDel OnReset;

    public int resetPriority{
        get{ return _resetPriority; }
    }

    #region methods
    /// <summary>
    /// Requires primaryFocusObject to be set. Snaps to its x/y at -minimumDistance without the
    /// offset, then captures the defaults.
    /// </summary>
    public virtual void OnStart(){
        newPos.x = primaryFocusObject.transform.position.x;
        newPos.y = primaryFocusObject.transform.position.y;
        newPos.z = -minimumDistance;
        transform.position = newPos;
        started = true;

        // assign defaults
        _def_primaryFocusObject = primaryFocusObject;
        _def_moveSpeed          = moveSpeed;
        _def_minimumDistance    = minimumDistance;
        _def_maximumDistance    = maximumDistance;
        _def_offset             = offset;
        _def_useRegion          = useRegion;
        _def_region             = currentRegion;
    }

    public void ResetMinDistance(){
        minimumDistance = _def_minimumDistance;
    }
    public void ResetMaxDistance(){
        maximumDistance = _def_maximumDistance;
    }
    public void ResetOffset(){
        offset = _def_offset;
    }

    public void DoReset(){
        // lockFocus is cleared first because SetPrimaryFocus and ClearSecondaryFocus do nothing
        // while it is set.
        lockFocus = false;
        SetPrimaryFocus(_def_primaryFocusObject);
        ClearSecondaryFocus();
        moveSpeed        = _def_moveSpeed;
        minimumDistance  = _def_minimumDistance;
        maximumDistance  = _def_maximumDistance;
        offset           = _def_offset;
        useRegion        = _def_useRegion;
        currentRegion    = _def_region;
        // Raised after every field is restored, so handlers see the default state.
        if(OnReset != null){
            OnReset();
        }

        foreach(GameObject g in secondaryFocusObjects)
        {
            Debug.Log(g.ToString());
        }
    }

    public void SetPrimaryFocus(GameObject go){
        // A null argument or a locked focus leaves the current focus unchanged.
        if(!lockFocus && go != null){
            primaryFocusObject = go;
        }
    }

    public void AddSecondaryFocus(GameObject go){
        // Null entries and duplicates are rejected, so each object is counted once in the framing
        // box.
        if(!lockFocus && go != null && !secondaryFocusObjects.Contains(go)){
            secondaryFocusObjects.Add(go);
        }
    }

    public void RemoveSecondaryFocus(GameObject go){
        if(!lockFocus && secondaryFocusObjects.Contains(go)){
            secondaryFocusObjects.Remove(go);
        }  
    }

    public void ForceRemoveSecondaryFocus(GameObject go){
        // Unlike RemoveSecondaryFocus, this ignores lockFocus.
        if(secondaryFocusObjects.Contains(go)){
            secondaryFocusObjects.Remove(go);
        }
    }

    public void ClearSecondaryFocus(){
        if(!lockFocus){
            secondaryFocusObjects.Clear();
        }
    }

    public void forceCameraZoom( float _zoomValue )
    {
        // UpdateCam moves minimumDistance toward this value at 3 units per second; going from 3 to
        // 9 takes 2 seconds.
        curDistance = _zoomValue;
        forceZoom = true;
    }
    public void endForceZoom()
    {
        // Snaps straight back to the default distance instead of easing.
        minimumDistance = _def_minimumDistance;
        forceZoom = false;
    }

    public void AddShake(float strength, float duration){
        // Calling this during a shake restarts it with the new strength and duration.
        shakeElapsed = 0f;
        shakeDuration = duration;
        shakeStrength = strength;
    }
        
    public void UpdateCam(){
        // if we're resettin
        if(resetTime > 0f && Time.time - resetStartTime >= resetTime){
            resetTime = -1f;
            resetStartTime = -1f;
            DoReset();
            OnUI();
        }

        planesUpdatedThisFrame = false;

        // With no focus object, the camera holds its current x/y.
        if(primaryFocusObject != null){
            newPos.x = primaryFocusObject.transform.position.x;
            newPos.y = primaryFocusObject.transform.position.y;
        } else {
            newPos.x = transform.position.x;
            newPos.y = transform.position.y;
        }

        if(forceZoom)
        {
            minimumDistance = Mathf.MoveTowards(minimumDistance, curDistance, 3f * Time.deltaTime );
        }


        newPos.z = -minimumDistance;


        if(secondaryFocusObjects.Count > 0){
            // Min and max start at the focus point, so the box always contains it as well as the
            // secondary objects.
            min.x = newPos.x;
            min.y = newPos.y;
            max.x = newPos.x;
            max.y = newPos.y;
            Vector3 pos;
            foreach(GameObject go in secondaryFocusObjects){
                if(go.GetComponent<Collider>() == null){
                    pos = go.transform.position;
                } else {
                    // Objects with a collider are framed by their bounds centre, not their pivot.
                    pos = go.GetComponent<Collider>().bounds.center;
                }
                if(pos.x < min.x){min.x = pos.x;}
                if(pos.y < min.y){min.y = pos.y;}
                if(pos.x > max.x){max.x = pos.x;}
                if(pos.y > max.y){max.y = pos.y;}
            }

            //take the larger of deltax and deltay, scaled by 0.75
            float deltaX = max.x - min.x;
            float deltaY = max.y - min.y;
            // The larger of the box's width and height decides the zoom.
            largeDelta = deltaX > deltaY ? deltaX * 0.75f : deltaY * 0.75f;

            newPos.x = min.x + ((max.x - min.x) * 0.5f);
            newPos.y = min.y + ((max.y - min.y) * 0.5f);


            // With the defaults, a box 8 wide and 4 tall gives largeDelta 6, and 6 × 1.4 = 8.4,
            // inside the 3–10 range, so z becomes -8.4.
            newPos.z = -Mathf.Clamp(largeDelta * 1.4f, minimumDistance, maximumDistance);
        }

        // The offset is added before the region constraint, so the region clamps the final target.
        newPos += offset;

        if(useRegion && currentRegion != null) {
            newPos = currentRegion.ConstrainCamera(GetComponent<Camera>(), newPos);
        }

        // Eases by a fraction of the remaining gap each frame; moveSpeed 0.1 at 60 fps closes
        // about 0.17% of the gap per frame.
        transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * moveSpeed);

        // Shake moves the actual position, so the next frame's Lerp starts from the shaken spot
        // and the jolt fades smoothly.
        if(shakeElapsed >= 0f){
            if(shakeElapsed <= shakeDuration){
                randShakeVect = Random.insideUnitSphere;
                // The curve is sampled at the elapsed fraction from 0 to 1, so it shapes the
                // strength over the shake's duration.
                actShakeVect = randShakeVect * shakeStrength * shakeCurve.Evaluate(shakeElapsed/shakeDuration);
                transform.position += actShakeVect;
                shakeElapsed += Time.deltaTime;
            } else {
                shakeElapsed = -1f;
            }
        }

    }

    public bool ContiansBounds(Bounds b){
        if(!planesUpdatedThisFrame){
            // Uses Camera.main's frustum, which may not be this object's camera.
            planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            planesUpdatedThisFrame = true;
        }
        return GeometryUtility.TestPlanesAABB(planes, b);
    }

    void OnDrawGizmos(){
        if(!started){
            planesUpdatedThisFrame = false;
        }
    }

    public void OnUI()
    {
        // Called after the timed reset; it activates every entry in UI.
        for (int i = 0; i < UI.Length; i++)
        {
            UI[i].gameObject.SetActive(true);
        }
    }
    #endregion methods
}
