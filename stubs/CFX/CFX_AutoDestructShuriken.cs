// Stand-in for the particle package's self-destroying effect: a plain headless replacement, not the
// package.
using System.Collections;
using UnityEngine;

/// <summary>
/// Checks every half second whether its GameObject's particles (children included) are still alive;
/// once they are not, destroys the GameObject, or only deactivates it when OnlyDeactivate is set.
/// </summary>
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine(CheckIfAlive());
    }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        while (ps != null)
        {
            yield return new WaitForSeconds(0.5f);
            if (!ps.IsAlive(true))
            {
                if (OnlyDeactivate)
                    gameObject.SetActive(false);
                else
                    Destroy(gameObject);
                break;
            }
        }
    }
}
