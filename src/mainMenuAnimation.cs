/*
 * Plays the main menu intro and handles back presses in the option and credit submenus. Start
 * plays the announcer sound, shrinks the title and launches startAnimation. That coroutine bounces
 * the title in, punches the fist, shakes the main camera, grows the small chunks and fires the
 * brick explosion. startShake runs only once, guarded by startAnimDone: it plays the punch sound
 * and highlights the first menu button 0.2 s later. Until then startAnimation leaves every button
 * unhighlighted. Update sends the back key to whichever of the option or credit cameras is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class mainMenuAnimation : MonoBehaviour
{
  public Hashtable animSettings;
  public List<brickAnimation> brickAnimations;
  public MenuSelection selection;
  public MenuSelection optionSelection;
  public MenuSelection creditSelection;
  public AudioClip punchSound;
  public AudioClip announcerSound;
  private bool startAnimDone;
  public tk2dSprite struggle;
  public tk2dSprite fist;
  public tk2dSprite miniChunks;
  public Camera optionCamera;
  public Camera creditCamera;
  public ParticleSystem brickExplosion;

  private void Start ()
  {
    AudioManager.PlaySound(this.announcerSound, this.transform.position);
    this.struggle.transform.localScale = new Vector3(0.46f, 0.46f, 0.46f);
    this.animSettings = new Hashtable();
    this.animSettings.Add("ease", LeanTweenType.easeOutQuad);
    this.StartCoroutine(this.startAnimation());
  }

  public void startShake()
  {
    // Later calls return here, so the punch sound and the selection happen only once.
    if (this.startAnimDone)
      return;
    this.startAnimDone = true;
    AudioManager.PlaySound(this.punchSound, this.transform.position);
    this.StartCoroutine(this.waitAndSelect());
  }

  private IEnumerator waitAndSelect()
  {
    yield return new WaitForSeconds(0.2f);
    this.selection.UnhighlightExceptForButtonAndAnimate(this.selection.menuButtons[0]);
  }

  private IEnumerator startAnimation()
  {
    yield return new WaitForSeconds(0.1f);
    // The Vector2 cast gives a z scale of 0.
    LeanTween.scale(this.struggle.gameObject, (Vector3) new Vector2(0.95f, 0.95f), 0.8f).setEase(LeanTweenType.easeOutBounce);
    yield return new WaitForSeconds(0.2f);
    LeanTween.scale(this.fist.gameObject, new Vector3(0.5f, 0.5f, 0.0f), 0.8f).setEase(LeanTweenType.punch);
    LeanTween.rotateZ(this.fist.gameObject, 0.0f, 0.4f).setEase(LeanTweenType.easeOutBounce);
    LeanTween.move(Camera.main.gameObject, new Vector2(0.2f, 0.2f), 0.3f).setEase(LeanTweenType.punch);
    this.miniChunks.CachedRenderer.enabled = true;
    // Saves the full scale, shrinks the chunks to a third, and tweens them back over 0.4 s. For
    // example, a scale of 3 goes to 1 and then back to 3.
    Vector3 localScale = this.miniChunks.transform.localScale;
    this.miniChunks.transform.localScale /= 3f;
    LeanTween.scale(this.miniChunks.gameObject, localScale, 0.4f).setEase(LeanTweenType.easeOutExpo);
    // Clears every highlight, so no button shows as selected until startShake's delayed selection.
    this.selection.UnhighlightOthers((GUIButton) null);
    this.brickExplosion.Play();
  }

  private void Update ()
  {
    if (!Keys.KeyDown(Keys.KeyEnum.back))
      return;
    if (this.optionCamera.enabled)
    {
      // If the first option button is already selected, back applies it. Otherwise back only moves
      // the highlight to that button.
      if (this.optionSelection.getSelectedIndex() == 0)
        this.optionSelection.menuButtons[0].ApplyAction();
      else
        this.optionSelection.UnhighlightExceptForButtonAndAnimate(this.optionSelection.menuButtons[0]);
    }
    // The option and credit checks are independent, so both can act in the same frame if both
    // cameras are on.
    if (!this.creditCamera.enabled)
      return;
    this.creditSelection.menuButtons[0].ApplyAction();
  }
}
