/*
 * Spawns one pickup, named by the fruit enum value, through the pickup manager. It does so on the
 * first frame, or once the assigned trigger has been touched, and marks the spot with a red gizmo
 * sphere.
 */
using UnityEngine;

public class FruitPickup : MonoBehaviour
{
    PickupSetReturn[] pickups;
    bool created = false;
    public bool floating;
    public float decayTime;
    public bool useTriggerToSpawn;
    public Trigger triggerToSpawn;
    public TypeOfFruit fruit = TypeOfFruit.small; //what fruit is it?!
    float gizmoRange = .9f;
    public bool noDecay = true;
    /// <summary>
    /// Indexed by TypeOfFruit, so its three entries must stay in the same order as the enum.
    /// </summary>
    string[] fruitArr = new string[] { "Stickers", "HealthPickup-Medium", "HealthPickup-Large" };

    public enum TypeOfFruit
    {
        small,
        medium,
        large
    }

    void Start()
    {

    }


    void Update()
    {
        if (!created)
        {
            // The trigger is only read when useTriggerToSpawn is set.
            if (!useTriggerToSpawn || triggerToSpawn.triggerTouched)
            {
                created = true;
                PickupManager.instance.FloatingPickUps(fruitArr[(int)fruit], transform.position, floating, noDecay, decayTime);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, gizmoRange);
    }
}
