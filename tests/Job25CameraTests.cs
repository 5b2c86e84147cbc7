// Job 25, the camera: a level's CameraController started by Level and moved by it every frame,
// with camera actions, regions, shakes, screen anchors and the white flash.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds its scene objects asleep through Add and wakes them together in Open, so every
/// component's Awake sees the fields the test has already set.
/// </summary>
public class Job25CameraTests : GameTest
{
    /// <summary>
    /// Shared by all tests in this class and emptied by BuildLevel, so only objects added after
    /// BuildLevel are woken by Open, and in the order they were added.
    /// </summary>
    private static readonly List<GameObject> built = new List<GameObject>();

    private static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // The object is made inactive before the component is added, so Awake waits until Open and
        // the caller can fill the fields first.
        go.SetActive(false);
        built.Add(go);
        if (parent != null) go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives a child object a sprite and an animator whose library holds a single "Idle" clip that
    /// plays once.
    /// </summary>
    private static void Animator(string name, Transform parent)
    {
        tk2dSprite sprite = Add<tk2dSprite>(name, parent);
        sprite.SetSprite(new tk2dSpriteCollectionData("a"), 0);
        sprite.gameObject.AddComponent<tk2dSpriteAnimator>().Library =
            new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Idle", 10, tk2dSpriteAnimationClip.WrapMode.Once, 0));
    }

    // The parts of a level the camera needs: the level, its camera, managers and the player.
    private static Level BuildLevel()
    {
        // Drops the previous test's objects; anything added with Add before this call would never
        // be woken.
        built.Clear();
        Level level = Add<Level>("Level");
        level.dims = new Vector3(100, 40, 4);
        level.stickers = new List<int>();
        level.camController = Add<CameraController>("Main Camera");
        level.camController.gameObject.tag = "MainCamera";
        level.camController.gameObject.AddComponent<Camera>();
        // Tests compare against this 6 later, for example to show that a default camera action
        // leaves the speed unchanged.
        level.camController.moveSpeed = 6f;
        Add<GUIManager>("GUIManager");
        Add<EffectManager>("EffectManager").effectSpritePrefabs = new List<EffectSprite>();
        CombatManager combat = Add<CombatManager>("CombatManager");
        combat.perk = new GameObject("Perk");
        combat.perkAnimation = new GameObject("PerkAnimation").AddComponent<tk2dSpriteAnimator>();
        combat.perkText = new GameObject("PerkText");
        combat.perkSprite = new GameObject("PerkSprite").AddComponent<tk2dSprite>();
        Player player = Add<Player>("Player");
        // Kinematic, so physics does not move the player and the camera follows only the positions
        // the test sets.
        player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        player.gameObject.AddComponent<BoxCollider>();
        player.tauntEffect = Add<ParticleSystem>("TauntEffect", player.transform);
        player.comboStartEffect = Add<ParticleSystem>("ComboEffect", player.transform);
        ReadyComponent idle = player.gameObject.AddComponent<ReadyComponent>();
        idle.animationName = "Idle";
        idle.startSounds = new AudioClip[0];
        idle.modifyAbility = new ModifyAbility();
        idle.alternativeAnimationName = new List<string>();
        ParryComponent parry = player.gameObject.AddComponent<ParryComponent>();
        parry.animationName = "Idle";
        parry.startSounds = new AudioClip[0];
        parry.modifyAbility = new ModifyAbility();
        parry.priority = 10;
        parry.on = false;
        parry.hitEffects = new HitEffect[0];
        parry.attackSounds = new AudioClip[0];
        parry.parryIndicatorLeft = Add<tk2dSprite>("ParryLeft", player.transform);
        parry.parryIndicatorRight = Add<tk2dSprite>("ParryRight", player.transform);
        Animator("Animator", player.transform);
        Animator("StruggleIndicator", player.transform);
        // Remove then Add moves the level's entry to the end of the list. Objects the test adds
        // after BuildLevel returns, such as triggers and targets, still wake after it.
        built.Remove(level.gameObject);
        built.Add(level.gameObject);       // woken last, as it finds the others in its Awake
        return level;
    }

    private static void Open()
    {
        // Activates in list order, then runs a single frame so Awake and the first Update have run
        // before the test moves anything.
        foreach (GameObject go in built) go.SetActive(true);
        PlayerLoop.Frame();
        Player.instance.GetComponent<Rigidbody>().isKinematic = true;    // held where the test puts it
    }

    private static CameraAction CameraAction(Trigger trigger)
    {
        // Link makes a touch of the trigger fire the action. Turning off the focus and speed
        // changes leaves only what each test sets itself.
        CameraAction action = Scenes.Link(Add<CameraAction>("CameraAction"), trigger);
        action.modifyPrimaryFocus = false;
        action.modifyMoveSpeed = false;
        return action;
    }

    [Fact]
    public void The_level_starts_the_camera_on_the_player_and_it_follows_with_a_lag()
    {
        Level level = BuildLevel();
        CameraController cam = level.camController;
        Open();
        Assert.Equal(0f, cam.transform.position.x);
        // The player starts at the origin, so the camera starts centred on it.
        Assert.Equal(-3f, cam.transform.position.z);                     // minimumDistance back

        Player.instance.transform.position = new Vector3(10, 0, 0);
        PlayerLoop.Frame();
        // A single frame at moveSpeed 6 covers only part of the 10 units, so the camera sits
        // between its old and new x.
        Assert.InRange(cam.transform.position.x, 0.5f, 2f);             // trails behind, no snap
        PlayerLoop.RunFor(2f);
        // After two seconds the lag has closed to within one decimal place.
        Assert.Equal(10f, cam.transform.position.x, 1);
        Assert.Equal(2f, cam.transform.position.y, 1);                   // the offset
        Assert.Empty(PlayerLoop.Errors);
    }

    // A camera action frames a second target (distance from the spread, clamped), locks the focus
    // and is undone after its reset time.
    [Fact]
    public void A_camera_action_frames_a_second_target_locks_it_and_resets_later()
    {
        Level level = BuildLevel();
        CameraController cam = level.camController;
        GameObject hud = Add<Transform>("Hud").gameObject;
        cam.UI = new[] { hud };
        Trigger trigger = Add<Trigger>("Trigger");
        CameraAction action = CameraAction(trigger);
        GameObject target = Add<Transform>("Target").gameObject;
        target.transform.position = new Vector3(10, 0, 0);
        action.secondaryFocusObjects = new[] { target };
        action.lockFocus = true;
        action.resetAfterTime = true;
        action.resetTime = 3f;
        Open();
        hud.SetActive(false);

        trigger.Touch();
        PlayerLoop.RunFor(2.5f);
        // Halfway between the player at x 0 and the target at x 10.
        Assert.Equal(5f, cam.transform.position.x, 1);                   // the midpoint
        Assert.Equal(-10f, cam.transform.position.z, 1);                 // 10 * 0.75 * 1.4, clamped to 10
        cam.RemoveSecondaryFocus(target);
        // With lockFocus set, the removal is ignored and the target stays.
        Assert.Single(cam.secondaryFocusObjects);                        // locked

        // Now 5.5 seconds have passed since the touch, more than resetTime 3. The reset clears the
        // secondary focus and the lock, shows the UI again, and the camera returns to the player
        // at z -3.
        PlayerLoop.RunFor(3f);
        Assert.Empty(cam.secondaryFocusObjects);
        Assert.False(cam.lockFocus);
        Assert.True(hud.activeSelf);
        Assert.Equal(0f, cam.transform.position.x, 1);
        Assert.Equal(-3f, cam.transform.position.z, 1);
        Assert.Empty(PlayerLoop.Errors);
    }

    // An action left at its defaults keeps the camera following; clearing the primary focus stops it.
    [Fact]
    public void A_default_camera_action_keeps_the_follow_and_a_clearing_one_drops_the_focus()
    {
        Level level = BuildLevel();
        CameraController cam = level.camController;
        Trigger keep = Add<Trigger>("Keep");
        Scenes.Link(Add<CameraAction>("Defaults"), keep);
        Trigger clear = Add<Trigger>("Clear");
        // Link returns the action, so its field can be set on the same line.
        Scenes.Link(Add<CameraAction>("ClearFocus"), clear).clearPrimaryFocus = true;
        Open();

        keep.Touch();
        Player.instance.transform.position = new Vector3(10, 0, 0);
        PlayerLoop.RunFor(2f);
        // The default action keeps BuildLevel's speed, and the camera still reaches the player at
        // x 10.
        Assert.Equal(6f, cam.moveSpeed);
        Assert.Equal(10f, cam.transform.position.x, 1);

        clear.Touch();
        PlayerLoop.Frame();
        Assert.Null(cam.primaryFocusObject);
        Player.instance.transform.position = new Vector3(20, 0, 0);
        PlayerLoop.RunFor(2f);
        // With no primary focus the camera stays where it was while the player moves on to 20.
        Assert.Equal(10f, cam.transform.position.x, 1);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_shake_moves_the_camera_off_its_place_for_its_duration_only()
    {
        Level level = BuildLevel();
        CameraController cam = level.camController;
        // A flat curve of 1 between 0 and 1 keeps the shake at full strength at any point the
        // controller samples in that range.
        cam.shakeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        Trigger trigger = Add<Trigger>("Trigger");
        CameraAction action = CameraAction(trigger);
        action.shakeStrength = 1f;
        action.shakeDuration = 0.5f;
        Open();
        // Lets the follow settle first, so rest is the camera's place without any shake.
        PlayerLoop.RunFor(3f);
        Vector3 rest = cam.transform.position;

        trigger.Touch();
        float most = 0f;
        // Twenty-five frames cover the 0.5 second shake at the test loop's frame rate. The largest
        // offset seen must pass 0.3.
        for (int i = 0; i < 25; i++)
        {
            PlayerLoop.Frame();
            most = Mathf.Max(most, (cam.transform.position - rest).magnitude);
        }
        Assert.True(most > 0.3f);
        PlayerLoop.RunFor(2f);
        // Two seconds later the shake has ended and the camera is back within 0.01 of rest.
        Assert.True((cam.transform.position - rest).magnitude < 0.01f);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A region the player stands in keeps the view inside its box; leaving it frees the camera.
    [Fact]
    public void A_region_keeps_the_view_inside_its_box_while_the_player_is_in_it()
    {
        Level level = BuildLevel();
        CameraController cam = level.camController;
        // With aspect 2 the view's half width is twice its half height.
        cam.GetComponent<Camera>().aspect = 2f;
        cam.useRegion = true;
        CameraRegion region = Add<CameraRegion>("Region");
        // The box is centred at the origin, so its edges are at x -10 and x 10.
        region.GetComponent<BoxCollider>().size = new Vector3(20, 10, 4);
        region.assignOnTriggerEnter = true;
        region.clearOnTriggerExit = true;
        Open();

        // The player at 8 is inside the box. Centring the camera on 8 would push the view past x
        // 10, so the region stops it earlier.
        Player.instance.transform.position = new Vector3(8, 0, 0);
        PlayerLoop.RunFor(3f);
        Assert.Same(region, cam.currentRegion);
        // The camera is 3 units back and the default field of view is 60 degrees, giving a half
        // height of 3 × tan 30° ≈ 1.732 and a half width of ≈ 3.464. The expected x is therefore
        // 10 − 3.464 ≈ 6.536.
        float halfWidth = 3f * Mathf.Tan(30f * Mathf.Deg2Rad) * 2f;    // the view at the region's depth
        Assert.Equal(10f - halfWidth, cam.transform.position.x, 1);      // its right edge on the box's

        // x 30 is outside the box. Leaving it clears the region, and the camera follows freely.
        Player.instance.transform.position = new Vector3(30, 0, 0);
        PlayerLoop.RunFor(3f);
        Assert.Null(cam.currentRegion);
        Assert.Equal(30f, cam.transform.position.x, 1);
        Assert.Empty(PlayerLoop.Errors);
    }

    // Anchors are placed at the corners of the main camera's view, just past its near plane.
    [Theory]
    [InlineData(ScreenAnchorType.bottomLeft, -1f, -1f, 0f)]
    [InlineData(ScreenAnchorType.topRight, 1f, 1f, 0f)]
    [InlineData(ScreenAnchorType.topCenter, 0f, 1f, 0f)]
    [InlineData(ScreenAnchorType.rightCenter, 1f, 0f, -0.3f)]
    [InlineData(ScreenAnchorType.center, 0f, 0f, 0f)]
    public void Screen_anchors_sit_on_the_edges_of_the_view(ScreenAnchorType type, float x, float y, float pullX)
    {
        Camera camera = Scenes.MainCamera();
        GameObject camGo = camera.gameObject;
        // The camera is placed away from the origin. The test checks the anchor's local position,
        // so the camera's world position does not matter.
        camGo.transform.position = new Vector3(5, 5, -10);
        camera.aspect = 2f;
        var go = new GameObject("Anchor");
        go.transform.parent = camGo.transform;
        go.AddComponent<ScreenAnchor>().anchorType = type;
        PlayerLoop.Frame();

        // For example, for topRight the half height is 0.4 × 0.577 ≈ 0.231 and the half width is ≈
        // 0.462, so the anchor goes to (0.462, 0.231, 0.4). For rightCenter it goes to (0.162, 0,
        // 0.4).
        float halfHeight = 0.4f * Mathf.Tan(30f * Mathf.Deg2Rad);         // near plane 0.3 + zOffset 0.1
        Vector3 expected = new Vector3(x * halfHeight * 2f + pullX, y * halfHeight, 0.4f);
        // Passes the actual position as the message, so a failure shows where the anchor ended up.
        Assert.True((go.transform.localPosition - expected).magnitude < 1e-4f, go.transform.localPosition.ToString());
    }

    // Shakes of the camera effects: from an action's trigger and from an animation event.
    [Fact]
    public void Shake_actions_punch_the_main_camera_and_let_it_settle()
    {
        // This camera stays at the origin, so after a shake its position's magnitude measures how
        // far it still is from home.
        GameObject camGo = Scenes.MainCamera().gameObject;
        cameraEffectAdditions effects = camGo.AddComponent<cameraEffectAdditions>();
        // The effects component is given its three particle systems before its first frame runs.
        effects.stickerHitEnnEffect = new GameObject("Hit").AddComponent<ParticleSystem>();
        effects.preStickerHitEff = new GameObject("PreHit").AddComponent<ParticleSystem>();
        effects.stickerPickupEffect = new GameObject("Pickup").AddComponent<ParticleSystem>();
        Trigger trigger = new GameObject("Trigger").AddComponent<Trigger>();
        cameraShakeAction shake = Scenes.Link(new GameObject("Shake").AddComponent<cameraShakeAction>(), trigger);
        shake.shakeForce = new Vector2(1f, 0.5f);
        shake.rotationForce = 5f;
        shake.shakeTime = 0.5f;
        ATCameraShake animShake = new GameObject("AnimShake").AddComponent<ATCameraShake>();
        animShake.shakeForce = new Vector2(0.5f, 0.5f);
        animShake.shakeTime = 0.4f;
        PlayerLoop.Frame();

        trigger.Touch();
        PlayerLoop.RunFor(0.1f);
        // After 0.1 s the x force of 1 has moved the camera right, and rotationForce has turned it
        // about z.
        Assert.True(camGo.transform.position.x > 0.1f);
        Assert.NotEqual(0f, camGo.transform.eulerAngles.z);
        // 0.6 s in total, past shakeTime 0.5, so the camera is back at the origin.
        PlayerLoop.RunFor(0.5f);
        Assert.True(camGo.transform.position.magnitude < 0.01f);

        // SendMessage calls ShakeCamera with the argument 3 on that object, the way an animation
        // event would.
        animShake.gameObject.SendMessage("ShakeCamera", 3f);             // the animation event
        PlayerLoop.RunFor(0.1f);
        Assert.True(camGo.transform.position.y > 0.05f);
        // 0.5 s in total, past shakeTime 0.4.
        PlayerLoop.RunFor(0.4f);
        Assert.True(camGo.transform.position.magnitude < 0.01f);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_white_flash_rises_holds_and_fades_and_ignores_a_second_start()
    {
        whiteOverlayFlash flash = new GameObject("Flash").AddComponent<whiteOverlayFlash>();
        flash.objectToFlash = new GameObject("Overlay").AddComponent<tk2dSprite>();
        flash.objectToFlash.color = new Color(1, 1, 1, 0);              // the hidden overlay
        flash.objectToFlash.gameObject.SetActive(false);
        flash.minColor = new Color(1, 1, 1, 0);
        flash.maxColor = new Color(1, 1, 1, 1);
        flash.speedToMax = 4f;
        flash.speedToMin = 2f;
        flash.maxHoldTime = 0.5f;
        PlayerLoop.Frame();

        flash.startWhiteFlash();
        Assert.True(flash.objectToFlash.gameObject.activeSelf);
        PlayerLoop.RunFor(0.15f);
        // At 4 per second, 0.15 s gives an alpha of about 0.6.
        Assert.InRange(flash.objectToFlash.color.a, 0.5f, 0.7f);        // 4 per second
        flash.startWhiteFlash();                                         // no restart
        PlayerLoop.RunFor(0.2f);
        // At 0.35 s, 4 × 0.35 = 1.4, which is held at the maximum of 1. Full alpha was reached at
        // 0.25 s.
        Assert.Equal(1f, flash.objectToFlash.color.a);
        PlayerLoop.RunFor(0.3f);
        // At 0.65 s the flash is inside its 0.5 s hold, which lasts from 0.25 s to 0.75 s.
        Assert.Equal(1f, flash.objectToFlash.color.a, 2);                // held
        PlayerLoop.RunFor(0.3f);
        // At 0.95 s it has faded for 0.2 s at 2 per second, to about 0.6. The range allows for
        // frame timing.
        Assert.InRange(flash.objectToFlash.color.a, 0.3f, 0.8f);        // 2 per second back down
        PlayerLoop.RunFor(0.5f);
        // At 1.45 s, 0.7 s of fading at 2 per second has passed 0, so the alpha ends at exactly 0.
        Assert.Equal(0f, flash.objectToFlash.color.a);
        Assert.Empty(PlayerLoop.Errors);
    }
}
