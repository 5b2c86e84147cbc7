/*
 * Keeps a single Option object across scene loads: the first instance marks itself
 * DontDestroyOnLoad, and any later instance destroys itself in Awake, so controlOptions lives on
 * the survivor.
 */
using UnityEngine;

public class Option : MonoBehaviour {

    public int controlOptions = 0;

    /// <summary>
    /// Static, so it is shared by all instances and stays true for the rest of the session.
    /// </summary>
    private static bool created = false;
    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

	// Update is called once per frame
	void Update ()
	{
	}
}
