using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TriggerByAnimationVolume : MonoBehaviour
{
    // This script is a trigger specifically for causing animation to play when player touch it
    // Assign animation object to establish link
    // This script does not create any animation to the object

    public bool playerTrigger = false;
    public bool enemyTrigger = false;
    public bool repeat = false;
    public Animation[] animationObjects;

    void OnTriggerEnter(Collider other)
    {
        // Both players and enemies carry the Character tag; the Player component tells them apart.
        if (other.tag == "Character")
        {
            Player _thePlayer = other.gameObject.GetComponent<Player>();
            if (playerTrigger && _thePlayer != null)
            {
                for (int i = 0; i < animationObjects.Length; i++)
                {
                    animationObjects[i].Play();
                }

                if (!repeat)
                    Destroy(this);
            }

            else if (enemyTrigger && _thePlayer == null)
            {
                for (int i = 0; i < animationObjects.Length; i++)
                {
                    animationObjects[i].Play();
                }

                if (!repeat)
                    Destroy(this);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "TriggerIcon.png");
        Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, GetComponent<Collider>().bounds.size);
    }
}
