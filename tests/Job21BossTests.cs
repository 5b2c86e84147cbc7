// Job 21, bosses: the girder boss wakes on its trigger, attacks a player in range, is stunned by
// hits and dies on its last one; the walking boss's damage rules (taunt window, quarter
// knock-downs) and its death sequence.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class Job21BossTests : GameTest
{
    /// <summary>
    /// Boss health drops by one per hit whatever the damage, so maxHealth 3 means three hits kill
    /// it.
    /// </summary>
    [Fact]
    public void Boss_wakes_attacks_the_player_in_range_and_dies_on_its_last_hit()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(0f, 0.5f, 0f);
        var putties = new GameObject("putties").AddComponent<SpawnPoint>();
        putties.objectPrefab = Scenes.BuildEnemy(Vector3.zero, prefab: true).gameObject;
        putties.maxObjects = 1;
        // The putty spawner stays off and does not spawn at level start, so no putty is around
        // during the test.
        putties.spawnOnLevelStart = false;
        putties.on = false;

        var go = new GameObject("Boss");
        go.transform.position = new Vector3(8f, 1f, 0f);
        go.AddComponent<BoxCollider>();
        // Kinematic, so the boss is not moved by physics; after death the Rigidbody is expected to
        // be removed.
        go.AddComponent<Rigidbody>().isKinematic = true;
        Animation anim = Clips(go, "IntroductionAnim", "Idle", "Range", "Close", "Hit", "Death");
        Trigger wake = new GameObject("wake").AddComponent<Trigger>();
        OnGGDeath dead = new GameObject("dead").AddComponent<OnGGDeath>();
        GGBehaviour boss = go.AddComponent<GGBehaviour>();
        // The boss wakes when the wake trigger reaches its touch state.
        boss.bossTrigger = new TriggerLink { trigger = wake, triggerState = TriggerState.touch };
        boss.maxHealth = 3;
        boss.idleAnimation = "Idle";
        boss.RangeAttackAnimation = "Range";
        boss.closeAttackAnimation = "Close";
        boss.isHitAnimation = "Hit";
        boss.deathAnimation = "Death";
        // The player at x = 0 is 8 from the boss at x = 8, more than 2, so the boss chooses its
        // range attack.
        boss.distForCloseAttack = 2f;
        // Minimum and maximum are equal, so the gaps between idles and range attacks are a fixed 1
        // second.
        boss.minMaxBetweenIdle = new Vector2(1f, 1f);
        boss.minMaxTimeBetweenRange = new Vector2(1f, 1f);
        boss.puttySpawner = putties;
        boss.onDeathTrigger = dead;
        // The stage covers health 1 to 2, so the first hit, taking health from 3 to 2, enters it.
        TriggerByHealth stage = Stage(boss, 1, 2);

        PlayerLoop.Run(3);
        wake.Touch();
        PlayerLoop.Frame();
        Assert.True(anim.IsPlaying("IntroductionAnim"));
        Assert.True(PlayerLoop.RunUntil(() => anim.IsPlaying("Range"), 300));   // 8 away, in range

        boss.TakeHit(new HitInfo { attacker = player, damage = 50 });
        Assert.Equal(2, boss.health);                     // one per hit, whatever the damage
        Assert.Equal(1, stage.triggerCount);              // the next stage
        Assert.True(anim.IsPlaying("Hit"));
        boss.TakeHit(new HitInfo { attacker = player, damage = 50 });
        // The second hit leaves health at 1, so the death trigger has not fired yet.
        Assert.Equal(0, dead.triggerCount);
        boss.TakeHit(new HitInfo { attacker = player, damage = 50 });
        Assert.True(anim.IsPlaying("Death"));
        // On death the collider is disabled at once, which takes the boss out of further
        // collisions.
        Assert.False(go.GetComponent<Collider>().enabled);
        Assert.Equal(1, dead.triggerCount);
        // The Rigidbody is gone after a few frames, since Object.Destroy only takes effect at the
        // end of a frame.
        PlayerLoop.Run(5);
        Assert.Null(go.GetComponent<Rigidbody>());
        boss.TakeHit(new HitInfo { attacker = player, damage = 50 });
        Assert.Equal(1, dead.triggerCount);               // dead stays dead
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// The walking boss takes a fifth of the damage outside its taunt window and full damage inside
    /// it, and each quarter of health lost knocks it down.
    /// </summary>
    [Fact]
    public void Walking_boss_takes_full_damage_only_in_its_taunt_window_and_falls_each_quarter()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(-8f, 0.5f, 0f);
        var go = new GameObject("Boss");
        go.transform.position = new Vector3(2f, 1f, 0f);
        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);   // faces left, as placed
        // The renderer is checked as hidden before startTrigger and shown after it.
        go.AddComponent<MeshRenderer>();
        GGNewBehaviour boss = go.AddComponent<GGNewBehaviour>();
        // With maxHealth 100, health reads as a percentage, and the lifebar clip is health /
        // maxHealth, for example 98 / 100 = 0.98.
        boss.maxHealth = 100;
        boss.walkSpeed = 2f;
        boss.attackRange = 1f;
        boss.timeForTaunt = 2f;
        boss.walkAnimationName = "Walk";
        boss.tauntAnimationName = "Taunt";
        boss._anim = Clips(go, "GGEntry", "GGPunch", "GGGroundPound", "GGFall");
        boss._animSprite = Scenes.Animator(go, "Walk", "Ready", "Hit", "Stun", "Taunt");
        boss.rigid = go.AddComponent<Rigidbody>();
        boss.coll = go.AddComponent<BoxCollider>();
        boss.lifebar = new GameObject("lifebar").AddComponent<tk2dClippedSprite>();
        boss.leftEndTrans = new GameObject("left").transform;
        // The arena ends sit at x = -10 and 10; CenterTrans is left at the origin, which is where
        // the boss is expected to stop before it pounds.
        boss.leftEndTrans.position = new Vector3(-10f, 0f, 0f);
        boss.RightEndTrans = new GameObject("right").transform;
        boss.RightEndTrans.position = new Vector3(10f, 0f, 0f);
        boss.CenterTrans = new GameObject("center").transform;
        boss.startTrigger = new GameObject("start").AddComponent<Trigger>();
        boss.endDialog = new GameObject("endDialog").AddComponent<Trigger>();
        boss.struggleDeathTrigger = new GameObject("struggle").AddComponent<Trigger>();
        boss.LastHitTrigger = new GameObject("lastHit").AddComponent<Trigger>();
        boss.deathTrigger = new GameObject("dead").AddComponent<OnGGDeath>();
        boss.blankDeathScreen = new GameObject("blank");
        boss.whiteDeathOverlay = new GameObject("white");
        boss.deathBossFire = new GameObject("fire").AddComponent<ParticleSystem>();
        boss.deathDisappearEffect = new GameObject("poof").AddComponent<ParticleSystem>();
        // The stage covers health 50 to 75: 88 lies outside it and 68 inside it.
        TriggerByHealth stage = Stage(boss, 50, 75);

        PlayerLoop.Run(3);
        Assert.False(go.GetComponent<Renderer>().enabled);
        boss.startTrigger.Touch();
        PlayerLoop.Frame();
        Assert.True(go.GetComponent<Renderer>().enabled);
        // Touching endDialog and running three frames starts the boss walking.
        boss.endDialog.Touch();
        PlayerLoop.Run(3);
        Assert.Equal(GGNewBehaviour.GGState.Walking, boss.curState);

        // Outside the taunt window a hit does a fifth of its damage.
        boss.TakeHit(new HitInfo { attacker = player, damage = 10 });
        // A fifth of 10 is 2, so health goes from 100 to 98.
        Assert.Equal(98, boss.health);
        Assert.Equal(0.98f, boss.lifebar.clipTopRight.x, 3);

        // It walks to the centre, pounds, then taunts: a hit there stuns it for full damage.
        Assert.True(PlayerLoop.RunUntil(() => boss.vulnerable, 600));
        Assert.InRange(go.transform.position.x, -0.1f, 0.1f);
        boss.TakeHit(new HitInfo { attacker = player, damage = 10 });
        Assert.Equal(GGNewBehaviour.GGState.Stunned, boss.curState);
        // Full damage in the window: 98 - 10 = 88, which is still above the stage's 75, so the
        // stage has not fired.
        Assert.Equal(88, boss.health);
        Assert.Equal(0, stage.triggerCount);

        // Losing a quarter of its health knocks it down and closes the window.
        boss.TakeHit(new HitInfo { attacker = player, damage = 20 });
        // 88 - 20 = 68, a total loss of 32 from 100, past the first quarter of 25, so the boss
        // falls and its window closes.
        Assert.Equal(68, boss.health);
        Assert.Equal(1, stage.triggerCount);              // its health change reaches the stage trigger
        Assert.True(boss._anim.IsPlaying("GGFall"));
        Assert.False(boss.vulnerable);

        // The time of the fatal hit, taken to measure how long the death sequence runs.
        float fatal = Time.time;
        // 400 damage is far more than the 68 remaining, so this hit is fatal.
        boss.TakeHit(new HitInfo { attacker = player, damage = 400 });
        Assert.Equal(1, boss.LastHitTrigger.triggerCount);
        // The player is held under manual control while the death sequence plays, and gets user
        // control back once the death trigger fires.
        Assert.Equal(CharControlState.manual, player.controlState);
        Assert.True(PlayerLoop.RunUntil(() => boss.deathTrigger.triggerCount == 1, 600));
        Assert.InRange(Time.time - fatal, 3.4f, 3.7f);     // the whole death sequence first
        Assert.Equal(CharControlState.user, player.controlState);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// A hit that takes the hammer boss from 100 to 70 life sends it up to its platform to spawn a
    /// putty wave; killing all three putties brings it back down.
    /// </summary>
    [Fact]
    public void Hammer_boss_hides_behind_a_putty_wave_at_three_quarters_and_returns_when_it_is_cleared()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(-10f, 0.5f, 0f);
        var wave = new System.Collections.Generic.List<SpawnPoint>();
        // Three points at x = -4, -1 and 2, each off with its own prefab and one copy, so the wave
        // is three putties.
        for (int i = 0; i < 3; i++)
        {
            var point = new GameObject("wave" + i).AddComponent<SpawnPoint>();
            point.transform.position = new Vector3(-4f + 3f * i, 0.5f, 0f);
            point.objectPrefab = Scenes.BuildEnemy(Vector3.zero, prefab: true).gameObject;
            point.maxObjects = 1;
            point.checkArea = new Vector4(0f, 0f, 0f, 0.4f);
            point.on = false;
            wave.Add(point);
        }
        var go = new GameObject("BossP");
        go.transform.position = new Vector3(8f, 0.5f, 0f);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        // The PHide clip calls SpawnWave a quarter of a second in, through a Unity animation event
        // that invokes the named method on the GameObject's components.
        Clips(go, "PHide", "PUnhide", "PHit", "PDeath", "PAttack01", "PHammerThrow", "PSpinAttack")["PHide"].clip
            .AddEvent(new AnimationEvent { functionName = "SpawnWave", time = 0.25f });   // as the clip asset holds it
        go.AddComponent<tk2dSprite>();
        go.AddComponent<tk2dSpriteAnimator>().Library = new tk2dSpriteAnimation(
            new tk2dSpriteAnimationClip("Walk", 8f, tk2dSpriteAnimationClip.WrapMode.Loop, 0, 0),
            new tk2dSpriteAnimationClip("BGTaunt", 8f, tk2dSpriteAnimationClip.WrapMode.Loop, 0, 0));
        BossPBehaviour boss = go.AddComponent<BossPBehaviour>();
        boss.maxLife = 100;
        boss._sprite = go.GetComponent<tk2dSprite>();
        boss.bossTrigger = new GameObject("wake").AddComponent<Trigger>();
        boss.struggleDeathTrigger = new GameObject("struggle").AddComponent<Trigger>();
        boss.lifebarSprite = new GameObject("bar").AddComponent<tk2dClippedSprite>();
        boss.LifeBarObject = boss.lifebarSprite.gameObject;
        boss.deathTrigger = new GameObject("dead").AddComponent<OnGGDeath>();
        // An empty array, so the boss has no damage colliders to switch.
        boss.damageColliders = new Collider[0];
        boss.puttySpawns = wave;
        // The platform is at y = 5 above the boss's x = 8, and the ground point is at y = 0.5,
        // matching the heights checked after hiding and after returning.
        boss.plateformPointTrans = Place("platform", 8f, 5f);
        boss.jumpToGroundTrans = Place("ground", 8f, 0.5f);
        boss.rightLimitPosition = Place("rightLimit", 15f, 0f);
        boss.leftLimitPosition = Place("leftLimit", -15f, 0f);
        boss.jumpPushCollider = new GameObject("push");
        boss.blankDeathScreen = new GameObject("blank");
        boss.whiteDeathOverlay = new GameObject("white");
        // One particle system serves all three death effects.
        boss.deathParticles = boss.deathBossPFire = boss.deathBossExplosion = new GameObject("fx").AddComponent<ParticleSystem>();

        PlayerLoop.Run(3);
        boss.bossTrigger.Touch();
        PlayerLoop.RunFor(1.2f);
        Assert.InRange(boss.lifebarSprite.clipTopRight.x, 1f, 1.05f);   // the bar has filled

        boss.TakeHit(new HitInfo { attacker = player, damage = 10 });
        // 10 damage on 100 life leaves 90, so the bar reads 0.9; this boss takes full damage.
        Assert.Equal(0.9f, boss.lifebarSprite.clipTopRight.x, 3);
        // 20 more leaves 70, below three quarters of 100, which starts PHide.
        boss.TakeHit(new HitInfo { attacker = player, damage = 20 });
        Assert.True(go.GetComponent<Animation>().IsPlaying("PHide"));
        // 1.5 seconds covers the hide clip, its SpawnWave event and the move up to the platform.
        PlayerLoop.RunFor(1.5f);
        Assert.False(go.GetComponent<Collider>().enabled);         // out of the player's reach
        Assert.Equal(5f, go.transform.position.y, 1);              // up on the platform

        Enemy[] putties = Object.FindObjectsOfType<Enemy>();
        Assert.Equal(3, putties.Length);
        foreach (Enemy putty in putties)
            putty.TakeHit(new HitInfo { attacker = player, victim = putty, damage = 100 });
        // The collider returns once all three putties are dead, within 600 frames.
        Assert.True(PlayerLoop.RunUntil(() => go.GetComponent<Collider>().enabled, 600));
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(0.5f, go.transform.position.y, 1);            // back down on the ground

        // 70 damage equals the 70 life left, so this hit kills the boss.
        boss.TakeHit(new HitInfo { attacker = player, damage = 70 });
        Assert.Equal(1, boss.deathTrigger.triggerCount);
        Assert.Equal(CharControlState.manual, player.controlState);
        // 4.5 seconds covers the death sequence before the player gets user control back.
        PlayerLoop.RunFor(4.5f);
        Assert.Equal(CharControlState.user, player.controlState);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static Transform Place(string name, float x, float y)
    {
        Transform t = new GameObject(name).transform;
        t.position = new Vector3(x, y, 0f);
        return t;
    }

    /// <summary>
    /// Each clip is 0.5 seconds long and is registered under its own name, so IsPlaying and Play
    /// can use that name.
    /// </summary>
    private static Animation Clips(GameObject go, params string[] names)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (string name in names)
            anim.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        return anim;
    }

    // A boss stage: touched when the boss's health changes to within [min, max].
    private static TriggerByHealth Stage(Actor boss, int min, int max)
    {
        TriggerByHealth stage = new GameObject("stage").AddComponent<TriggerByHealth>();
        stage.triggeringDamageables.Add(boss);
        // healthRange holds the bounds as a two-element array, minimum first.
        stage.healthRange = new[] { min, max };
        return stage;
    }
}
