/*
 * Shows the keyboard key bound to showMove and pulses it, only when no joystick names are
 * reported; otherwise the object deactivates itself. The anim coroutine loops for the whole play
 * session, growing the key sprite to 0.4 above its start scale and shrinking it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class btnInstructionKeyboard : MonoBehaviour {

	public Keys.KeyEnum showMove;
	public tk2dTextMesh keyText;
	public tk2dSprite keySprite;
	public GameObject gamepadParticles;
	
	Vector3 startScale;
	
	// Use this for initialization
	void Start () {
		
		startScale = keySprite.transform.localScale;
		
		List<string> _buttons = Keys.keyList[showMove];
		foreach(string s in _buttons)
		{
			// Entries split on underscores; one whose first part is "Keyboard" supplies its third
			// part as the label, the last such entry winning.
			if(s.Split('_')[0] == "Keyboard")
			{
				keyText.text = s.Split('_')[2];	
			}
		}
		if(keyText.text.Length > 1)
		{
			keySprite.SetSprite("Space");	
		
		}
		
		if(Input.GetJoystickNames().Length == 0)
		{
			gamepadParticles.SetActive(false);
			StartCoroutine(anim());
		}else{
			gameObject.SetActive(false);	
		}
		
		
		
		
	}
	
	IEnumerator anim()
	{
		while(Application.isPlaying)
		{
			while(keySprite.transform.localScale.x < startScale.x + 0.4f)
			{
				keySprite.transform.localScale = new Vector3(keySprite.transform.localScale.x + (3 * Time.deltaTime), keySprite.transform.localScale.y + (3 * Time.deltaTime), 1);
				yield return new WaitForEndOfFrame();
			}
			
			while(keySprite.transform.localScale.x > startScale.x)
			{
				keySprite.transform.localScale = new Vector3(keySprite.transform.localScale.x - (4 * Time.deltaTime), keySprite.transform.localScale.y - (4 * Time.deltaTime), 1);
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
