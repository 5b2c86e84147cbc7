/*
 * Runs a paged dialog. A trigger other than a key press opens it, and key presses step through
 * currentDialogBoxes. Stepping past the last box, or pressing back, closes it and raises
 * OnDialogEnd. Opening pauses the level, slides the speaker panel in from startX and types each
 * box letter by letter; closing slides the panel out and lifts the same pause. While animating or
 * lettering is set, a trigger only skips the typing. OnStart must run first, because it localizes
 * the boxes, sets up the arrow and picks startX.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using I2.Loc;

public class ActiveDialog : Action {

	/// <summary>
	/// Boxes are shown in order. SetDialogFrame inserts extra boxes here when a text is too long,
	/// so Count can grow while the dialog is open.
	/// </summary>
	public List<DialogBox> currentDialogBoxes;
	[System.NonSerialized]
	private int currentBoxFrame;
	/// <summary>
	/// True from opening until hideBox finishes; it gates paging, the back key, the timer countdown
	/// and the arrow bobbing loop.
	/// </summary>
	public bool show;

	private bool animating;
	private bool lettering;
	/// <summary>
	/// Seconds left before a key press may page on; it counts down from keyPressDelay in Update and
	/// is forced to -1 by a skip.
	/// </summary>
	private float timer;

	public tk2dSprite speakerSprite;
	private tk2dSprite arrowSprite;
	public TMPro.TextMeshPro text;
	public Trigger showBoxReference;
	public Trigger hideBoxReference;
	public bool fullPause;

	private bool skipWriting;
	private Vector3 initialArrowPosition;

	/// <summary>
	/// Off-screen local x that the speaker panel slides from and back to; OnStart sets it from the
	/// camera type.
	/// </summary>
	private float startX = -8.0f;
	private Hashtable bubbleMovement = new Hashtable(1);
	private Hashtable arrowMovementSettings = new Hashtable(1);
	private float keyPressDelay = 0.8f;
	private int textBoxLength = 100;

	public delegate void CountDownEventDel();
	public event CountDownEventDel OnDialogEnd;

	public override void OnStart(){
		base.OnStart ();

        // Fills each box's text from its localization key; boxes inserted later by splitting
        // already carry their text.
        foreach (DialogBox box in currentDialogBoxes){
			box.text = ScriptLocalization.Get(box.key);
        }

		if(arrowSprite == null)
		{
			CreateArrow();
		}
		initialArrowPosition = arrowSprite.transform.localPosition;


		if(Camera.main.orthographic)
		{ 
			startX = -25.0f;
		}else{
			startX = -15.0f;
		}

	}

	public override void DoReset(){

		base.DoReset ();

		isActive = true;
		currentBoxFrame = 0;

		bubbleMovement = new Hashtable(1);
		arrowMovementSettings = new Hashtable(1);

	}



	public void forceShow(){

		actionsTaken++;
		bubbleMovement.Add ("ease", LeanTweenType.easeInCubic);
		arrowMovementSettings.Add ("ease", LeanTweenType.easeInOutQuad);

		arrowSprite.gameObject.SetActive (false);
		show = true;
		
		StartCoroutine (arrowMovement ());
		
		timer = keyPressDelay;
		
		showBoxReference.Touch ();
		
		currentBoxFrame = 0;
		SetDialogFrame (currentDialogBoxes [currentBoxFrame]);
		
		StartCoroutine (showBox ());


	}

	public override void TakeAction (Trigger t){

		// While the panel moves or text is being typed, a trigger only skips the typing and
		// unlocks the next page at once.
		if (!animating && !lettering) {
			
			base.TakeAction (t);
			
			if (!(t is TriggerByKeyPress)) {
            	// These guards keep Add from meeting a key left by forceShow or an earlier open,
            	// since Hashtable.Add throws on a duplicate key.
            	if (!bubbleMovement.Contains("ease")) { bubbleMovement.Add ("ease", LeanTweenType.easeInCubic); }
				if(!arrowMovementSettings.Contains("ease")) { arrowMovementSettings.Add ("ease", LeanTweenType.easeInOutQuad); }

				arrowSprite.gameObject.SetActive (false);
				show = true;

				StartCoroutine (arrowMovement ());

				timer = keyPressDelay;

				showBoxReference.Touch ();

				currentBoxFrame = 0;
				SetDialogFrame (currentDialogBoxes [currentBoxFrame]);

				StartCoroutine (showBox ());
				
			} 
			else { 
				// A key press pages only while the dialog is shown and after the delay has run
				// out, so pages are at least 0.8 s apart unless the previous box was skipped.
				if (show && (timer < 0)) {
					currentBoxFrame += 1;
				
					// With 3 boxes, pressing on the third makes the index 3, which closes the
					// dialog instead of indexing past the end.
					if(currentBoxFrame > currentDialogBoxes.Count - 1){
				
						StartCoroutine (hideBox ());
						
						if (OnDialogEnd != null)
						{
							OnDialogEnd ();
						}
						
					}else { 
						
						arrowSprite.gameObject.SetActive(false);
						// Stops the panel's running tweens, tilts it 1 degree and springs it back
						// over 0.08 s as a page-turn jolt.
						LeanTween.cancel(speakerSprite.transform.parent.gameObject);
						speakerSprite.transform.parent.transform.rotation = Quaternion.Euler(0, 0, 1);
						LeanTween.rotateZ(speakerSprite.transform.parent.gameObject, 0, 0.08f).setEase(LeanTweenType.easeInOutBounce);
						
						SetDialogFrame (currentDialogBoxes [currentBoxFrame]);
						timer=keyPressDelay;
							
					}
				}
			}
		} else {
			// The running animateText then appends the rest without waiting, and timer -1 lets the
			// following press page at once.
			skipWriting = true;
			timer = -1.0f;
		}
	}

	private void CreateArrow()
	{
		// Reuses an arrow that an earlier CreateArrow left under the same parent, found by the
		// (Clone) name Unity gives instantiated objects, so no second arrow is made.
		if (text.transform.parent.FindChild ("arrowDialog(Clone)") != null) {
			arrowSprite = text.transform.parent.FindChild ("arrowDialog(Clone)").GetComponent<tk2dSprite> ();
		}

		if(arrowSprite == null){
			GameObject prefab 			= (GameObject)Instantiate (Resources.Load ("arrowDialog"), Vector3.zero, Quaternion.identity);
			arrowSprite 				= prefab.GetComponent <tk2dSprite> ();
			arrowSprite.transform.parent 					= text.transform.parent;
			arrowSprite.transform.localScale				= new Vector3 (0.7f, 0.7f, 0.7f);
			arrowSprite.transform.localPosition				= new Vector3 (1.5f, 0.13f, -1.0f);
		}

	}

	/// <summary>
	/// Bobs the arrow 0.15 above and below its rest height, half a second each way; show is checked
	/// once per one-second cycle, so a cycle already started finishes after closing.
	/// </summary>
	private IEnumerator arrowMovement(){
		while (show) {
			LeanTween.moveLocalY(arrowSprite.gameObject, (initialArrowPosition.y + 0.15f), 0.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.5f);
			LeanTween.moveLocalY(arrowSprite.gameObject, (initialArrowPosition.y - 0.15f), 0.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// The panel is placed at startX tilted 12 degrees and slides in once any fade ends; animating
	/// stays true until the frame after the last tween is cancelled.
	/// </summary>
	private IEnumerator showBox() {
		
		// fullPause chooses between the dialog-only pause flag and a full level pause; hideBox
		// lifts whichever one was set here.
		if(fullPause == false){
			Level.dialogPaused = true;
		}else{
			Level.instance.SetPause(true);
		}
		
			animating = true;

		
		if(Camera.main.orthographic)
		{ 
			speakerSprite.transform.parent.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			speakerSprite.transform.parent.transform.rotation = Quaternion.Euler(0, 0, 12);
			speakerSprite.transform.parent.transform.localPosition = new Vector3(startX, speakerSprite.transform.parent.transform.localPosition.y, speakerSprite.transform.parent.transform.localPosition.z);
		}else{
			speakerSprite.transform.parent.transform.localScale = new Vector3(0.35f,0.35f,1.0f);
			speakerSprite.transform.parent.transform.rotation = Quaternion.Euler(0, 0, 12);
			speakerSprite.transform.parent.transform.localPosition = new Vector3(startX, speakerSprite.transform.parent.transform.localPosition.y, speakerSprite.transform.parent.transform.localPosition.z);
		}
		
		

			while(AutoFade.Fading)
			{
				yield return new WaitForSeconds(0.1f);
			}
			

			// The slide to x 0 takes 0.5 s; the punch and straightening start at 0.4 s, so they
			// overlap its end.
			LeanTween.moveLocalX(speakerSprite.transform.parent.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeInCubic);
		
			yield return new WaitForSeconds(0.4f);
		
			LeanTween.scale(speakerSprite.transform.parent.gameObject, new Vector2(-0.3f, 0.2f), 0.6f).setEase(LeanTweenType.punch);
			
			LeanTween.rotateZ(speakerSprite.transform.parent.gameObject, 0, 0.3f).setEase(LeanTweenType.easeOutElastic);
		
			yield return new WaitForSeconds(0.4f);
		
			
			LeanTween.cancel(speakerSprite.transform.parent.gameObject);
			yield return new WaitForEndOfFrame();
			
			
				animating = false;
			
		
		}
	
		private void Update () {
		
			
			if(show && (timer > 0) ){
			
				timer -= Time.deltaTime;
			}
			
			// Back closes the dialog once the panel is still, even while text is being typed.
			if (show && animating == false && Keys.KeyDown (Keys.KeyEnum.back)) {
			
				StartCoroutine(hideBox());
				
				if (OnDialogEnd != null)
				{
					OnDialogEnd ();
				}
				
			}
		
		}

		private IEnumerator hideBox() {
		
			animating = true;
			
			if(Camera.main.orthographic)
			{ 
				speakerSprite.transform.parent.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			}else{
				speakerSprite.transform.parent.transform.localScale = new Vector3(0.4f,0.4f,1.0f);
			}
			LeanTween.rotateZ(speakerSprite.transform.parent.gameObject, 7, 0.3f).setEase(LeanTweenType.linear);
			LeanTween.moveLocalX(speakerSprite.transform.parent.gameObject, startX, 0.5f).setEase(LeanTweenType.easeOutCubic);
			
			yield return new WaitForSeconds(0.5f);
			
			speakerSprite.transform.parent.localScale = new Vector3(1.0f,1.0f,1.0f);
			
			text.gameObject.SetActive (false);
			arrowSprite.gameObject.SetActive (false);
			
			hideBoxReference.Touch ();
			
			// Clearing show ends the arrow bobbing loop and stops the timer countdown and paging.
			show = false;
			
			animating = false;
			
			if(fullPause == false){
				Level.dialogPaused = false;
			}else{
				Level.instance.SetPause(false);
			}
		
		}

		/// <summary>
		/// Types _goal one character every 0.017 s once any fade ends; if skipWriting is set
		/// partway, the rest is appended in the same frame.
		/// </summary>
		private IEnumerator animateText(string _goal){
			lettering = true;


			while(AutoFade.Fading)
			{
				yield return new WaitForSeconds(0.1f);
			}

			skipWriting = false;
			float delayChar = 0.017f;
			text.text = string.Empty;
			int curChar = 0;
			bool isHighlit = false;
			while (text.text != _goal && curChar < _goal.Length) {
				// Each '*' toggles a green highlight: the first opens a <#00ff00> tag and the next
				// closes it with </color>, so '*go*' shows 'go' in green.
				if(_goal.Substring(curChar, 1) == "*") {
					isHighlit = !isHighlit;
					if(isHighlit) {
						text.text += "<#00ff00>";
					} else {
						text.text += "</color>";
					}
				} else {
					text.text += _goal.Substring(curChar, 1);
				}
				curChar++;
				if(!skipWriting) {
					yield return new WaitForSeconds(delayChar);
				}
			}

			arrowSprite.gameObject.SetActive (true);
			arrowSprite.transform.localPosition = initialArrowPosition;
			LeanTween.cancel(arrowSprite.gameObject);

			// After a skip, lettering stays set for 0.1 s more, so presses in that window only
			// repeat the skip instead of paging.
			if(skipWriting) {
				yield return new WaitForSeconds(0.1f);
			} else {
				yield return new WaitForEndOfFrame ();
			}

			arrowSprite.transform.localRotation = Quaternion.Euler(0, 0, 3);
			LeanTween.rotateZ(arrowSprite.gameObject, 3.0f, 0.5f).setEase(LeanTweenType.punch);
			
			lettering = false;
		}

	private void SetDialogFrame(DialogBox box)
	{
		if (speakerSprite is tk2dAnimatedSprite)
		{
			((tk2dAnimatedSprite)speakerSprite).Play( box.frame );
		}
		else
		{
			speakerSprite.spriteId = speakerSprite.GetSpriteIdByName( box.frame );
		}

		if(speakerSprite.gameObject.activeInHierarchy && text.gameObject.activeInHierarchy == false)
			text.gameObject.SetActive(true);

		// Texts over 100 characters are cut at a word boundary. The remainder becomes a new box
		// right after this one and is split again when it is shown.
		if (box.text.Length > textBoxLength)
		{
			string txt1 = string.Empty;
			string[] words = box.text.Split(new char[]{' '});
			bool flag = true;
			int i = 0;
			while (flag)
			{
				// A first word longer than the limit leaves txt1 empty; it is then cut at the
				// limit after the loop.
				if ((txt1 + words[i]).Length > textBoxLength)
				{
					flag = false;
				}
				else
				{
					// Each kept word adds a trailing space that counts toward the limit. With
					// nine-letter words, ten fit as 100 characters; the eleventh would give 109.
					txt1 += words[i] + " ";
				}
				if (i + 1 >= words.Length)
				{
					flag = false;
				}
				else
				{
					i++;
				}
			}
			if (txt1.Length == 0)
			{
				txt1 = box.text.Substring(0, textBoxLength);
			}
			// The new box gets the full text and then loses the first txt1.Length characters, so
			// in the example above it starts at character 100.
			currentDialogBoxes.Insert(currentBoxFrame + 1, new DialogBox(box.frame, box.text));
			currentDialogBoxes[currentBoxFrame + 1].text = currentDialogBoxes[currentBoxFrame + 1].text.Remove(0, txt1.Length);
			box.text = txt1;
		}

		StartCoroutine (animateText (box.text));


	}



}
