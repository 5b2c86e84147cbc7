/*
 * Shows the player's lives as "X n" in a child TextMeshPro and rewrites the text only when
 * Player.instance.lives differs from the cached value.
 */
using UnityEngine;

using TMPro;

public class LivesDisplay : MonoBehaviour {

    private int _livesIndex;
    private TextMeshPro numLifeText;

    // Use this for initialization
    void Start()
    {
        _livesIndex = Player.instance.lives;
        numLifeText = GetComponentInChildren<TextMeshPro>();
        numLifeText.text = "X " + _livesIndex;
    }

    // Update is called once per frame
    void Update () 
	{
		if(_livesIndex != Player.instance.lives)
		{
			_livesIndex = Player.instance.lives;
			// Update clamps the number to 0..100, so -1 shows "X 0"; Start writes the raw value.
			numLifeText.text = "X " + Mathf.Clamp(_livesIndex,0,100);
		}
	}
}
