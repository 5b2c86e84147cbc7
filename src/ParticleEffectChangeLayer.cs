/*
 * Moves the renderer of every particle system under prefabObject, including its own, to the given
 * sorting layer and order when ChangeLayer is called.
 */
using UnityEngine;

public class ParticleEffectChangeLayer : MonoBehaviour
{
    public GameObject prefabObject;
    public string newLayer;
    public int newLayerNumber;

    public void ChangeLayer()
    {
        // This overload skips inactive children.
        ParticleSystem[] systems = prefabObject.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem system in systems)
        {
            ParticleSystemRenderer rend = system.GetComponent<ParticleSystemRenderer>();
            rend.sortingLayerName = newLayer;
            rend.sortingOrder = newLayerNumber;
        }

    }
}
