// Job 26, dialog and prompts: the player walks into a dialog trigger, the box slides in and types
// its text, accept pages and closes it; the dialog's show and hide triggers drive a control prompt.
// The scenes are built asleep and woken together, as after a scene load.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;
using static Scenes;

public class Job26DialogTests : GameTest
{
    [Fact]
    public void Walking_into_a_dialog_shows_its_boxes_accept_pages_and_closes_and_the_prompt_follows()
    {
        Scenes.DefaultKeys();
        // DefaultKeys deletes the saved ControllerType, so it is set again afterwards. With this
        // value the prompt is expected to show a pad button, which is checked by the Sprite2 name
        // below.
        SteamPlayerPrefs.SetString("ControllerType", "XboxArcade");

        Camera cam = AddAsleep<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        // The prompt component sits on the main camera. Its panel starts at local x -20, the spot
        // the test expects it to leave while the dialog shows (x 0) and return to once it closes.
        ControlsPromptForCamera prompt = cam.gameObject.AddComponent<ControlsPromptForCamera>();
        prompt.parentTransform = AddAsleep<tk2dSprite>("PromptPanel", cam.transform);
        prompt.parentTransform.transform.localPosition = new Vector3(-20, -4, 5);
        prompt.preInputText = AddAsleep<TextMeshPro>("Pre", prompt.parentTransform.transform);
        prompt.inputText1 = AddAsleep<TextMeshPro>("Text1", prompt.parentTransform.transform);
        prompt.inputText2 = AddAsleep<TextMeshPro>("Text2", prompt.parentTransform.transform);
        prompt.inputSprite1 = AddAsleep<tk2dSprite>("Sprite1", prompt.parentTransform.transform);
        prompt.inputSprite2 = AddAsleep<tk2dSprite>("Sprite2", prompt.parentTransform.transform);
        // The collection holds "blank" then "Xbox_A" and starts on index 0, so reading "Xbox_A"
        // later proves the prompt switched the sprite itself.
        prompt.inputSprite2.SetSprite(new tk2dSpriteCollectionData("blank", "Xbox_A"), 0);

        Player player = AddAsleep<Player>("Player");
        // A disabled Player runs no logic of its own, so the position set below is the only thing
        // that moves it.
        player.enabled = false;                  // only its body walks in here
        // Without gravity the body stays where the test puts it, and its box collider can overlap
        // the zone's trigger collider.
        player.gameObject.AddComponent<Rigidbody>().useGravity = false;
        player.gameObject.AddComponent<BoxCollider>();
        player.health = 3;
        DialogTrigger zone = AddAsleep<DialogTrigger>("DialogZone");
        // The zone sits at x 10, so the player starts outside it at the origin and enters only
        // when moved to x 10 below.
        zone.transform.position = new Vector3(10, 0, 0);
        zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        TriggerByKeyPress accept = AddAsleep<TriggerByKeyPress>("Accept");
        // The filter fires on the accept key, which the default key map loaded above binds to
        // Return, the key the test taps.
        accept.keyFilters.Add(new KeyPressFilter { key = Keys.KeyEnum.accept });

        ActiveDialog dialog = AddAsleep<ActiveDialog>("Dialog");
        Transform bubble = AddAsleep<Transform>("Bubble", cam.transform);
        dialog.speakerSprite = AddAsleep<tk2dSprite>("Speaker", bubble);
        // The speaker collection holds "Girl" and "Boss" and starts on "Girl". The box frames
        // below name these same sprites.
        dialog.speakerSprite.SetSprite(new tk2dSpriteCollectionData("Girl", "Boss"), 0);
        dialog.text = AddAsleep<TextMeshPro>("Text", bubble);
        dialog.showBoxReference = AddAsleep<Trigger>("DialogShown");
        dialog.hideBoxReference = AddAsleep<Trigger>("DialogHidden");
        // Each box's frame picks the speaker sprite, and its key is a localization term turned
        // into the box's text.
        dialog.currentDialogBoxes = new List<DialogBox>
        {
            new DialogBox { frame = "Boss", key = "Menu/Cutscene02" },
            new DialogBox { frame = "Girl", key = "Menu/Locked" },
        };
        // Link returns the action it was given, so this nesting adds both the zone and the accept
        // trigger to the dialog. Entering the zone opens it, and each accept pages it.
        Link(Link(dialog, zone), accept);
        TriggerByDialogEnd ended = AddAsleep<TriggerByDialogEnd>("DialogEnded");
        // This trigger watches only this dialog, and its state is checked around the tap that
        // passes the last box.
        ended.Dialogs.Add(dialog);
        // The show prompt runs when the dialog touches its show reference trigger, and the hide
        // prompt runs on its hide reference below.
        PromptAction show = Link(AddAsleep<PromptAction>("ShowPrompt"), dialog.showBoxReference);
        show.preinstructions = "Menu/Select";
        show.instructions = "Menu/Buy";
        show.inputName2 = "A";
        Link(AddAsleep<PromptActionEnd>("HidePrompt"), dialog.hideBoxReference);
        // WakeAll activates the objects in reverse of the order AddAsleep built them. The frame
        // after lets the woken components finish their setup.
        Scenes.WakeAll();
        PlayerLoop.Frame();
        string first = I2.Loc.ScriptLocalization.Get("Menu/Cutscene02");
        string second = I2.Loc.ScriptLocalization.Get("Menu/Locked");
        // Once woken, each box holds its key's localized text.
        Assert.Equal(first, dialog.currentDialogBoxes[0].text);
        // The dialog is expected to have placed a cloned arrow under the bubble.
        Transform arrow = bubble.Find("arrowDialog(Clone)");
        Assert.NotNull(arrow);

        player.transform.position = new Vector3(10, 0, 0);
        // A tenth of a second is enough for the overlap with the zone to open the dialog.
        PlayerLoop.RunFor(0.1f);
        Assert.True(dialog.show);
        Assert.True(Level.dialogPaused);
        // While the dialog pauses the level, jump reads as not pressed.
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.jump));
        Assert.Equal(I2.Loc.ScriptLocalization.Get("Menu/Select"), prompt.preInputText.text);
        Assert.Equal("Xbox_A", prompt.inputSprite2.CurrentSprite.name);   // the arcade stick shows the Xbox pad
        SteamPlayerPrefs.DeleteKey("ControllerType");
        // After 1.5 s the first box has typed its whole text, its arrow shows, and the prompt
        // panel has slid in to x 0.
        PlayerLoop.RunFor(1.5f);
        Assert.Equal(first, dialog.text.text);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Equal(0f, prompt.parentTransform.transform.localPosition.x, 3);

        // Tap presses Return for one frame and then runs one more, after which the dialog pages to
        // the next box.
        Tap(KeyCode.Return);                     // next box
        PlayerLoop.RunFor(1f);
        Assert.Equal(second, dialog.text.text);
        Assert.Equal("Girl", dialog.speakerSprite.CurrentSprite.name);
        // With a box still left, the end trigger is not yet touching.
        Assert.NotEqual(TriggerState.touching, ended.state);

        Tap(KeyCode.Return);                     // past the last box: closes
        // The end trigger is already touching right after the tap, before the hide animation runs.
        Assert.Equal(TriggerState.touching, ended.state);
        PlayerLoop.RunFor(1.2f);
        Assert.False(dialog.show);
        Assert.False(Level.dialogPaused);
        Assert.False(dialog.text.gameObject.activeSelf);
        // Closing hides the text and fires the hide prompt, which slides the panel back to x -20.
        Assert.Equal(-20f, prompt.parentTransform.transform.localPosition.x, 3);
        Assert.Empty(PlayerLoop.Errors);

        // Two reset and show pairs in a row must still leave the dialog shown, and its two boxes
        // still page through and unpause the level.
        dialog.DoReset();                        // a tutorial shows it again, also after a reset
        dialog.forceShow();
        dialog.DoReset();
        dialog.forceShow();
        Assert.True(dialog.show);
        PlayerLoop.RunFor(1.5f);
        Tap(KeyCode.Return);
        PlayerLoop.RunFor(1f);
        Tap(KeyCode.Return);
        PlayerLoop.RunFor(1.2f);
        Assert.False(Level.dialogPaused);
    }

    [Fact]
    public void Combo_announcements_play_once_per_threshold_blink_then_end_and_the_hint_arrow_waits_its_delay()
    {
        // The language is switched to English for this test and restored in the finally block.
        string language = I2.Loc.LocalizationManager.CurrentLanguage;
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        try
        {
            Player player = AddAsleep<Player>("Player");
            player.enabled = false;
            Announcer announcer = AddAsleep<Announcer>("Announcer");
            announcer.sprite = AddAsleep<tk2dSprite>("Sprite", announcer.transform);
            // The collection holds "blank", "Nice" and "Great", and starts on blank.
            announcer.sprite.SetSprite(new tk2dSpriteCollectionData("blank", "Nice", "Great"), 0);
            announcer.textMeshPro = AddAsleep<TextMeshPro>("Text", announcer.transform);
            announcer.type = AnnouncerType.comboHits;
            // One announcement at a combo of 5 and one at 10, each naming its sprite.
            announcer.announcements = new[]
            {
                new Announcer.Announcement { spriteName = "Nice", triggerLevel = 5 },
                new Announcer.Announcement { spriteName = "Great", triggerLevel = 10 },
            };
            tk2dSpriteAnimator anim = AddAsleep<tk2dSpriteAnimator>("Hint");
            // The hint's animator has one looping clip, "Bob", and its HintArrow waits one second
            // before showing.
            anim.Library = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Bob", 10, tk2dSpriteAnimationClip.WrapMode.Loop, 0));
            anim.gameObject.AddComponent<MeshRenderer>();
            HintArrow hint = anim.gameObject.AddComponent<HintArrow>();
            hint.TimeBeforeShow = 1f;
            Scenes.WakeAll();
            PlayerLoop.Frame();
            GameObject shown = announcer.sprite.gameObject;

            // A combo of 4 is below the first threshold, so nothing shows. A combo of 5 reaches it
            // and shows "Nice".
            announcer.CheckAnnouncements(4);
            Assert.False(shown.activeSelf);
            announcer.CheckAnnouncements(5);
            Assert.True(shown.activeSelf);
            Assert.Equal("Nice", announcer.sprite.CurrentSprite.name);
            // The hint's renderer stays off until its one second delay has passed.
            Assert.False(anim.GetComponent<MeshRenderer>().enabled);
            int toggles = 0;
            bool was = true;
            // The predicate never returns true, so all 130 frames run while each change of the
            // sprite's visibility is counted.
            PlayerLoop.RunUntil(() =>
            {
                if (shown.activeSelf != was) { toggles++; was = !was; }
                return false;
            }, 130);                                                  // blinks every 0.1 s after 1 s
            // Blinking at one change per 0.1 s from 1 s to 2 s gives about ten changes, so 9 to 12
            // are accepted.
            Assert.InRange(toggles, 9, 12);
            Assert.True(anim.GetComponent<MeshRenderer>().enabled);   // the hint shows after its delay
            Assert.True(anim.Playing);
            Assert.False(shown.activeSelf);                           // over after 2 s
            // 7 crosses no new threshold because 5 was already announced. 12 crosses 10 and shows
            // "Great".
            announcer.CheckAnnouncements(7);                          // 5 already announced
            Assert.False(shown.activeSelf);
            announcer.CheckAnnouncements(12);
            Assert.Equal("Great", announcer.sprite.CurrentSprite.name);
            // A negative combo clears what was announced, so 6 announces "Nice" again.
            announcer.CheckAnnouncements(-1);                         // combo over: from the start again
            announcer.CheckAnnouncements(6);
            Assert.Equal("Nice", announcer.sprite.CurrentSprite.name);

            // Disabling the HintArrow is expected to turn its renderer off and stop its animation.
            hint.enabled = false;                                     // as DeactivateArrowAction does
            Assert.False(anim.GetComponent<MeshRenderer>().enabled);
            Assert.False(anim.Playing);
            Assert.Empty(PlayerLoop.Errors);
        }
        finally
        {
            I2.Loc.LocalizationManager.CurrentLanguage = language;
        }
    }
}
