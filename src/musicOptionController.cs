/*
 * Runs a two-row music options screen while volumeCamera is on. Row 0 changes the volume by 1 per
 * step within 0 to 100 and writes it to AudioManager at once. Row 1 toggles mute in either
 * horizontal direction. A vertical press switches rows. curCooldown limits how fast input repeats,
 * and wasEnabled returns the cursor to row 0 each time the camera turns on. Back or accept saves
 * the volume under "MusicVolume" and calls subMenuOption.BackAction.
 */
using UnityEngine;
using System.Collections;


public class musicOptionController : MonoBehaviour
{
  /// <summary>
  /// This initial value is replaced by AudioManager's volume in Start.
  /// </summary>
  private int curValue = 10;
  public TMPro.TextMeshPro volumeText;
  public Camera volumeCamera;
  public CameraSubMenuButton subMenuOption;
  private float curCooldown;
  public GameObject minusArrow;
  public GameObject plusArrow;
  private Hashtable animSetting;
  private int curRow;
  public GameObject firstArrow;
  public GameObject secondArrow;
  private bool wasEnabled;
  public TMPro.TextMeshPro onOffText;
  private float tempVolume;
  public AudioClip sound;
  public AudioClip selectSound;

  private void Start ()
  {
    this.curValue = AudioManager.Instance.MusicVolume;
    this.volumeText.text = this.curValue.ToString();
    this.animSetting = new Hashtable(1);
    this.animSetting.Add("ease", LeanTweenType.punch);
    this.setOnOff();
  }

  private void Update ()
  {
    if (this.volumeCamera.enabled)
    {
      if (!this.wasEnabled)
      {
        this.curRow = 0;
        this.wasEnabled = true;
        this.firstArrow.SetActive(true);
        this.secondArrow.SetActive(false);
      }
      // Input is read only once the cooldown is used up. A volume or mute step sets 0.1 s and a
      // row switch sets 0.25 s. The cooldown is reduced only in frames where no input is read.
      if (this.curCooldown <= 0f)
      {
        if (this.curRow == 0)
        {
          if (Keys.GetAxisPressed("Horizontal") > 0.8f)
          {
            this.curCooldown = 0.1f;
            // At 100, or at 0 below, the press still starts the cooldown but changes nothing and
            // plays no sound.
            if (this.curValue < 100)
            {
              ++this.curValue;
              this.volumeText.text = this.curValue.ToString();
              AudioManager.Instance.MusicVolume = this.curValue;
              this.setOnOff();
              LeanTween.scale(this.plusArrow, (Vector3) new Vector2(1f, 1f), 0.1f).setEase(LeanTweenType.punch);
              AudioManager.PlaySound(this.sound, this.transform.position);
            }
          }
          if (Keys.GetAxisPressed("Horizontal") < -0.8f)
          {
            this.curCooldown = 0.1f;
            if (this.curValue > 0)
            {
              --this.curValue;
              this.volumeText.text = this.curValue.ToString();
              AudioManager.Instance.MusicVolume = this.curValue;
              this.setOnOff();
              LeanTween.scale(this.minusArrow, (Vector3) new Vector2(1f, 1f), 0.1f).setEase(LeanTweenType.punch);
              AudioManager.PlaySound(this.sound, this.transform.position);
            }
          }
        }
        // Row 1 reads GetAxisRaw, while row 0 reads GetAxisPressed.
        if (this.curRow == 1 && (Keys.GetAxisRaw("Horizontal") < -0.8f || Keys.GetAxisRaw("Horizontal") > 0.8f))
        {
          this.curCooldown = 0.1f;
          AudioManager.Instance.MuteMusic = !AudioManager.Instance.MuteMusic;
          this.setOnOff();
          // On unmute, the shown number is reloaded from AudioManager's stored volume.
          if (!AudioManager.Instance.MuteMusic)
          {
            this.curValue = AudioManager.Instance.MusicVolume;
            this.volumeText.text = this.curValue.ToString();
          }
          AudioManager.PlaySound(this.sound, this.transform.position);
        }
        // Evaluated in the same frame as the row 0 and row 1 checks above, so a horizontal and a
        // vertical press can both act at once.
        if (Keys.GetAxisRaw("Vertical") > 0.8f || Keys.GetAxisRaw("Vertical") < -0.8f)
        {
          if (this.curRow == 0)
          {
            this.curCooldown = 0.25f;
            this.curRow = 1;
            this.firstArrow.SetActive(false);
            this.secondArrow.SetActive(true);
          }
          else
          {
            this.curCooldown = 0.25f;
            this.curRow = 0;
            this.firstArrow.SetActive(true);
            this.secondArrow.SetActive(false);
          }
          AudioManager.PlaySound(this.selectSound, this.transform.position);
        }
      }
      else
        this.curCooldown -= Time.deltaTime;
      // Volume changes take effect immediately but are written to preferences only here. The save
      // happens while the camera is on.
      if (!Keys.KeyDown(Keys.KeyEnum.back) && !Keys.KeyDown(Keys.KeyEnum.accept))
        return;
      SteamPlayerPrefs.SetInt("MusicVolume", this.curValue);
      this.subMenuOption.BackAction();
    }
    else
      this.wasEnabled = false;
  }

  private void setOnOff ()
  {
    // Shows the localized "Menu/Off" or "Menu/On" according to the mute state.
    this.onOffText.text = I2.Loc.ScriptLocalization.Get("Menu/" + (AudioManager.Instance.MuteMusic ? "Off" : "On"));
  }
}
