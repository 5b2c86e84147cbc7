// Job 18, damage and death: a hazard hurts the player, who reacts and is pushed back while the
// health bar shrinks; a death trigger kills the player, who loses a life and respawns whole.
using UnityEngine;
using Xunit;
using static Job16PlayerMovementTests;

public class Job18DamageAndDeathTests : GameTest
{
    static T Trigger<T>(Transform parent, Vector3 at, Vector3 size) where T : Component
    {
        // A box on layer 0 whose collider is made a trigger. It is named after the component type
        // it carries.
        GameObject go = Box(typeof(T).Name, parent, at, size, 0);
        go.GetComponent<BoxCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    // The player's health bar, its hit reaction and its death, as the prefab holds them.
    static DynamicProgressBar Vulnerable(Player player)
    {
        // The bar's clipped sprite is what the tests read: clipTopRight.x is 1 at full health and
        // shrinks with damage.
        DynamicProgressBar bar = Child<DynamicProgressBar>(player.transform, "HealthBar");
        bar.gameObject.AddComponent<tk2dClippedSprite>();
        player.healthProgressBar = bar;
        // The player's Hit reaction at priority 85 is below Dead at 95.
        Ability<HitComponent>(player.gameObject, "Hit", 85).triggeringHits = new[] { HitEffect.knockDownStun, HitEffect.regular };
        DeadComponent dead = Ability<DeadComponent>(player.gameObject, "Dead", 95);
        dead.corpseTime = 0.3f;
        dead.fadeTime = 0.5f;
        return bar;
    }

    [Fact]
    public void Hazard_hurts_the_player_and_a_death_trigger_costs_a_life_then_respawns_whole()
    {
        GameObject root = BuildLevel(out Player player, Once("Hit", 4), Once("Dead", 3));
        tk2dClippedSprite bar = Vulnerable(player).GetComponent<tk2dClippedSprite>();
        // The hazard stands at x 2, in the player's path when running right.
        var hazard = Trigger<OnTriggerDamagePlayer>(root.transform, new Vector3(2f, 0.5f, 0f), new Vector3(0.4f, 1f, 1f));
        hazard.damage = 30;
        hazard.pushForce = new Vector3(-6f, 3f, 0f);   // x is mirrored toward the side of the hazard
        // After one hit, the hazard's collider is switched off, which the test checks after the
        // push.
        hazard.disableOnHit = true;
        hazard.gameObject.AddComponent<ResettingObject>();    // reset on the player's death, as levels hold one
        // Spikes over the floor round the spawn point, reached by jumping.
        Trigger<InstantDeathCollision>(root.transform, new Vector3(0f, 2.5f, 0f), new Vector3(6f, 1f, 1f)).killPlayer = true;
        StartLevel(root, player);
        PlayerLoop.RunFor(2f);      // past the invincibility that follows a spawn
        // At full health the clipped bar reaches all the way: 1.
        Assert.Equal(1f, bar.clipTopRight.x);
        int lives = player.lives;

        Input.Press(KeyCode.RightArrow);
        // RunUntil returns whether the condition became true within 120 frames.
        Assert.True(PlayerLoop.RunUntil(() => player.health < 100, 120));
        Input.Release(KeyCode.RightArrow);
        PlayerLoop.Run(2);
        // 100 - 30 = 70, and the bar clips to 0.7.
        Assert.Equal(70, player.health);
        Assert.Equal(0.7f, bar.clipTopRight.x, 3);
        Assert.Equal((int)CharState.hit, player.currentStateMask);
        Assert.True(player.rigidbody.velocity.x < 0f);      // pushed away from the hazard
        // disableOnHit turned the collider off, so the player is not hurt again while still near
        // the hazard.
        Assert.False(hazard.GetComponent<Collider>().enabled);
        // Waits up to 180 frames for the hit reaction to end and control to return.
        Assert.True(PlayerLoop.RunUntil(() => player.currentStateMask == (int)CharState.ready, 180));

        // Space makes the player jump up into the spikes at y 2.5, over the spawn area.
        Input.Press(KeyCode.Space);
        Assert.True(PlayerLoop.RunUntil(() => player.currentStateMask == (int)CharState.dead, 120));
        Input.Release(KeyCode.Space);
        // One life is lost, both on the player and in the saved count.
        Assert.Equal(lives - 1, player.lives);
        Assert.Equal(lives - 1, SaveManager.lives);
        // Respawning can take a while, so this waits up to 600 frames for full health and user
        // control together.
        Assert.True(PlayerLoop.RunUntil(() => player.health == 100 && player.controlState == CharControlState.user, 600));
        Assert.Equal(1f, bar.clipTopRight.x);
        Assert.InRange(player.transform.position.x, -0.1f, 0.1f);   // back at the spawn point
        Assert.Empty(PlayerLoop.Errors);
    }

    // An enemy at x 1 facing the player, whose swing strikes on its third frame.
    static Enemy Swinger(Transform parent)
    {
        // A Dummy with an extra 4-frame Swing clip. The animator's x scale of -1 mirrors it so it
        // faces the player on its left.
        Enemy enemy = Job17PlayerAttacksTests.Dummy(parent, 1f, 100, Once("Swing", 4));
        enemy.transform.Find("Animator").localScale = new Vector3(-1f, 1f, 1f);
        AttackComponent swing = Ability<AttackComponent>(enemy.gameObject, "Swing", 30);
        // Index 2 is the third frame of the 4-frame swing.
        swing.attackFrames.Add(2);
        swing.comboLevelRange = new[] { -1, -1 };
        swing.fists.Add(new Vector4(0.6f, 0.5f, 0f, 0.3f));
        // No buildsCombo here. The filter targets only the player, with a regular hit for 20.
        var filter = new HitFilter { damage = 20 };
        filter.actorTypes.Add(ActorType.Player);
        filter.hitEffects.Add(HitEffect.regular);
        swing.filters.Add(filter);
        return enemy;
    }

    static void Swing(Enemy enemy)
    {
        // The requested state is set first, so that finishing the current ability moves the enemy
        // into the attack.
        enemy.nextAbilStateMask = (int)CharState.attack;     // as its attack goal asks
        enemy.FinishActiveAbil();
        PlayerLoop.Run(1);
        // The request is cleared after one frame so the enemy does not queue the swing again on
        // its own.
        enemy.nextAbilStateMask = 0;
    }

    [Fact]
    public void Block_takes_chip_damage_an_open_hit_hurts_and_a_parry_counters()
    {
        GameObject root = BuildLevel(out Player player, Once("Hit", 4), Once("Dead", 3));
        Vulnerable(player);
        // The parry ability is already on the player from BuildLevel. The test only tunes it: a
        // 0.5 second window, a strike on frame 1, and 15 damage.
        ParryComponent parry = player.GetComponent<ParryComponent>();
        parry.pressWindow = 0.5f;
        parry.attackFrame = 1;
        parry.damage = 15;
        parry.hitEffects = new[] { HitEffect.regular };
        Enemy enemy = Swinger(root.transform);
        StartLevel(root, player);
        PlayerLoop.RunFor(2f);

        // Holding Z for 5 frames puts the player in block before the swing comes.
        Input.Press(KeyCode.Z);
        PlayerLoop.Run(5);
        Assert.Equal((int)CharState.block, player.currentStateMask);
        Swing(enemy);
        PlayerLoop.Run(30);
        // One fifth of 20 is 4, so 100 - 4 = 96.
        Assert.Equal(96, player.health);            // a fifth of 20 gets through the shield
        Input.Release(KeyCode.Z);
        PlayerLoop.Run(10);

        // Z has been released, so this swing lands in full: 96 - 20 = 76.
        Swing(enemy);
        PlayerLoop.Run(20);
        Assert.Equal(76, player.health);
        Assert.Equal((int)CharState.hit, player.currentStateMask);
        Assert.True(PlayerLoop.RunUntil(() => player.currentStateMask == (int)CharState.ready, 180));

        Swing(enemy);
        PlayerLoop.Run(3);
        // Pressed 3 frames into the swing, well inside the 0.5 second window.
        Input.Press(KeyCode.RightArrow);            // toward the swing, within the press window
        PlayerLoop.Run(2);
        Input.Release(KeyCode.RightArrow);
        Assert.Equal((int)CharState.parry, player.currentStateMask);
        PlayerLoop.Run(30);
        Assert.Equal(76, player.health);
        // The parry's counter deals its 15 to the enemy (100 - 15 = 85) and counts as one combo
        // hit, while the player's health stays 76.
        Assert.Equal(85, enemy.health);
        Assert.Equal(1, player.comboCounter.comboLevel);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Knock_down_hit_stuns_the_player_until_the_stun_clip_ends()
    {
        GameObject root = BuildLevel(out Player player, Once("Hit", 4), Once("Dead", 3), Once("Stun", 6));
        Vulnerable(player);
        // Stun on knock-down hits, at priority 90 above Hit's 85.
        Ability<StunComponent>(player.gameObject, "Stun", 90).triggeringHitEffects = new[] { HitEffect.knockDownStun };
        // A 10-damage hazard at x 1, closer to the spawn than the one in the first test.
        var hazard = Trigger<OnTriggerDamagePlayer>(root.transform, new Vector3(1f, 0.5f, 0f), new Vector3(0.4f, 1f, 1f));
        hazard.damage = 10;
        hazard.disableOnHit = true;
        StartLevel(root, player);
        PlayerLoop.RunFor(2f);

        Input.Press(KeyCode.RightArrow);
        // 100 - 10 = 90, and stunKD marks the stun as a knock-down.
        Assert.True(PlayerLoop.RunUntil(() => player.currentStateMask == (int)CharState.stun, 60));
        Assert.Equal(90, player.health);
        Assert.True(player.stunKD);
        PlayerLoop.RunFor(0.3f);
        Assert.Equal((int)CharState.stun, player.currentStateMask);   // the held key does not run
        // After 0.7 seconds in total, the stun has ended and the still-held right arrow makes the
        // player run.
        PlayerLoop.RunFor(0.4f);
        Assert.Equal((int)CharState.run, player.currentStateMask);
        Assert.False(player.stunKD);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Enemy_out_of_health_dies_once_counts_a_kill_and_blinks_away()
    {
        GameObject root = BuildLevel(out Player player, Once("Punch", 3));
        // 15 damage against a dummy with 20 health, so the second punch is the last.
        Job17PlayerAttacksTests.Punch<AttackComponent>(player.gameObject, "Punch", 15, -1, -1);
        Enemy enemy = Job17PlayerAttacksTests.Dummy(root.transform, 1f, 20);
        StartLevel(root, player);
        int kills = SaveManager.getKills();

        // The first punch leaves 20 - 15 = 5.
        Tap(6);
        Assert.Equal(5, enemy.health);
        Assert.Equal((int)CharState.hit, enemy.currentStateMask);
        PlayerLoop.Run(15);
        Tap(20);
        // The second punch would take 15 from 5, and the test expects health to stop at 0 rather
        // than -10.
        Assert.Equal(0, enemy.health);
        Assert.Equal((int)CharState.dead, enemy.currentStateMask);
        Assert.Equal(kills + 1, SaveManager.getKills());
        Tap(20);                                    // a corpse on the ground is not hit again
        // The combo stays at 2, since the third punch found nothing to hit.
        Assert.Equal(2, player.comboCounter.comboLevel);
        Assert.Equal(kills + 1, SaveManager.getKills());

        Renderer sprite = enemy.transform.Find("Animator").GetComponent<Renderer>();
        int blinks = 0;
        bool shown = sprite.enabled;
        // The condition always returns false, so RunUntil runs all 60 frames while counting each
        // switch of the sprite's renderer.
        PlayerLoop.RunUntil(() => { if (sprite.enabled != shown) { blinks++; shown = sprite.enabled; } return false; }, 60);
        Assert.True(enemy.deathFade);
        // At least 3 switches in 60 frames show blinking, not a single hide.
        Assert.InRange(blinks, 3, 30);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// Press for one frame, release, then let the given number of frames pass so the attack can
    /// play out.
    /// </summary>
    static void Tap(int frames)
    {
        Input.Press(KeyCode.X);
        PlayerLoop.Run(1);
        Input.Release(KeyCode.X);
        PlayerLoop.Run(frames);
    }

    // A full swap bar lights the next tick of the repeat bar, which counts ticks, and moves to its slot.
    [Fact]
    public void A_full_swap_bar_lights_the_next_repeat_tick_and_moves_to_its_slot()
    {
        // Bars only, with no level around them.
        var root = new GameObject("Bars");
        PB_SpriteSwap swap = Child<PB_SpriteSwap>(root.transform, "Swap");
        PB_SpriteRepeat repeat = Child<PB_SpriteRepeat>(root.transform, "Repeat");
        var slots = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0) };
        repeat.tickLocations.AddRange(slots);
        // The tick template is set through the private field _spriteInstance, which the test has
        // no other way to reach.
        Set(repeat, "_spriteInstance", Child<tk2dSprite>(root.transform, "Tick").transform);
        PB_SpriteSwapAndRepeat both = root.AddComponent<PB_SpriteSwapAndRepeat>();
        both.swapProgressBar = swap;
        both.repeatProgressBar = repeat;
        // The swap bar's slots are the same points as the repeat bar's ticks.
        both.swapBarLocations.AddRange(slots);
        PlayerLoop.Frame();
        // One frame passes before the repeat bar is started by hand.
        repeat.OnStart();

        // A full swap bar lights the first tick, leaving alpha 1, 0, 0, and moves to the next
        // slot, 1.
        swap.progress = 1f;
        Assert.Equal(new[] { 1f, 0f, 0f }, repeat.sprites.ConvertAll(t => t.color.a));
        Assert.Equal(slots[1], swap.transform.localPosition);
        swap.progress = 0f;
        // Emptying and refilling the bar lights the second tick and moves the bar on to slot 2.
        swap.progress = 1f;
        Assert.Equal(new[] { 1f, 1f, 0f }, repeat.sprites.ConvertAll(t => t.color.a));
        Assert.Equal(slots[2], swap.transform.localPosition);
    }
}
