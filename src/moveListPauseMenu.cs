/*
 * Builds the pause menu's move list and swaps it in for the pause menu. On Start it copies the
 * keyboard keys for attack, smash, special and jump into labels. It then creates one hidden line
 * per basic move and per unlocked move under comboParent. showCombo hides the pause menu objects
 * and shows the combo objects, and hideCombo reverses this. While the list is shown, Update closes
 * it on back or start and scrolls comboParent. Scrolling speeds up the longer the vertical axis is
 * held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class moveListPauseMenu : MonoBehaviour
{
  public List<moveListPauseMenu.moveInfo> moves;
  public List<moveListPauseMenu.moveInfo> basicMoves;
  public List<moveListPauseMenu.moveDisplay> unlockedMove;
  public GameObject prefabMoveLine;
  public float scrollSpeed = 2f;
  public float scrollAccerlation = 0.1f;
  /// <summary>
  /// The vertical distance between two move lines.
  /// </summary>
  private float spaceBetween = 2f;
  private float offsetY;
  /// <summary>
  /// minOffset and maxOffset clamp goalOffsetScroll. curOffsetScroll eases toward it each frame.
  /// </summary>
  private float minOffset;
  private float maxOffset;
  private float curOffsetScroll;
  public float goalOffsetScroll;
  public PauseComboButton comboButton;
  public List<GameObject> comboObject;
  public List<GameObject> staticComboObject;
  public List<GameObject> pauseMenuObject;
  public GameObject keyboardInstructions;
  public TMPro.TextMeshPro attackInput;
  public TMPro.TextMeshPro jumpInput;
  public TMPro.TextMeshPro smashInput;
  public TMPro.TextMeshPro specialInput;
  public MenuSelection pauseMenuSelection;
  public pauseMenuMovementManager pauseMenuMovement;
  public GUIButton resumeButton;
  public Transform comboParent;
  public bool shown;
  private Hashtable animSet;
  /// <summary>
  /// The realtime moment the current scroll hold began. It is used to speed up scrolling over time.
  /// </summary>
  private float speedScroll;

  private void Start ()
  {
    this.animSet = new Hashtable();
    this.animSet.Add("ease", LeanTweenType.punch);
    this.initDisplay();
    using (List<GameObject>.Enumerator enumerator = this.staticComboObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(false);
    }
  }

  private void initDisplay ()
  {
    this.unlockedMove = new List<moveListPauseMenu.moveDisplay>();
    int _index = 0;
    // Starts as the basic move count and grows by one per unlocked move, giving the total number
    // of lines.
    float num = (float) this.basicMoves.Count;
    List<string> stringList = Keys.keyList[Keys.KeyEnum.attack];
    using (List<string>.Enumerator enumerator = stringList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        // Each binding string is split on '_'. When part 1 is "Key", part 2 is shown, so "a_Key_J"
        // shows "J". A string with fewer than two underscores throws. If several keyboard entries
        // exist, the last one wins.
        string str = enumerator.Current.Split('_')[1];
        if (str == "Key")
          this.attackInput.text = enumerator.Current.Split('_')[2];
      }
    }
    stringList = Keys.keyList[Keys.KeyEnum.smashAttack];
    using (List<string>.Enumerator enumerator = stringList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        string str = enumerator.Current.Split('_')[1];
        if (str == "Key")
          this.smashInput.text = enumerator.Current.Split('_')[2];
      }
    }
    stringList = Keys.keyList[Keys.KeyEnum.specialMove];
    using (List<string>.Enumerator enumerator = stringList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        string str = enumerator.Current.Split('_')[1];
        if (str == "Key")
          this.specialInput.text = enumerator.Current.Split('_')[2];
      }
    }
    stringList = Keys.keyList[Keys.KeyEnum.jump];
    using (List<string>.Enumerator enumerator = stringList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        string str = enumerator.Current.Split('_')[1];
        if (str == "Key")
          this.jumpInput.text = enumerator.Current.Split('_')[2];
      }
    }
    using (List<moveListPauseMenu.moveInfo>.Enumerator enumerator = this.moves.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        if (SaveManager.hasAbilities(enumerator.Current.nameForSave))
          ++num;
      }
    }
    // Example: with 5 lines, offsetY is -10, so the lines sit at y -10, -8, -6, -4 and -2.
    // maxOffset is 10, so the list can scroll up across the whole stack.
    this.offsetY = num * -this.spaceBetween;
    this.maxOffset = num * this.spaceBetween;
    this.minOffset = 2.5f;
    this.curOffsetScroll = this.minOffset;
    // The goal starts 0.1 above the current offset, so the first frames ease the list slightly.
    this.goalOffsetScroll = this.minOffset + 0.1f;
    // Unlocked moves take the lowest indices, which are the lowest positions, in list order.
    foreach (moveListPauseMenu.moveInfo move in this.moves)
    {
      if (SaveManager.hasAbilities(move.nameForSave))
      {
        this.unlockedMove.Add(this.createComboLine(_index, move.nameForSave, move.nameForSprite));
        ++_index;
      }
    }
    // Basic moves are added in reverse, so basicMoves[0] gets the highest index and sits at the
    // top.
    for (int index = this.basicMoves.Count - 1; index >= 0; --index)
    {
      this.unlockedMove.Add(this.createComboLine(_index, this.basicMoves[index].nameForSave, this.basicMoves[index].nameForSprite));
      ++_index;
    }
  }

  public void showCombo ()
  {
    this.shown = true;
    // Restarts the scroll hold timer so that no speed-up carries over from an earlier opening.
    this.speedScroll = Time.realtimeSinceStartup;
    using (List<GameObject>.Enumerator enumerator = this.pauseMenuObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(false);
    }
    this.pauseMenuSelection.UnhighlightOthers((GUIButton) null);
    this.pauseMenuSelection.enabled = false;
    using (List<GameObject>.Enumerator enumerator = this.comboObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(true);
    }
    using (List<GameObject>.Enumerator enumerator = this.staticComboObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(true);
    }
    // Keyboard instructions appear only when Unity reports no joystick names.
    if (Input.GetJoystickNames().Length != 0)
      this.keyboardInstructions.SetActive(false);
    else
      this.keyboardInstructions.SetActive(true);
  }

  public void hideCombo ()
  {
    this.shown = false;
    using (List<GameObject>.Enumerator enumerator = this.pauseMenuObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(true);
    }
    // Pause menu movement is switched off here and switched back on by hideComboHelper.
    this.pauseMenuMovement.menuOn = false;
    this.pauseMenuSelection.enabled = true;
    this.pauseMenuSelection.UnhighlightExceptForButtonAndAnimate((GUIButton) this.resumeButton);
    using (List<GameObject>.Enumerator enumerator = this.comboObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(false);
    }
    using (List<GameObject>.Enumerator enumerator = this.staticComboObject.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.SetActive(false);
    }
    this.keyboardInstructions.SetActive(false);
    this.StartCoroutine(this.hideComboHelper());
  }

  private IEnumerator hideComboHelper()
  {
    // Uses realtime, so the 0.1 s still passes when Time.timeScale is 0 during a pause.
    yield return new WaitForSecondsRealtime(0.1f);
    this.pauseMenuMovement.menuOn = true;
  }

  private moveListPauseMenu.moveDisplay createComboLine (
    int _index,
    string displayName,
    string spriteName)
  {
    moveListPauseMenu.moveDisplay moveDisplay = new moveListPauseMenu.moveDisplay();
    // The new line joins comboObject, so showCombo and hideCombo toggle it with the rest. It
    // starts inactive.
    GameObject gameObject = Object.Instantiate(this.prefabMoveLine);
    gameObject.transform.parent = this.comboParent;
    // The y position grows with _index, so a higher index places the line higher.
    gameObject.transform.localPosition = new Vector3(0.0f, this.offsetY + this.spaceBetween * (float) _index, 0.0f);
    moveDisplay.nameDisplay = gameObject.transform.GetComponentInChildren<TMPro.TextMeshPro>();
    // The name shown is a localization lookup of "MoveList/" plus the save name.
    moveDisplay.nameDisplay.text = I2.Loc.ScriptLocalization.Get("MoveList/" + displayName);
    moveDisplay.inputDisplay = gameObject.transform.FindChild("Input").GetComponent<tk2dSprite>();
    // A controller type of PS4 adds a "PS4" suffix to the input sprite name. Any other value,
    // including the default Xbox, uses the plain name.
    if (SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "PS4")
      moveDisplay.inputDisplay.SetSprite("inputController" + spriteName + "PS4");
    else
      moveDisplay.inputDisplay.SetSprite("inputController" + spriteName);
    this.comboObject.Add(gameObject);
    gameObject.gameObject.SetActive(false);
    return moveDisplay;
  }

  private void Update ()
  {
    if (!this.shown)
      return;
    // hideCombo clears shown, but the rest of this frame's Update still runs.
    if (Keys.KeyDown(Keys.KeyEnum.back) || Keys.KeyDown(Keys.KeyEnum.start))
      this.hideCombo();
    if (Keys.GetAxisPressed("Vertical") > 0.1f || Keys.GetAxisPressed("Vertical") < -0.1f)
    {
      // Example: with scrollSpeed 2, acceleration 0.1, a 3 s hold and the axis at 1, the goal
      // drops by 2 + 0.1 × 3 = 2.3 per frame. The step is per frame and is not scaled by
      // deltaTime.
      this.goalOffsetScroll += -Keys.GetAxisPressed("Vertical") * (this.scrollSpeed + this.scrollAccerlation * (Time.realtimeSinceStartup - this.speedScroll));
      if (this.goalOffsetScroll > this.maxOffset)
        this.goalOffsetScroll = this.maxOffset;
      if (this.goalOffsetScroll < this.minOffset)
        this.goalOffsetScroll = this.minOffset;
    }
    else
      this.speedScroll = Time.realtimeSinceStartup;
    // A factor of 0.5 closes half of the remaining gap each frame.
    this.curOffsetScroll = Mathf.Lerp(this.curOffsetScroll, this.goalOffsetScroll, 0.5f);
    this.comboParent.transform.localPosition = new Vector3(this.comboParent.transform.localPosition.x, this.curOffsetScroll, this.comboParent.transform.localPosition.z);
  }

  [System.Serializable]
  public class moveInfo
  {
    public string nameForSave;
    public string nameForSprite;
  }

  public class moveDisplay
  {
    public int moveIndex;
    public tk2dSprite inputDisplay;
    public TMPro.TextMeshPro nameDisplay;
  }
}
