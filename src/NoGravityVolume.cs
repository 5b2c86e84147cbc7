/*
 * Switches gravity off for a Player tagged Character while inside this trigger volume and back on
 * when it leaves. OnTriggerStay reapplies the off state every physics step, so gravity stays off
 * even if something enables it inside the volume.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class NoGravityVolume : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Character")
        {
            Player p = other.gameObject.GetComponent<Player>();
            if (p != null)
            {
                p.rigidbody.useGravity = false;
            }
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Character")
        {
            Player p = other.gameObject.GetComponent<Player>();
            if (p != null)
            {
                p.rigidbody.useGravity = true;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Character")
        {
            Player p = other.gameObject.GetComponent<Player>();
            if (p != null)
            {
                p.rigidbody.useGravity = false;
            }
        }
    }


    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "TriggerIcon.png");
        Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, GetComponent<Collider>().bounds.size);
    }
}
