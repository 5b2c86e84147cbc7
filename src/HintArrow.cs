/*
 * Hides a sprite and reveals it, with its animation playing, once the object has stayed enabled
 * for TimeBeforeShow seconds; each enable restarts the count and each disable hides and stops it.
 */
using UnityEngine;

public class HintArrow : MonoBehaviour {

    private MeshRenderer meshRenderer;
    private tk2dSpriteAnimator spriteAnimator;
    private float currentTimer = 0f;
    public float TimeBeforeShow = 15f;

	// Use this for initialization
	void Awake () {
        meshRenderer = GetComponent<MeshRenderer>();
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        meshRenderer.enabled = false;
	}

	// Update is called once per frame
	void Update () {

        currentTimer += Time.deltaTime;

        // The renderer check makes the reveal happen only once per enable.
        if (currentTimer >= TimeBeforeShow && !meshRenderer.enabled)
        {
            meshRenderer.enabled = true;
            spriteAnimator.Play();
        }
	}

    void OnEnable()
    {
        currentTimer = 0;
        meshRenderer.enabled = false;
    }

    void OnDisable()
    {
        meshRenderer.enabled = false;
        spriteAnimator.Stop();
    }
}
