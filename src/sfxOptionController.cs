/*
 * Sound-effects options panel, polled in Update while its camera is enabled. Row 0 changes volume
 * from 0 to 100 in steps of one, row 1 toggles mute, and vertical input swaps rows. Changes go
 * straight to AudioManager.Instance. Back or accept saves the volume to SteamPlayerPrefs and
 * leaves through subMenuOption. setOnOff keeps the mute label in step with AudioManager.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using TMPro;

public class sfxOptionController : MonoBehaviour {
    public TextMeshPro volumeText;
    public Camera sfxCamera;
    public CameraSubMenuButton subMenuOption;
    private float curCooldown;
    public GameObject minusArrow;
    public GameObject plusArrow;
    Hashtable animSetting;
    int curRow;
    public GameObject firstArrow;
    public GameObject secondArrow;
    bool wasEnabled;
    public TextMeshPro onOffText;

    public AudioClip sound;
    public AudioClip selectSound;
    int curValue = 10;
	// Use this for initialization
	void Start () {
        // The display starts from AudioManager's current volume, not from the field's default of
        // 10.
        curValue = AudioManager.Instance.SoundVolume;
        volumeText.text = curValue.ToString();
        setOnOff();
    }

    void playSound() {
        AudioManager.PlaySound(sound, transform.position);
    }

	// Update is called once per frame
	void Update () {
        if (sfxCamera.enabled) {
            // wasEnabled notices the camera turning on, so each opening starts on row 0. It is
            // cleared again when the camera is off.
            if (!wasEnabled) {
                curRow = 0;
                wasEnabled = true;
                firstArrow.SetActive(true);
                secondArrow.SetActive(false);
            }
            // While the cooldown is above zero, navigation input is ignored and the cooldown
            // counts down by frame time. The back/accept check still runs every frame.
            if (curCooldown <= 0){
                if (curRow == 0) {
                    if (Keys.GetAxisPressed("Horizontal") > 0.8f) {
                        curCooldown = 0.1f;
                        // At 100 the value doesn't change, but the cooldown is still set.
                        if(curValue < 100) {
                            curValue++;
                            volumeText.text = curValue.ToString();
                            AudioManager.Instance.SoundVolume = curValue;
                            setOnOff();
                            LeanTween.scale(plusArrow, new Vector2(1, 1), 0.1f).setEase(LeanTweenType.punch);
                            AudioManager.PlaySound(sound, transform.position);
                        }
                    }
                    if (Keys.GetAxisPressed("Horizontal") < -0.8f) {
                        curCooldown = 0.1f;
                        if (curValue > 0)
                        {
                            curValue--;
                            volumeText.text = curValue.ToString();
                            AudioManager.Instance.SoundVolume = curValue;
                            setOnOff();
                            LeanTween.scale(minusArrow, new Vector2(1, 1), 0.1f).setEase(LeanTweenType.punch);
                            AudioManager.PlaySound(sound, transform.position);
                        }
                    }
                }
                if(curRow == 1) {
                    // Either horizontal direction toggles mute.
                    if (Keys.GetAxisRaw("Horizontal") < -0.8f || Keys.GetAxisRaw("Horizontal") > 0.8f) {
                        curCooldown = 0.1f;
                        AudioManager.Instance.MuteSound = !AudioManager.Instance.MuteSound;
                        setOnOff();
                        // On unmute the shown value is reread from AudioManager.
                        if (!AudioManager.Instance.MuteSound) {
                            curValue = AudioManager.Instance.SoundVolume;
                            volumeText.text = curValue.ToString();
                        }

                        AudioManager.PlaySound(sound, transform.position);
                    }
                }
                // Vertical input in either direction flips between the two rows, with a longer
                // 0.25 s cooldown.
                if (Keys.GetAxisRaw("Vertical") > 0.8f || Keys.GetAxisRaw("Vertical") < -0.8f) {
                    if (curRow == 0) {
                        curCooldown = 0.25f;
                        curRow = 1;
                        firstArrow.SetActive(false);
                        secondArrow.SetActive(true);
                    }
                    else {
                        curCooldown = 0.25f;
                        curRow = 0;
                        firstArrow.SetActive(true);
                        secondArrow.SetActive(false);
                    }
                    AudioManager.PlaySound(selectSound, transform.position);
                }
            }
            else{
                curCooldown -= Time.deltaTime;
            }
            if(Keys.KeyDown(Keys.KeyEnum.back) || Keys.KeyDown(Keys.KeyEnum.accept)) {
                // Only the volume is saved here, under "SoundEffectVolume". Mute is left to
                // AudioManager.
                SteamPlayerPrefs.SetInt("SoundEffectVolume", curValue);
                subMenuOption.BackAction();
            }

        }
        else {
            wasEnabled = false;
        }
	}
    void setOnOff() {
        // The label is localized from "Menu/On" or "Menu/Off".
        onOffText.text = ScriptLocalization.Get("Menu/" + (AudioManager.Instance.MuteSound ? "Off" : "On"));
    }
}
