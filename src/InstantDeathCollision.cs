/*
 * Trigger volume that kills whatever enters it, as chosen by its flags: the player (health set to
 * -100), enemies (at once or after a delay) and breakables. A player entering with the
 * invincibility power-up is not killed straight away; Update kills them as soon as the power-up
 * ends while they are still inside, and leaving the volume cancels this. Entries while AutoFade is
 * fading are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InstantDeathCollision : MonoBehaviour
{
    public bool killPlayer;

    public bool killEnemies;

    public bool killBreakables;

    public bool delayKill;

    public float delayTime;

    /// <summary>
    /// True while an invincible player is inside the volume.
    /// </summary>
    private bool checkInvincibility;

    private void Update()
    {
        if (checkInvincibility && (!Player.instance.poweredUp || !Player.instance.powerUpType.Equals(Player.PowerUpType.Invincibility)))
        {
            checkInvincibility = false;
            Player.instance.health = -100;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (AutoFade.Fading)
        {
            return;
        }
        // A Character that is not a player, or any Character when killPlayer is false, falls
        // through to the enemy branch.
        if (other.tag == "Character")
        {
            Player component = other.gameObject.GetComponent<Player>();
            if (killPlayer && component != null)
            {
                if (Player.instance.poweredUp && Player.instance.powerUpType.Equals(Player.PowerUpType.Invincibility))
                {
                    checkInvincibility = true;
                }
                else
                {
                    Player.instance.health = -100;
                }
            }
            else
            {
                if (!killEnemies)
                {
                    return;
                }
                GameObject gameObject = other.gameObject;
                if (!(gameObject != null))
                {
                    return;
                }
                Enemy component2 = gameObject.GetComponent<Enemy>();
                if (!(component2 != null))
                {
                    return;
                }
                if (delayKill)
                {
                    // An enemy already on a delay keeps its first start time, so re-entering does
                    // not restart the countdown.
                    if (!component2.instantDeathDelay)
                    {
                        component2.instantDeathDelay = true;
                        component2.instantDeathDelayStart = Time.time;
                        component2.instantDeathDelayTime = delayTime;
                    }
                }
                else
                {
                    // Marks the cause before setting health to 0.
                    component2.killedByInstantDeath = true;
                    component2.health = 0;
                }
            }
        }
        else
        {
            if (!killBreakables || !(other.tag == "Breakable"))
            {
                return;
            }
            GameObject gameObject2 = other.gameObject;
            if (!(gameObject2 != null))
            {
                return;
            }
            Breakable component3 = gameObject2.GetComponent<Breakable>();
            if (component3 != null)
            {
                component3.Break();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Character")
        {
            Player component = other.gameObject.GetComponent<Player>();
            if (component != null && killPlayer)
            {
                checkInvincibility = false;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(base.transform.position, "TriggerIcon.png");
        Gizmos.DrawWireCube(base.GetComponent<Collider>().bounds.center, base.GetComponent<Collider>().bounds.size);
    }
}
