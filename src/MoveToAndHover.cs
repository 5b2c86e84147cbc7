/*
 * After delay, tweens the local position to posToMoveTo over moveTime, then hovers around that
 * point for as long as the application plays.
 */
using UnityEngine;
using System.Collections;

public class MoveToAndHover : MonoBehaviour 
{
    public float delay;
    public float maxHoverDist;
    public float hoverSpeedX;
    public float hoverSpeedY;
    public Vector3 posToMoveTo;
    public float moveTime; 
    public LeanTweenType moveType;

    void Start()
    {
        StartCoroutine(AnimationRoutine());
    }	

    IEnumerator AnimationRoutine()
    {
        yield return new WaitForSeconds(delay);
        LeanTween.moveLocal(gameObject, posToMoveTo, moveTime).setEase(moveType);
        yield return new WaitForSeconds(moveTime);
        // Random phase offsets of up to one speed unit keep several hovering objects out of step.
        float randomizerX = Random.value * hoverSpeedX;
        float randomizerY = Random.value * hoverSpeedY;
        while (Application.isPlaying)
        {
            // Lerps toward a sine/cosine point around posToMoveTo, easing at about 5 per second;
            // the z offset is zero, so z settles at posToMoveTo.
            transform.localPosition = Vector3.Lerp(transform.localPosition, posToMoveTo + new Vector3(Mathf.Sin(hoverSpeedX * Time.time + randomizerX) *maxHoverDist, Mathf.Cos(hoverSpeedY * Time.time+ randomizerY) *maxHoverDist, 0f), 5 *Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
