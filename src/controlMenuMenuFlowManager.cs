/*
 * Moves a highlight across menu buttons while the controls camera is on. It follows the up, down,
 * left and right links held by each button's menuFlowDirection. wasOn detects when the camera
 * turns on or off: turning on highlights button 0, and turning off raises resetDefault. Moves are
 * limited to one batch per buttonMoveDelay seconds. The back key is ignored while a keybind button
 * is capturing input. Otherwise it applies button 0 if that button is already selected, or jumps
 * the highlight to button 0.
 */
using UnityEngine;


public class controlMenuMenuFlowManager : MonoBehaviour
{
  public menuFlowDirection curFlowDirection;
  public MenuSelection menuSel;
  public Camera controlCam;
  private bool wasOn;
  public float buttonMoveDelay;
  /// <summary>
  /// A value of -1 lets the first move happen as soon as the camera turns on.
  /// </summary>
  private float lastMoveTime = -1f;

  public event ResetDefault resetDefault;

  private void Update ()
  {
    if (controlCam.enabled && !wasOn)
    {
      wasOn = true;
      menuSel.UnhighlightExceptForButtonAndAnimate(menuSel.menuButtons[0]);
      curFlowDirection = menuSel.menuButtons[0].GetComponent<menuFlowDirection>();
    }
    if (wasOn && !controlCam.enabled)
    {
      // The event is raised without a null check, so a handler must be subscribed before the
      // camera turns off.
      this.resetDefault();
      wasOn = false;
    }
    // Example: with a delay of 0.2 and a last move at 5.0, the next move is allowed from 5.2. The
    // four checks are separate ifs, so a diagonal can apply two moves in one frame. Each later
    // check reads the curFlowDirection that an earlier check has just updated.
    if (Time.time - lastMoveTime >= buttonMoveDelay && wasOn)
    {
      if (curFlowDirection.upOption != null && Keys.GetAxisPressed("Vertical") > 0.8f)
      {
        menuSel.UnhighlightExceptForButtonAndAnimate(curFlowDirection.upOption);
        curFlowDirection = curFlowDirection.upOption.GetComponent<menuFlowDirection>();
        lastMoveTime = Time.time;
      }
      if (curFlowDirection.downOption != null && Keys.GetAxisPressed("Vertical") < -0.8f)
      {
        menuSel.UnhighlightExceptForButtonAndAnimate(curFlowDirection.downOption);
        curFlowDirection = curFlowDirection.downOption.GetComponent<menuFlowDirection>();
        lastMoveTime = Time.time;
      }
      if (curFlowDirection.leftOption != null && Keys.GetAxisPressed("Horizontal") < -0.8f)
      {
        menuSel.UnhighlightExceptForButtonAndAnimate(curFlowDirection.leftOption);
        curFlowDirection = curFlowDirection.leftOption.GetComponent<menuFlowDirection>();
        lastMoveTime = Time.time;
      }
      if (curFlowDirection.rightOption != null && Keys.GetAxisPressed("Horizontal") > 0.8f)
      {
        menuSel.UnhighlightExceptForButtonAndAnimate(curFlowDirection.rightOption);
        curFlowDirection = curFlowDirection.rightOption.GetComponent<menuFlowDirection>();
        lastMoveTime = Time.time;
      }
    }
    // Back handling is not gated by wasOn. With the camera off, it always takes the else branch.
    if (!Keys.KeyDown(Keys.KeyEnum.back))
      return;
    KeybindButton keybindButton = this.menuSel.getSelectedButton as KeybindButton;
    // A keybind button that is waiting for a new key keeps the back press for itself.
    if (keybindButton != null && keybindButton.changeActive)
      return;
    if (this.menuSel.getSelectedIndex() == 0 && this.controlCam.enabled)
    {
      this.menuSel.menuButtons[0].ApplyAction();
    }
    else
    {
      this.menuSel.UnhighlightExceptForButtonAndAnimate(this.menuSel.menuButtons[0]);
      this.curFlowDirection = this.menuSel.menuButtons[0].GetComponent<menuFlowDirection>();
    }
  }

  public delegate void ResetDefault();
}
