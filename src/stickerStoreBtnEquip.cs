/*
 * Equip-slot button in the sticker store for one of two perk slots named by saveName, linked to
 * the other slot through otherPerk. Pressing it puts manager.curPerk into this slot, swapping with
 * the other slot if the perk is already there. It then saves to SteamPlayerPrefs, refreshes
 * SaveManager and returns the manager to the list. Highlighting previews curPerk, and
 * unhighlighting restores the saved perk. setSpriteBox falls back to a blank or locked frame when
 * the sticker name can't be set.
 */
using UnityEngine;



public class stickerStoreBtnEquip : GUIButton
{

    public stickerStoreManager manager;
    public stickerStoreBtnEquip otherPerk;
    public GameObject highlight;
    public string saveName;
    public AudioClip okEquip;
    public AudioClip notEquipped;

    public override void OnStart()
    {
        base.OnStart();
        highlight.SetActive(false);
        updateVisual();
    }
    public override void ApplyAction()
    {
        // Does nothing while the tutorial blocks equipping.
        if(!manager.tutorialManager.allowPerkEquip)
        {
            return;
        }
        base.ApplyAction();
        bool shouldUnEquip = false;
        // Equipping into slot 1 a perk already in slot 2 moves slot 1's old perk into slot 2 and
        // redraws the other button.
        if(saveName == "StrugglePerk1" && SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty) == manager.curPerk)
        {
            SteamPlayerPrefs.SetString("StrugglePerk2", SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty));
            SaveManager.updateSelection();
            otherPerk.setSpriteBox("AbilitySticker" + SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty));
        }
        if (saveName == "StrugglePerk2" && SteamPlayerPrefs.GetString("StrugglePerk1", string.Empty) == manager.curPerk)
        {
            // Slot 1's perk can't move to an empty slot 2, which would leave slot 1 empty.
            if (manager.curPerk != string.Empty && SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty) == string.Empty)
            {
                AudioManager.PlaySound(notEquipped, transform.position);
                return;
            }
            // Slot 1 takes slot 2's perk, completing the swap the other way.
            SteamPlayerPrefs.SetString("StrugglePerk1", SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty));
            SaveManager.updateSelection();
            otherPerk.setSpriteBox("AbilitySticker" + SteamPlayerPrefs.GetString("StrugglePerk2", string.Empty));
        }
        if (manager.curPerk != string.Empty){
            // Slot 2 accepts a perk only when slot 1 already has one.
            if(saveName == "StrugglePerk1"  || (saveName == "StrugglePerk2" && SaveManager.getSelectedPerk(1) != string.Empty)){
                setSpriteBox("AbilitySticker" + manager.curPerk);
                SteamPlayerPrefs.SetString(saveName, manager.curPerk);
                SaveManager.updateSelection();
                // curPerk is cleared after equipping, so the next highlight no longer previews it.
                manager.curPerk = string.Empty;
                shouldUnEquip = true;
                AudioManager.PlaySound(okEquip, transform.position);
            }
            else{
                AudioManager.PlaySound(notEquipped, transform.position);
            }
        }
        else{
            // With no perk picked, pressing just returns to the list.
            manager.switchToList();
        }
        if (shouldUnEquip){
            SetUnhighlight();
            manager.switchToList();
        }
    }
    public void updateVisual(){
        setSpriteBox("AbilitySticker" + SteamPlayerPrefs.GetString(saveName, string.Empty));
    }
    public override void SetHighlight()
    {
        base.SetHighlight();
        GetComponent<Animation>().wrapMode = WrapMode.Loop;
        GetComponent<Animation>().Play();
        highlight.SetActive(true);
        setSpriteBox("AbilitySticker" + manager.curPerk);
    }
    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        GetComponent<Animation>().wrapMode = WrapMode.Once;
        highlight.SetActive(false);
        updateVisual();
    }
    public void setSpriteBox(string spriteName){
        // When SetSprite returns true, its id goes into all four frame ids so every button state
        // keeps the sticker.
        bool hasBlankFrame = sprite.SetSprite(spriteName);
        if (hasBlankFrame){
            int temp = sprite.GetSpriteIdByName(spriteName);
            standardFrameID = temp;
            overFrameID = temp;
            downFrameID = temp;
            upFrameID = temp;
        }
        else {


            // An unusable name shows a blank frame in slot 1, or in slot 2 once slot 1 is filled.
            // Otherwise slot 2 shows as locked.
            if (saveName == "StrugglePerk1" || (saveName == "StrugglePerk2" && SaveManager.getSelectedPerk(1) != string.Empty)){
                sprite.SetSprite("blankFrame");
                int temp = sprite.GetSpriteIdByName("blankFrame");
                standardFrameID = temp;
                overFrameID = temp;
                downFrameID = temp;
                upFrameID = temp;
            }
            else {
                sprite.SetSprite("AbilityStickerLocked");

                int temp = sprite.GetSpriteIdByName("AbilityStickerLocked");
                standardFrameID = temp;
                overFrameID = temp;
                downFrameID = temp;
                upFrameID = temp;
            }
        }
    }
}
