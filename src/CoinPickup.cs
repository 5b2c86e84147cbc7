/*
 * Spawns one coin pickup at this object's position through the pickup manager. It does so on the
 * first frame, or once the assigned trigger has been touched, and draws a red gizmo sphere to mark
 * the spot.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour
{
    bool created = false;
    public bool floating;
    public float decayTime;
    public bool useTriggerToSpawn;
    public Trigger triggerToSpawn;
    public TypeOfCoin coin = TypeOfCoin.small; //what coin is it?!
    float gizmoRange = .9f;
    public bool noDecay = true;

    public enum TypeOfCoin
    {
        small,
        medium,
        large,
        giant
    }

    /// <summary>
    /// Indexed by the coin enum value, so the entries must stay in TypeOfCoin order.
    /// </summary>
    string[] coinArr = new string[]
    {
        "ComboCoin-Small",
        "ComboCoin-Medium",
        "ComboCoin-Large",
        "ComboCoin-Giant"
    };

    void Update()
    {
        if (!created)
        {
            // Short-circuiting means the trigger is only read when useTriggerToSpawn is set.
            if (!useTriggerToSpawn || triggerToSpawn.triggerTouched)
            {
                created = true;
                PickupManager.instance.FloatingPickUps(coinArr[(int)coin], transform.position, floating, noDecay, decayTime);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, gizmoRange);
    }

}
