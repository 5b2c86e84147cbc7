/*
 * Draws a chain from this pivot to a boulder. Each frame it shows only the links that are closer
 * to the pivot than the boulder is, minus a 0.2 margin, and hides the rest. It then turns the
 * pivot so its local down axis points at the boulder.
 */
using UnityEngine;

public class CraneChain : MonoBehaviour {

    public GameObject boulderObject;
    public GameObject[] chains;
    public Crane craneScript;
    void Start() {
        //iterate through all linkgs
        foreach (GameObject go in chains)
            go.gameObject.SetActive(false);
    }

    void Update() {
        foreach (GameObject go in chains) {
            if (Vector3.Distance(transform.position,boulderObject.transform.position) > 
                (Vector3.Distance(transform.position,go.transform.position) + .2f) ) {
                if(!go.gameObject.activeSelf)
                    go.gameObject.SetActive(true);
            }
            else if (go.gameObject.activeSelf)
                go.gameObject.SetActive(false);
        }

        Vector3 dir = boulderObject.transform.position - transform.position;
        float angle = Mathf.Atan2(dir.y,dir.x) * Mathf.Rad2Deg;
        // The 90 degree offset turns local down toward the boulder. A boulder straight below gives
        // angle -90 and a rotation of 0.
        transform.rotation = Quaternion.AngleAxis(angle+90, Vector3.forward);
    }
}
