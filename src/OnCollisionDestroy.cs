/*
 * On its first collision, spawns the particle template at the template's own position and
 * rotation, plays a sound, and destroys itself after 0.1 s.
 */
using UnityEngine;

public class OnCollisionDestroy : MonoBehaviour 
{
    public GameObject particlesOnDestroy;
    public AudioClip DestroySound;

    void OnCollisionEnter(Collision c)
    {
        if (particlesOnDestroy != null)
        {
            GameObject newPart;
            newPart = (GameObject)Instantiate(particlesOnDestroy, particlesOnDestroy.transform.position, particlesOnDestroy.transform.rotation);
            newPart.SetActive(true);
            // Clearing the template stops further collisions in the 0.1 s window from spawning it
            // again.
            particlesOnDestroy = null;
        }
        if (DestroySound != null)
        {
            AudioManager.PlaySound(DestroySound, transform);
        }
        Destroy(gameObject, 0.1f);
    }
}
