/*
 * Hides the cursor, fades a logo texture in, holds it, fades it out and then loads levelToLoad.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    public GUITexture logoSplash;
    public float timer = 2;
    public string levelToLoad = "newMainMenu";

    private float splitTimer;

    private Color logoColor;

    private void Start()
    {
        Cursor.visible = false;

        // Fade in, hold and fade out each take a third of timer, after a fixed 0.5 s wait. With
        // timer 2, each phase takes about 0.67 s.
        splitTimer = timer / 3f;

        logoColor = logoSplash.color;
        logoColor.a = 0;
        logoSplash.color = logoColor;

        StartCoroutine(DisplayScene());
    }

    private IEnumerator DisplayScene()
    {
        float step = 1f / splitTimer;
        yield return new WaitForSeconds(0.5f);

        float i = 0;
        while (i < 1)
        {
            i += step * Time.deltaTime;
            // Alpha peaks at 0.5, not 1. Lerp clamps i, so overshooting 1 on the last frame is
            // harmless.
            logoColor.a = Mathf.Lerp(0, 1, i) * 0.5f;
            logoSplash.color = logoColor;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(splitTimer);

        i = 0;
        while (i < 1)
        {
            i += step * Time.deltaTime;
            logoColor.a = Mathf.Lerp(1, 0, i) * 0.5f;
            logoSplash.color = logoColor;
            yield return new WaitForEndOfFrame();
        }

        SceneManager.LoadScene(levelToLoad);
    }
}
