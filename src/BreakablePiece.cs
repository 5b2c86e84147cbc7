using UnityEngine;
using System.Collections;

/// <summary>
/// A fragment that is detached into the scene when shown and returned to its starting local pose
/// under its original parent when hidden.
/// </summary>
public class BreakablePiece : Actor {

    #region Members

    private Transform parent;
    private Collider collider;
    private Rigidbody rigidbody;
    private MeshRenderer meshRenderer;

    private Vector3 initPos;
    private Vector3 initScale;
    private Quaternion initRot;

    /// <summary>
    /// The amount of time the broken piece will be active.
    /// </summary>
    public float activeTime = 2.0f;

    /// <summary>
    /// The last part of the active time the broken piece will start to blink and fade away.
    /// </summary>
    public float blinkTime = 1.5f;

    /// <summary>
    /// The amount of time in seconds to blink in and out.
    /// </summary>
    public float blinkInterval = 0.1f;

    #endregion

    #region Methods

    public override void Awake()
    {
        base.Awake();
        collider = GetComponent<Collider>();
        rigidbody = GetComponent<Rigidbody>();
        meshRenderer = GetComponent<MeshRenderer>();
        parent = transform.parent;
        // Captured once in Awake, so every hide restores the layout under the parent.
        initPos = transform.localPosition;
        initScale = transform.localScale;
        initRot = transform.localRotation;
    }

    public virtual void SetActive(bool val)
    {
        gameObject.SetActive(val);

        if (val)
        {
            // Unparenting comes before StartCoroutine: under an inactive parent the piece is not
            // active in the hierarchy, and Unity will not start coroutines there.
            transform.parent = null;

            // A negative activeTime keeps the piece shown until it is hidden from outside.
            if (activeTime >= 0)
                StartCoroutine(StopAfterDelay());
        }
        else
        {
            transform.parent = parent;
            transform.localPosition = initPos;
            transform.localScale = initScale;
            transform.localRotation = initRot;
        }
    }

    public void AddForceAtPosition(HitInfo lastHit, bool hitsTaken)
    {
        //If this breakable was instantly broken, apply the force to the entire object, not the center of each fragment.
        Vector3 pos;

        // With true, force goes to the point on this piece's bounds nearest the hit. With false,
        // it goes to the piece's own position.
        if (hitsTaken)
            pos = collider.ClosestPointOnBounds(lastHit.hitPoint);
        else
            pos = transform.position;

        if (rigidbody != null && lastHit != null)
            rigidbody.AddForceAtPosition(lastHit.forceVect * .5f, pos, lastHit.forceMode);
    }

    private IEnumerator StopAfterDelay()
    {
        // Turned back on because an earlier blink cycle may have ended with the renderer off.
        meshRenderer.enabled = true;
        //Wait while active
        yield return new WaitForSeconds(activeTime);

        //Start blinking and fading away
        float startTime = Time.time;
        // With blinkTime 1.5 and blinkInterval 0.1 the renderer toggles about 15 times before the
        // piece hides.
        while (Time.time - startTime < blinkTime)
        {
            yield return new WaitForSeconds(blinkInterval);
            //Start turning on and off
            meshRenderer.enabled = !meshRenderer.enabled;
        }

        SetActive(false);
    }


    #endregion

}
