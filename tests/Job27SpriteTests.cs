// Job 27, sprites: the sheet-based sprite system (manager, sheet parsed from its XML, animated sprite
// components), the pooled tk2d effects the level fires, and the small animation helpers.
using UnityEngine;
using Xunit;

public class Job27SpriteTests : GameTest
{
    // One "walk" animation of three 16x16 frames, the middle one held twice as long, and an "idle".
    const string SheetXml = "<Sheet>" +
        "<Frame><Name>Walk</Name><Area>0 0 16 16</Area><Num>0</Num><Scale>1</Scale><Time>1</Time><Offset>0 0 0</Offset></Frame>" +
        "<Frame><Name>Walk</Name><Area>16 0 16 16</Area><Num>1</Num><Scale>1</Scale><Time>2</Time><Offset>0 0 0</Offset></Frame>" +
        "<Frame><Name>Walk</Name><Area>32 0 16 16</Area><Num>2</Num><Scale>1</Scale><Time>1</Time><Offset>0 0 0</Offset></Frame>" +
        "<Frame><Name>Idle</Name><Area>48 0 16 16</Area><Num>0</Num><Scale>1</Scale><Time>1</Time><Offset>0 0 0</Offset></Frame>" +
        "</Sheet>";

    /// <summary>
    /// Builds everything under an inactive root, so all fields are set before the root is activated
    /// at the end. The sheet is returned, and the hero is returned through out.
    /// </summary>
    static SpriteSheet BuildSheetScene(out AnimatedSpriteComponent hero)
    {
        // Clears the static instance left over from an earlier test.
        SpriteManager.instance = null;
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        var root = new GameObject("Sprites");
        root.SetActive(false);
        var manager = root.AddComponent<SpriteManager>();
        manager.operateSolo = true;
        var sheetGo = new GameObject("HeroSheet");
        sheetGo.transform.parent = root.transform;
        var sheet = sheetGo.AddComponent<SpriteSheet>();
        sheet.sheetName = "Hero";
        // The sheet is parsed from SheetXml. The 64 by 16 texture fits its four 16 px frames side
        // by side at x 0, 16, 32 and 48.
        sheet.xml = new TextAsset(SheetXml);
        sheet.mat = new Material((Shader)null);
        sheet.mat.SetTexture("_MainTex", new Texture2D(64, 16));
        // The sheet's object already has a MeshFilter here, and it is given its own empty mesh.
        sheetGo.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        manager.spriteSheets = new[] { sheet };

        var heroGo = new GameObject("Hero");
        heroGo.transform.parent = root.transform;
        heroGo.transform.position = new Vector3(3f, 1f, 0f);
        hero = heroGo.AddComponent<AnimatedSpriteComponent>();
        // The lower-case "hero" and "walk" are expected to resolve to the sheet "Hero" and its
        // "Walk" frames, since the asserts find sheet 0 and frames 0 to 2.
        hero.sheetName = "hero";
        hero.animName = "walk";
        hero.duration = 0.4f;
        hero.playOnStart = true;
        root.SetActive(true);
        return sheet;
    }

    [Fact]
    public void An_animated_sprite_takes_a_slot_in_its_sheet_and_steps_through_its_frames()
    {
        SpriteSheet sheet = BuildSheetScene(out AnimatedSpriteComponent hero);
        PlayerLoop.Frame();

        // The hero takes the first sheet's first slot, so the sheet has one active sprite.
        Assert.Equal(0, hero.sheetIndex);
        Assert.Equal(0, hero.spriteIndex);
        Assert.Equal(1, sheet.activeSprites);
        Assert.Equal(new[] { 0, 1, 2 }, SpriteManager.GetAnimFrames(0, "walk"));
        Assert.True(hero.spriteAnimator.isPlaying);
        // The 0.4 s is split over the three frames, then scaled by each frame's time: 1, 2, 1.
        Assert.Equal(0.4f / 3f * 4f, hero.spriteAnimator.duration, 4);

        var seen = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 40; i++)
        {
            int f = SpriteManager.GetSpriteFrame(0, 0);
            // Only changes of frame are recorded. The sequence 0, 1, 2, 0, 1 shows the walk
            // looping back to its first frame.
            if (seen.Count == 0 || seen[seen.Count - 1] != f) seen.Add(f);
            PlayerLoop.Frame();
        }
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, seen.GetRange(0, 5).ToArray());

        // The sheet's one mesh carries the sprite's quad where its object stands.
        Mesh mesh = sheet.meshFilter.sharedMesh;
        Assert.Equal(4, mesh.vertexCount);
        Vector3 before = mesh.vertices[0];
        hero.transform.position += new Vector3(2f, 0f, 0f);
        PlayerLoop.Frame();
        // After one frame, moving the hero 2 units moves its quad's first vertex by the same 2
        // units in x.
        Assert.Equal(before.x + 2f, mesh.vertices[0].x, 3);

        // A repeating sprite adds its copies side by side, a frame's width (16 px) apart.
        var fence = new GameObject("Fence").AddComponent<RepeatingSpriteComponent>();
        fence.sheetName = "hero";
        fence.animName = "idle";
        fence.repeatCount = 2;
        fence.Init();
        // The hero's one slot plus the fence's three make four, so a repeat count of 2 takes three
        // slots here.
        Assert.Equal(4, sheet.activeSprites);
        // The expected gap between slots 2 and 1 is 16 / 128 = 0.125 in x.
        Assert.Equal(16f / 128f, SpriteManager.GetSpriteMeshOffset(0, 2).x - SpriteManager.GetSpriteMeshOffset(0, 1).x, 4);

        // A level restart rebuilds the sheets and gives every component its slots again.
        SpriteManager.instance.Reset();
        // After the rebuild the same four slots are taken again.
        Assert.Equal(4, sheet.activeSprites);
        // Releasing a component frees its slot.
        hero.Reset();
        Assert.Equal(3, sheet.activeSprites);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// The prefab is activated once and then deactivated, so it is set up yet inactive, with a
    /// three-frame sprite collection and its named clip.
    /// </summary>
    static EffectSprite EffectPrefab(string name, tk2dSpriteAnimationClip clip)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<tk2dSprite>().SetSprite(new tk2dSpriteCollectionData("a", "b", "c"), 0);
        go.AddComponent<tk2dSpriteAnimator>().Library = new tk2dSpriteAnimation(clip);
        var effect = go.AddComponent<EffectSprite>();
        effect.animationName = name;
        go.SetActive(true);
        go.SetActive(false);
        return effect;
    }

    [Fact]
    public void Effects_fire_from_a_pool_and_return_to_it_when_their_clip_ends_or_they_age_out()
    {
        EffectManager.instance = null;
        var managerGo = new GameObject("Effects");
        var effects = managerGo.AddComponent<EffectManager>();
        // Two copies per effect, so a third fire of "hit" with both busy is refused.
        effects.maxCopysPerEffect = 2;
        effects.effectSpritePrefabs = new System.Collections.Generic.List<EffectSprite>
        {
            EffectPrefab("hit", new tk2dSpriteAnimationClip("hit", 30f, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1, 2)),
        };
        // What a level does at its start.
        EffectManager.GetInstance();
        EffectManager.CacheEffects();

        // The first fire passes true for the sprite's FlipX, which is checked below. An unknown
        // name like "miss" also returns false.
        Assert.True(EffectManager.FireEffect("hit", new Vector3(1, 2, 0), Vector3.one, Quaternion.identity, true, false));
        Assert.True(EffectManager.FireEffect("hit", Vector3.zero, Vector3.one, Quaternion.identity));
        Assert.False(EffectManager.FireEffect("hit", Vector3.zero, Vector3.one, Quaternion.identity)); // pool spent
        Assert.False(EffectManager.FireEffect("miss", Vector3.zero, Vector3.one, Quaternion.identity));
        // The prefab in the list is the copy the first fire used, now at (1, 2, 0), flipped and
        // playing "hit".
        EffectSprite first = effects.effectSpritePrefabs[0];
        Assert.Equal(new Vector3(1, 2, 0), first.transform.position);
        Assert.True(first.GetComponent<tk2dSprite>().FlipX);
        Assert.True(first.GetComponent<tk2dSpriteAnimator>().IsPlaying("hit"));

        // Three frames at 30 fps end the clip after 0.1 s, and then no EffectSprite remains
        // active.
        PlayerLoop.RunFor(0.2f);     // three frames at 30 fps end the clip
        Assert.Equal(0, System.Array.FindAll(Object.FindObjectsOfType<EffectSprite>(), e => e.gameObject.activeSelf).Length);

        // This fire gives a maximum age of 0.05 s.
        Assert.True(EffectManager.FireEffect("hit", Vector3.zero, Vector3.one, Quaternion.identity, 0.05f));
        PlayerLoop.Frame();
        Assert.True(first.gameObject.activeSelf);
        // With the clip paused it cannot end, so only the age limit can return the copy to the
        // pool, after which maxAge reads -1 again.
        first.GetComponent<tk2dSpriteAnimator>().Pause();   // only its age can end it now
        PlayerLoop.RunFor(0.1f);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(-1f, first.maxAge);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Helpers_play_clips_and_particles_by_name_and_buttons_play_press_and_release()
    {
        // Press plays frames 0 to 1, and PressReverse plays them back from 1 to 0.
        var clips = new tk2dSpriteAnimation(
            new tk2dSpriteAnimationClip("Press", 30f, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1),
            new tk2dSpriteAnimationClip("PressReverse", 30f, tk2dSpriteAnimationClip.WrapMode.Once, 1, 0),
            new tk2dSpriteAnimationClip("Wave", 30f, tk2dSpriteAnimationClip.WrapMode.Loop, 0, 1));
        var go = new GameObject("Button");
        go.SetActive(false);
        go.AddComponent<tk2dSprite>().SetSprite(new tk2dSpriteCollectionData("up", "down"), 0);
        var animator = go.AddComponent<tk2dSpriteAnimator>();
        animator.Library = clips;
        var button = go.AddComponent<AnimatedButton>();
        button.operateIndependant = true;
        var at = go.AddComponent<ATAnimator>();
        var fx = go.AddComponent<ATPlayParticle>();
        var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
        fx.particles = new[] { new GameObject("Smoke").AddComponent<ParticleSystem>(), sparks };
        // Activated only after every field is set, as with the asleep scenes.
        go.SetActive(true);
        PlayerLoop.Frame();

        // Touch plays "Press" and UnTouch plays "PressReverse".
        button.Touch();
        Assert.True(animator.IsPlaying("Press"));
        button.UnTouch();
        Assert.True(animator.IsPlaying("PressReverse"));
        at.PlayAnimation("Wave");
        Assert.True(animator.IsPlaying("Wave"));
        // Stopping both systems first shows that only the one named "Sparks", after its object, is
        // started.
        foreach (ParticleSystem p in fx.particles) p.Stop();
        fx.PlayParticles("Sparks");
        Assert.True(sparks.isPlaying);
        Assert.False(fx.particles[0].isPlaying);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_sprite_modifier_tints_a_linked_sprite_over_its_duration_then_restores_it()
    {
        EffectManager.instance = null;
        var effects = new GameObject("Effects").AddComponent<EffectManager>();
        effects.effectSpritePrefabs = new System.Collections.Generic.List<EffectSprite>();
        var flash = new SpriteModifier { name = "flash", duration = 0.5f, modifyColors = true };
        // A linear curve from 0 to 1 over the 0.5 s, toward red at all four corners.
        flash.colorCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        flash.colors = new[] { Color.red, Color.red, Color.red, Color.red };
        effects.spriteModifiers.Add(flash);
        EffectManager.GetInstance();
        EffectManager.CacheEffects();

        // A tk2d sprite's object holds its built quad, white at its four corners.
        var go = new GameObject("Hazard");
        go.AddComponent<tk2dSprite>();
        Mesh quad = go.AddComponent<MeshFilter>().mesh;
        quad.vertices = new Vector3[4];
        quad.colors = new[] { Color.white, Color.white, Color.white, Color.white };
        bool ended = false;
        // The callback passed to LinkSprite is expected to run once the modifier ends.
        EffectManager.LinkSprite("flash", go, () => ended = true);
        EffectManager.PlaySprite("flash", go);

        // The level steps the modifiers from its LateUpdate.
        for (int i = 0; i < 15; i++) { PlayerLoop.Frame(); EffectManager.OnLateUpdate(); }
        Color mid = quad.colors[0];
        // About halfway through, the curve at 0.5 mixes white and red into green near 0.5, while
        // red stays at 1.
        Assert.InRange(mid.g, 0.4f, 0.6f);
        Assert.Equal(1f, mid.r);
        for (int i = 0; i < 20; i++) { PlayerLoop.Frame(); EffectManager.OnLateUpdate(); }
        // Once past the duration, the callback has run and the corners are white again.
        Assert.True(ended);
        Assert.Equal(Color.white, quad.colors[3]);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void An_animation_chain_hands_over_between_its_sprites_and_stops_back_on_the_pause_frame()
    {
        SpriteSheet sheet = BuildSheetScene(out AnimatedSpriteComponent hero);
        // Turned off before any frame runs.
        hero.playOnStart = false;
        // Each part is a SpriteComponent fixed on one frame of "walk": A on frame 1 and B on frame
        // 0.
        SpriteComponent Part(string name, int frame)
        {
            var go = new GameObject(name);
            var sc = go.AddComponent<SpriteComponent>();
            sc.sheetName = "hero";
            sc.animName = "walk";
            sc.animFrame = frame;
            return sc;
        }
        var chain = new GameObject("Chain").AddComponent<AnimationChain>();
        chain.spriteComponents.Add(Part("A", 1));
        chain.spriteComponents.Add(Part("B", 0));
        chain.transitionFrame = 2;
        chain.duration = 0.3f;
        // The reset gives the new parts their slots, and then the chain caches its objects.
        SpriteManager.instance.Reset();
        chain.CacheObjects();   // as the level caches its objects
        var handovers = new System.Collections.Generic.List<int>();
        // Records each index the chain hands over to.
        chain.OnIndexChange += i => handovers.Add(i);
        SpriteComponent a = chain.spriteComponents[0], b = chain.spriteComponents[1];
        // Before playing, A stands on its frame 1.
        Assert.Equal(1, SpriteManager.GetSpriteFrame(a.sheetIndex, a.spriteIndex));

        chain.Play();
        // Stops early once the chain ends, within at most 120 frames. The handovers go to B (index
        // 1) and back to A (index 0), leaving A on frame 1 and B on frame 0.
        Assert.True(PlayerLoop.RunUntil(() => !chain.isPlaying, 120));
        Assert.Equal(new[] { 1, 0 }, handovers.ToArray());
        Assert.Equal(1, SpriteManager.GetSpriteFrame(a.sheetIndex, a.spriteIndex));
        Assert.Equal(0, SpriteManager.GetSpriteFrame(b.sheetIndex, b.spriteIndex));
        Assert.Empty(PlayerLoop.Errors);
    }
}
