/*
 * Scrolls a list of credit lines upward while the child camera is enabled. Every delay period
 * Update spawns the next entry from the title or text prefab at startHeight, localizing titles and
 * entries flagged isLocalize, and adds it to a list; each frame every listed line moves up, fades
 * in below stopHeight, and fades out and is destroyed above it. Disabling the camera resets the
 * sequence and destroys all lines, so re-enabling it starts the credits over.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;

public class CreditsScreen : MonoBehaviour
{
    [Serializable]
    public class fontFormat
    {
        public string name;
        public bool isTitle;
		public bool isLocalize;
    }

    public fontFormat[] credits;
    public float delay;
    public float speed;
    public GameObject textMeshPrefab;
    public GameObject titleMeshPrefab;

    public Transform startHeight;
    public Transform stopHeight;

    public bool fade = true;

    private int creditsIndex;
	private float timer;
    private Camera creditCamera;
    private List<TextMeshPro> textMeshList;

    /// <summary>
    /// Hidden at start and whenever the camera is off; shown once every line is gone after at least
    /// two entries have spawned.
    /// </summary>
    public GameObject fortesterone;

    void Start()
    {
        creditsIndex = 0;
        timer = delay;
        creditCamera = GetComponentInChildren<Camera>();
        textMeshList = new List<TextMeshPro>();
        fortesterone.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (creditCamera.enabled)
        {
            timer -= Time.deltaTime;

            if (timer < 0 && (creditsIndex < credits.Length))
            {
                GameObject prefabObj = (credits[creditsIndex].isTitle) ? titleMeshPrefab : textMeshPrefab;
                UnityEngine.Object textMeshObj = Instantiate(prefabObj, startHeight.position, Quaternion.identity);
                TextMeshPro textMeshes = ((GameObject)textMeshObj).GetComponent<TextMeshPro>();
				textMeshes.text = (credits[creditsIndex].isTitle || credits[creditsIndex].isLocalize) ?  I2.Loc.ScriptLocalization.Get(credits[creditsIndex].name) : credits[creditsIndex].name;
                if (fade)
                {
                    textMeshes.color = new Color(textMeshes.color.r, textMeshes.color.g, textMeshes.color.b, 0);
                }
                textMeshList.Add(textMeshes);


                // Gap to the next entry: the full delay after a title, 0.4 s less after plain
                // text, plus 0.6 s when the next entry is a title. With delay 1, a text line
                // followed by a title gives 1 − 0.4 + 0.6 = 1.2 s.
                timer = (credits[creditsIndex].isTitle) ? delay : delay - 0.4f;
                creditsIndex++;
				if ((creditsIndex < credits.Length) && (credits[creditsIndex].isTitle))
				{
					timer += 0.6f;
				}

            }
            for (int i = 0; i < textMeshList.Count; i++)
            {
                TextMeshPro textMesh = textMeshList[i];

                textMesh.transform.Translate(Vector3.up * Time.deltaTime * speed);
                if (fade)
                {
                    // A line fades in only below the stop height; past it, it fades out.
                    if (textMesh.color.a < 1 && textMesh.transform.position.y <= stopHeight.position.y)
                    {
                        // Alpha grows by 0.001 per frame regardless of frame time, so a full
                        // fade-in takes 1000 frames.
                        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a + 0.001f);
                    }
                }
            }
            for (int i = 0; i < textMeshList.Count; i++)
            {
                if (textMeshList[i].transform.position.y > stopHeight.position.y)
                {
                    TextMeshPro textMesh = textMeshList[i];
                    if (fade)
                    {
                        if (textMesh.color.a > 0)
                        {
                            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a - 0.001f);
                        }
                        else
                        {
                            // With fading on, a line is removed only once fully transparent; with
                            // fading off, it is removed as soon as it passes the stop height.
                            textMeshList.RemoveAt(i);
                            Destroy(textMesh.gameObject);
                        }
                    }
                    else {
                        textMeshList.RemoveAt(i);
                        Destroy(textMesh.gameObject);
                    }
                }
            }

            if (textMeshList.Count == 0 && creditsIndex > 1) {
                fortesterone.SetActive(true);
            }
        }

        // Runs every frame the camera is off, holding the timer at delay so the first entry
        // appears one delay after the camera turns back on.
        if (!creditCamera.enabled) {
            creditsIndex = 0;
            timer = delay;

            if (textMeshList.Count > 0) {
                for (int i = 0; i < textMeshList.Count; i++) {
                    Destroy(textMeshList[i].gameObject);
                }
                textMeshList.Clear();
            }

            fortesterone.SetActive(false);
        }
    }
}
