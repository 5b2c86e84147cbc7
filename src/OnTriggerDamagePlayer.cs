/*
 * Hurts the player, or the Enemy on a layer-11 object, that enters this trigger, pushing it along
 * x by pushForce. It then optionally plays an animation, shows particles for particleTime,
 * disables its collider, or hides and destroys itself. Objects on destroyedByLayers cause the same
 * particle, disable and destroy response without damage. DestroyMe does the hide-and-destroy just
 * once.
 */
using UnityEngine;
using System.Collections;

public class OnTriggerDamagePlayer : MonoBehaviour 
{
    public int damage;

	public bool canBeBlocked;

    public Animation activateAnimOnTouch;

    public GameObject onHitParticles;

    public Vector3 pushForce;

    public float particleTime = 1;

    public bool disableOnHit;

    public bool destroyOnHit;

    public LayerMask destroyedByLayers;

    public bool damageEnemies;

    private bool _isDestroying = false;

    void OnTriggerEnter(Collider c)
    {
        GameObject objHit = c.gameObject;
        if (objHit == Player.instance.gameObject || (objHit.gameObject.layer == 11))
        {
            HitInfo hit = new HitInfo();
            hit.damage = damage;
            hit.forceMode = ForceMode.Impulse;
            // The x sign depends on side: with pushForce.x 5, this object at x 3 and the target at
            // x 1, the push is +5.
            hit.forceVect = new Vector3((transform.position.x > objHit.transform.position.x) ? pushForce.x : -pushForce.x, pushForce.y, 0);
            hit.jumpOffHit = true;
            hit.hitEffectMask = 2052;
            hit.time = Time.time;
            hit.victim = Player.instance;
            if (objHit == Player.instance.gameObject)
            {
                Player.instance.TakeHit(hit);
            }
            else if (objHit.gameObject.layer == 11)
            {
                objHit.gameObject.GetComponent<Enemy>().TakeHit(hit);
            }

            if (activateAnimOnTouch != null)
            {
                activateAnimOnTouch.Play();
            }
            if (onHitParticles != null)
            {
                StartCoroutine(WaitForEndParticle());
            }
            if (disableOnHit)
            {
                GetComponent<Collider>().enabled = false;
            }
            if (destroyOnHit)
            {
                GetComponent<Renderer>().enabled = false;
                Destroy(gameObject, particleTime);
            }
        }
        // A layer is in the mask only if OR-ing in its bit leaves the mask unchanged; layer 8, for
        // example, is bit 256.
        if (destroyedByLayers == (destroyedByLayers | (1 << c.gameObject.layer)))
        {
            if (onHitParticles != null)
            {
                StartCoroutine(WaitForEndParticle());
            }
            if (disableOnHit)
            {
                GetComponent<Collider>().enabled = false;
            }
            if (destroyOnHit)
            {
                GetComponent<Renderer>().enabled = false;
                Destroy(gameObject, particleTime);
            }
        }
    }

    /// <summary>
    /// The _isDestroying guard matters because RollingRockObject calls this every frame once it is
    /// out of bounds.
    /// </summary>
    public void DestroyMe()
    {
        if (!_isDestroying)
        {
            _isDestroying = true;
            GetComponent<Renderer>().enabled = false;
            Destroy(gameObject, particleTime);
            if (onHitParticles != null)
            {
                StartCoroutine(WaitForEndParticle());
            }
        }
    }

    /// <summary>
    /// Shows the particle object for particleTime seconds, then hides it.
    /// </summary>
    IEnumerator WaitForEndParticle()
    {
        onHitParticles.SetActive(true);
        yield return new WaitForSeconds(particleTime);
        onHitParticles.SetActive(false);
    }
}
