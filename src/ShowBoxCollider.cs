/*
 * Draws this object's collider bounds as a green wire box in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ShowBoxCollider : MonoBehaviour {

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, GetComponent<Collider>().bounds.size);
    }
}
