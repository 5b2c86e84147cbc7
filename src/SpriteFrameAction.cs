/*
 * Steps through frameNameOrdered one sprite per key press. A press on the last frame stores
 * levelToLoad under the levelToLoad key and loads the LoadOutSelectionNew scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpriteFrameAction : MonoBehaviour
{
    public tk2dSprite sprite;
    public int levelToLoad;
    public string[] frameNameOrdered;
    private int startingFrame;

    private void Start()
    {
        startingFrame = 0;
        // frameNameOrdered needs at least one name.
        sprite.SetSprite(frameNameOrdered[startingFrame]);
    }

    private void Update()
    {
        if (Input.anyKeyDown)
        {
            if (startingFrame < frameNameOrdered.Length - 1)
            {
                startingFrame++;
                sprite.SetSprite(frameNameOrdered[startingFrame]);
            }
            else
            {
                SteamPlayerPrefs.SetInt("levelToLoad", levelToLoad);
                SceneManager.LoadScene("LoadOutSelectionNew");
            }
        }
    }
}
