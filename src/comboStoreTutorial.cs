/*
 * Runs a scripted store tutorial as one long coroutine. It grants 200 coins, then shows one dialog
 * at a time and polls every 0.1 to 0.3 seconds until the player reaches each goal: open the
 * ability menu, buy Divekick, buy Defense, go back to the selection menu, open the perk camera,
 * pick Defense, and fill a perk slot. The public allow, need and canBuy flags, plus the manager's
 * canBack and leftRightKeys switches, are set and cleared around each wait. stepOne must be
 * started with StartCoroutine. noTutorial opens every gate at once instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class comboStoreTutorial : MonoBehaviour
{
  public ActiveDialog introDialog;
  public ActiveDialog moveBuyDialog;
  public ActiveDialog moveBoughtIntroPerkDialog;
  public ActiveDialog perkBoughtDialog;
  public ActiveDialog perkInEquipDialog;
  public ActiveDialog perkEquipSlotDialog;
  public ActiveDialog endDialog;
  public stickerStoreManager manager;
  public int numMoveInList;
  public bool allowBtnStore;
  public bool allowBtnEquip;
  public bool allowBack;
  public bool needDefense;
  public bool needDivekick;
  public bool canBuy;
  public bool allowPerkEquip;
  public SelectionListNew selList;
  public AudioClip awesomeSound;
  public AudioClip amazingSound;

  /// <summary>
  /// Sets every gate open and turns off manager.onTutorial in one call. Unlike the end of stepOne,
  /// it does not write the DoneTutorial preference.
  /// </summary>
  public void noTutorial ()
  {
    allowBack = true;
    canBuy = true;
    allowPerkEquip = true;
    allowBtnEquip = true;
    allowBtnStore = true;
    manager.onTutorial = false;
    manager.selectionSub.canBack = true;
    manager.selectionSub.leftRightKeys = true;
  }

  private void playAwesomeSound()
  {
    AudioManager.PlaySound(awesomeSound, this.transform.position);
  }

  private void playAmazingSound()
  {
    AudioManager.PlaySound(amazingSound, this.transform.position);
  }

  /// <summary>
  /// Each while loop blocks the coroutine until its condition holds, and none has a timeout. If a
  /// dialog never closes or a goal is never met, the tutorial stays at that step.
  /// </summary>
  public IEnumerator stepOne()
  {
    // Adds 200 coins every time the coroutine starts, so starting it twice grants 400.
    SaveManager.setCoins(SaveManager.getCoins() + 200);
    // Locks left/right paging and backing out while the intro dialog is up. The dialog's show flag
    // is then polled every 0.3 s.
    manager.selectionSub.leftRightKeys = false;
    manager.selectionSub.canBack = false;
    introDialog.forceShow();
    while (introDialog.show)
      yield return new WaitForSeconds(0.3f);
    manager.selectionSub.leftRightKeys = true;
    allowBtnStore = true;
    while (!manager.abilityMenu.enabled)
      yield return new WaitForSeconds(0.3f);
    allowBack = false;
    playAwesomeSound();
    manager.abilitySub.canBack = false;
    allowBtnStore = false;
    moveBuyDialog.forceShow();
    while (moveBuyDialog.show)
      yield return new WaitForSeconds(0.3f);
    allowBtnStore = true;
    needDivekick = true;
    canBuy = true;
    // Both conditions are read again on each poll, so the loop ends only when the current sticker
    // is named Divekick and is unlocked.
    while (selList.getCurrentStickerInfo().name != "Divekick" || !selList.getCurrentStickerInfo().unlocked)
      yield return new WaitForSeconds(0.3f);
    canBuy = false;
    needDivekick = false;
    playAwesomeSound();
    allowBtnStore = false;
    // Waits a fixed second after the purchase before opening the next dialog.
    yield return new WaitForSeconds(1f);
    moveBoughtIntroPerkDialog.forceShow();
    while (moveBoughtIntroPerkDialog.show)
      yield return new WaitForSeconds(0.3f);
    allowBtnStore = true;
    needDefense = true;
    canBuy = true;
    while (selList.getCurrentStickerInfo().name != "Defense" || !selList.getCurrentStickerInfo().unlocked)
      yield return new WaitForSeconds(0.3f);
    canBuy = false;
    needDefense = false;
    playAmazingSound();
    perkBoughtDialog.forceShow();
    while (perkBoughtDialog.show)
      yield return new WaitForSeconds(0.3f);
    manager.abilitySub.canBack = true;
    allowBack = true;
    // Waits for the player to return to the selection menu, then waits for the perk camera to turn
    // on. That check polls faster, at 0.1 s.
    while (!manager.selectionMenu.enabled)
      yield return new WaitForSeconds(0.3f);
    allowBack = false;
    allowBtnEquip = true;
    manager.selectionSub.leftRightKeys = true;
    while (!manager.perkCamera.enabled)
      yield return new WaitForSeconds(0.1f);
    playAwesomeSound();
    manager.selectionSub.leftRightKeys = false;
    allowBtnEquip = false;
    perkInEquipDialog.forceShow();
    while (perkInEquipDialog.show)
      yield return new WaitForSeconds(0.3f);
    allowBtnEquip = true;
    yield return new WaitForSeconds(0.3f);
    canBuy = true;
    // Clears curPerk before the wait so that an earlier "Defense" value cannot end the wait at
    // once.
    manager.curPerk = string.Empty;
    while (manager.curPerk != "Defense")
      yield return new WaitForSeconds(0.3f);
    yield return new WaitForSeconds(0.3f);
    playAmazingSound();
    perkEquipSlotDialog.forceShow();
    while (perkEquipSlotDialog.show)
      yield return new WaitForSeconds(0.3f);
    yield return new WaitForSeconds(0.5f);
    canBuy = true;
    allowPerkEquip = true;
    // Continues once either perk slot preference holds a non-empty string.
    while (SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty) == string.Empty && SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty) == string.Empty)
      yield return new WaitForSeconds(0.3f);
    playAwesomeSound();
    canBuy = false;
    endDialog.forceShow();
    while (endDialog.show)
      yield return new WaitForSeconds(0.3f);
    // Stores completion, then restores every gate so that the store behaves as it does after
    // noTutorial.
    SteamPlayerPrefs.SetInt("DoneTutorial", 1);
    manager.selectionSub.leftRightKeys = true;
    canBuy = true;
    allowPerkEquip = true;
    allowBack = true;
    allowBtnEquip = true;
    allowBtnStore = true;
    manager.onTutorial = false;
    manager.selectionSub.canBack = true;
  }
}
