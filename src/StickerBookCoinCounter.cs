/*
 * Keeps a text label in step with the saved coin total, polling every frame and reformatting only
 * when the value changes.
 */
using System;
using TMPro;
using UnityEngine;

public class StickerBookCoinCounter : MonoBehaviour
{
    TextMeshPro coinsText;
    int coins = 0;
	// Use this for initialization
	void Start ()
    {
        coinsText = gameObject.GetComponent<TextMeshPro>();
        setCoin();
	}

    // Update is called once per frame
    void Update ()
    {
		if(coins != SaveManager.getCoins())
        {
            setCoin();
        }
	}

    private void setCoin()
    {
        coins = SaveManager.getCoins();
        // The shown value is clamped to 0 through 999,999. N0 adds the culture's group separators,
        // for example 1,234.
        int displayCoins = Mathf.Clamp(coins, 0, 999999);
        coinsText.text = String.Format("{0:N0}", displayCoins);
    }
}
