/*
 * Defines a box trigger that becomes the camera controller's current region while the player is
 * inside, and can force a zoom distance. ConstrainCamera shifts a camera position so that the
 * viewport, measured at the region's depth, stays inside the box in x and y. It uses the Player
 * and Level singleton instances.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CameraRegion : MonoBehaviour {
    public float lockCameraLeftFactor  = 1f;
    public float lockCameraRightFactor = 1f;
    public bool assignOnTriggerEnter = false;
    public bool clearOnTriggerExit = false;
    public bool forceCameraZoom = false;
    public float zoomToDistance = 9;

    private float zDiff;
    private Vector3 bl;
    private Vector3 tr;
    private Vector3 moveDiff;
    private Bounds b;

    // Use this for initialization
    void Start () {
        // Forces the box to be a trigger, so the player's overlap raises trigger callbacks.
        GetComponent<Collider>().isTrigger = true;
    }

    void OnTriggerStay(Collider other){
        // Runs every physics step while the player stays inside, so the region takes back
        // currentRegion even if another region overwrote it.
        if (assignOnTriggerEnter && other.gameObject == Player.instance.gameObject) {
            Level.instance.camController.currentRegion = this;
            if (forceCameraZoom) {
                Level.instance.camController.forceCameraZoom (zoomToDistance);
            }
        }
    }

    void OnTriggerExit(Collider other){
        if (clearOnTriggerExit && other.gameObject == Player.instance.gameObject) {
            // The collider stays a trigger after the player leaves.
            GetComponent<Collider>().isTrigger = true;
        }
        // Leaving a clearing region clears the current one and ends a forced zoom, only if this
        // region is still the assigned one.
        if (clearOnTriggerExit && other.gameObject == Player.instance.gameObject
            && Level.instance.camController.currentRegion == this) {
            Level.instance.camController.currentRegion = null;
            Level.instance.camController.endForceZoom();
        }
    }

    public Vector3 ConstrainCamera(Camera c){
        // Viewport corners are measured at the region's depth. If the view is out on both sides,
        // the right and top checks win.
        zDiff = transform.position.z - c.transform.position.z;
        bl = c.ViewportToWorldPoint(new Vector3(0f, 0f, zDiff));
        tr = c.ViewportToWorldPoint(new Vector3(1f, 1f, zDiff));
        b  = GetComponent<Collider>().bounds;
        moveDiff.x = moveDiff.y = moveDiff.z = 0f;

        if(bl.x < b.min.x){ moveDiff.x = (b.min.x - bl.x); }
        if(tr.x > b.max.x){ moveDiff.x = (b.max.x - tr.x); }

        if(bl.y < b.min.y){ moveDiff.y = (b.min.y - bl.y) ; }
        if(tr.y > b.max.y){ moveDiff.y = (b.max.y - tr.y); }

        return c.transform.position + moveDiff;
    }

    public Vector3 ConstrainCamera(Camera c, Vector3 nextPos){
        // Depth is taken from the planned position, not the camera's current one.
        zDiff = transform.position.z - nextPos.z;
        moveDiff = nextPos - c.transform.position;
        moveDiff.z = 0f;
        // Current corners are shifted by the planned x/y move to predict the view at nextPos.
        bl = c.ViewportToWorldPoint(new Vector3(0f, 0f, zDiff)) + moveDiff;
        tr = c.ViewportToWorldPoint(new Vector3(1f, 1f, zDiff)) + moveDiff;
        b  = GetComponent<Collider>().bounds;
        moveDiff.x = moveDiff.y = moveDiff.z = 0f;

        // Under forced zoom, a view wider than the box is centred on it instead of clamped.
        if (forceCameraZoom && Mathf.Abs (bl.x - tr.x) > b.size.x) {
            moveDiff.x = (b.center.x - nextPos.x);
        } else {
            // The factors scale the correction. With the left edge at -12 and b.min.x at -10, a
            // factor of 1 shifts by 2, and 0 leaves that side unclamped.
            if(bl.x < b.min.x){ moveDiff.x = (b.min.x - bl.x) * lockCameraLeftFactor; }
            if(tr.x > b.max.x){ moveDiff.x = (b.max.x - tr.x) * lockCameraRightFactor; }
        }

        // Vertical clamping uses no factor.
        if(bl.y < b.min.y){ moveDiff.y = (b.min.y - bl.y); }
        if(tr.y > b.max.y){ moveDiff.y = (b.max.y - tr.y); }

        return nextPos + moveDiff;
    }

    void OnDrawGizmos(){
        Gizmos.color = Color.blue * 0.5f;
        Gizmos.DrawCube(transform.position, Vector3.one);
        Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, GetComponent<Collider>().bounds.size);
    }

}
