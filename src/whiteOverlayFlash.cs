/*
 * Flashes a sprite by fading its alpha from minColor's to maxColor's, holding for maxHoldTime
 * seconds, then fading back; only alpha changes, and the colour channels stay those of minColor.
 */
using UnityEngine;
using System.Collections;

public class whiteOverlayFlash : MonoBehaviour
{
	public Color minColor;
	public Color maxColor;
	
	public float speedToMax;
	public float speedToMin;
	
	public float maxHoldTime;
	
	public tk2dSprite objectToFlash;
	
	private bool isWhiteFlashing;
	

	public void startWhiteFlash()
	{
		// isWhiteFlashing blocks overlapping flashes, and the active check is needed because Unity
		// cannot start a coroutine on an inactive object.
		if(!isWhiteFlashing && gameObject.activeInHierarchy)
		{
			isWhiteFlashing = true;
			StartCoroutine(whiteFlash());
		}
	}
	
	IEnumerator whiteFlash()
	{
		objectToFlash.gameObject.SetActive(true);
		Color curColor = minColor;
		while( objectToFlash.color.a != maxColor.a)
		{
			curColor.a = Mathf.MoveTowards(curColor.a, maxColor.a, (speedToMax * Time.deltaTime));
			// Snapping within 0.01 lets the exact-equality loop test end.
			if(Mathf.Abs(curColor.a - maxColor.a) < 0.01f)
			{
				curColor.a = maxColor.a;
			}
			objectToFlash.color = curColor;
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(maxHoldTime);
		
		
		while( objectToFlash.color.a != minColor.a)
		{
			curColor.a = Mathf.MoveTowards(curColor.a, minColor.a, (speedToMin * Time.deltaTime));
			if(Mathf.Abs(curColor.a - minColor.a) < 0.01f)
			{
				curColor.a = minColor.a;
			}
			objectToFlash.color = curColor;
			yield return new WaitForEndOfFrame();
		}
		isWhiteFlashing = false;

	}
	
	
	
}
