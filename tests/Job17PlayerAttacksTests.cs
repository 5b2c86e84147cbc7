// Job 17, player attacks and combos: punches land on an enemy, build the combo counter and the
// damage meter, chain by the attack cycle, start the selected combo perk, and the combo lapses.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Job16PlayerMovementTests;

public class Job17PlayerAttacksTests : GameTest
{
    /// <summary>
    /// Physics layer that Dummy passes to Box for every dummy enemy it builds.
    /// </summary>
    const int EnemyLayer = 11;

    /// <summary>An enemy that stands still, reacts to regular hits and dies.</summary>
    internal static Enemy Dummy(Transform parent, float x, int health, params tk2dSpriteAnimationClip[] extraClips)
    {
        GameObject go = Box("Enemy", parent, new Vector3(x, 0.02f, 0f), new Vector3(0.6f, 1f, 1f), EnemyLayer);
        // The box is 1 high, so raising its center by 0.5 puts the bottom of the collider at the
        // object's position instead of centering the box on it.
        go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        go.tag = "Character";
        go.AddComponent<Rigidbody>();
        Enemy enemy = go.AddComponent<Enemy>();
        enemy._defaultHealth = health;
        // With no chance to block, every punch that reaches the dummy lands, and the exact health
        // checks in the tests depend on that.
        enemy.chanceToBlock = 0f;
        // A mask with only bit 8 set, so layer 8 is the only ground layer this enemy uses.
        enemy.groundLayers = 1 << 8;
        // The clip names match the abilities registered below. Callers append more clips through
        // extraClips for abilities they add later, as Swinger does with "Swing".
        var clips = new List<tk2dSpriteAnimationClip> { Loop("Idle", 2), Once("Hit", 3), Once("Dead", 3) };
        clips.AddRange(extraClips);
        Animator(go.transform, "Animator", clips.ToArray());
        Ability<AbilityComponent>(go, "Idle", 0);
        // The Hit ability reacts to regular and knockDownStun hits. Its priority of 10 sits
        // between Idle at 0 and Dead at 20.
        Ability<HitComponent>(go, "Hit", 10).triggeringHits = new[] { HitEffect.regular, HitEffect.knockDownStun };
        DeadComponent dead = Ability<DeadComponent>(go, "Dead", 20);
        // A short corpse time and fade time let the death sequence finish within the frames a test
        // runs.
        dead.corpseTime = 0.3f;
        dead.fadeTime = 0.3f;
        return enemy;
    }

    /// <summary>A punch whose fist reaches 0.9 in front of the player, for the given attack cycles.</summary>
    internal static T Punch<T>(GameObject player, string anim, int damage, int fromCycle, int toCycle, int priority = 20) where T : AttackComponent
    {
        T punch = Ability<T>(player, anim, priority);
        // Attack frames are zero-based, as Swinger's frame 2 being its third frame shows, so this
        // punch strikes on the second frame of its clip.
        punch.attackFrames.Add(1);
        // The fist sits 0.6 ahead and 0.5 up, and its w of 0.3 reaches past that point. That gives
        // the 0.9 reach named in the summary: 0.6 + 0.3.
        punch.fists.Add(new Vector4(0.6f, 0.5f, 0f, 0.3f));
        // Each test picks its own pair. -1, -1 is used for a punch that may come at any cycle. Job
        // 17 uses 0, 0 for an opener only and 1, -1 for a follow-up from the second cycle on.
        punch.comboLevelRange = new[] { fromCycle, toCycle };
        // buildsCombo makes every landed hit of this filter raise the combo counter. The damage is
        // applied once per hit.
        var filter = new HitFilter { damage = damage, buildsCombo = true };
        filter.actorTypes.Add(ActorType.Enemy);
        // The filter accepts only enemies and only the regular effect, and regular is one of the
        // hits Dummy's Hit ability reacts to.
        filter.hitEffects.Add(HitEffect.regular);
        punch.filters.Add(filter);
        return punch;
    }

    // The damage meter as the HUD holds it: a bar on the player and the "Damage Meter" object.
    static DamageMeter Meter(Transform parent, Player player)
    {
        DamageMeter meter = Child<DamageMeter>(parent, "Damage Meter");
        // Thresholds for the meter. The bar's progress is measured against goalDamagePoint, so 30
        // damage shows as 30 / 50 = 0.6.
        meter.damagePointOfSmall = 10;
        meter.FinishSmall = 20;
        meter.goalDamagePoint = 50;
        // One flash object serves as both the running flash and the end flash.
        meter.whiteFlasher = meter.endWhiteFlash = Child<whiteOverlayFlash>(parent, "Flash");
        meter.whiteFlasher.objectToFlash = Child<tk2dSprite>(parent, "FlashSprite");
        meter.endPartEffect = Child<ParticleSystem>(parent, "MeterEffect");
        // The bar is stored on the player, and the tests read its progress there rather than on
        // the meter.
        player.damageMeter = Child<ProgressBar>(parent, "MeterBar");
        return meter;
    }

    [Fact]
    public void Punches_build_the_combo_and_damage_meter_until_the_combo_lapses()
    {
        GameObject root = BuildLevel(out Player player, Once("Punch", 3));
        // 10 damage per punch, allowed at any attack cycle.
        Punch<AttackComponent>(player.gameObject, "Punch", 10, -1, -1);
        // The dummy stands at x 1, inside the punch's 0.9 reach as the first test's health checks
        // expect.
        Enemy enemy = Dummy(root.transform, 1f, 100);
        Meter(root.transform, player);
        StartLevel(root, player);

        var combos = new List<int>();
        // Records each combo level the counter reports, in order, so the test can check it climbed
        // by one per hit.
        player.comboCounter.OnComboHitGain += level => combos.Add(level);
        // Three taps of X, with 20 frames after each tap for the punch clip to play out.
        for (int i = 0; i < 3; i++)
            Scenes.Tap(KeyCode.X, 20);

        // Three punches of 10 take 100 down to 70.
        Assert.Equal(70, enemy.health);
        Assert.Equal(new[] { 1, 2, 3 }, combos);
        Assert.Equal(3, player.comboCounter.comboLevel);
        // The hit text starts with the combo count followed by a space.
        Assert.StartsWith("3 ", player.hitText.text);
        Assert.Equal(3, Level.instance.highCombo);
        // Each punch adds its 10 damage to the meter: 30 points against a goal of 50 is 0.6.
        Assert.Equal(30f / 50f, player.damageMeter.progress, 3);
        Assert.True(player.comboStartEffect.isPlaying);

        PlayerLoop.RunFor(2f);      // no hit for longer than comboTimeBetweenHits
        Assert.Equal(0, player.comboCounter.comboLevel);
        Assert.Equal(string.Empty, player.hitText.text);
        Assert.Equal(30f / 50f, player.damageMeter.progress, 3);   // the meter keeps its points
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Attack_cycle_picks_the_chain_and_the_selected_perk_multiplies_strikes()
    {
        // The selection is written under the key the perk store uses, and updateSelection then
        // reads it back before the level is built.
        SteamPlayerPrefs.SetString("StrugglePerk1", "HitCount");   // as the perk store saves it
        SaveManager.updateSelection();
        GameObject root = BuildLevel(out Player player, Once("Jab", 3), Once("Cross", 3), Once("AbilityPerk", 2));
        Punch<AttackComponent>(player.gameObject, "Jab", 5, 0, 0);
        Punch<AttackComponent>(player.gameObject, "Cross", 10, 1, -1);
        Enemy enemy = Dummy(root.transform, 1f, 200);
        CombatManager combat = root.transform.Find("Combat").GetComponent<CombatManager>();
        // The perk's name matches the stored selection. Three strikes per swing, and the perk
        // stays on for 1 second after the combo ends.
        var perk = combat.gameObject.AddComponent<HitCountBuilder>();
        perk.perkName = "HitCount";
        perk.hitCountValue = 3;
        perk.afterComboTime = 1f;
        // Two combo points reach tier 1: one from the Jab and one from the Cross.
        combat.tier1ComboPoints = 2;
        combat.perkAnimation.Library = new tk2dSpriteAnimation(Once("Perk", 4));
        StartLevel(root, player);

        // At attack cycle 0, only the Jab's range of 0 to 0 matches.
        Scenes.Tap(KeyCode.X, 5);
        Assert.Equal("Jab", Anim(player));
        PlayerLoop.Run(15);
        // One Jab of 5: 200 - 5 = 195.
        Assert.Equal(195, enemy.health);
        // The cycle count is now 1, which falls inside the Cross range of 1 to -1 and outside the
        // Jab range.
        Assert.Equal(1, player.attackCycleCount);
        Assert.False(perk.isActive);
        Scenes.Tap(KeyCode.X, 5);
        Assert.Equal("Cross", Anim(player));
        // Enough frames for the Cross to strike and for the combo points to trigger the perk.
        PlayerLoop.Run(55);
        Assert.True(perk.isActive);                 // two combo points reach tier 1 ...
        Assert.Equal(165, enemy.health);            // ... and the swing strikes three times
        // The cycle is still 1 or more, so this is another Cross, again struck three times: 165 -
        // 30 = 135.
        Scenes.Tap(KeyCode.X, 60);
        Assert.Equal(135, enemy.health);
        // Combo level 1 from the Jab, 3 from the first Cross and 3 from the second: 7.
        Assert.Equal(7, player.comboCounter.comboLevel);

        PlayerLoop.RunFor(2.5f);    // the cycle and the combo lapse, the perk ends after it
        Assert.Equal(0, player.attackCycleCount);
        Assert.Equal(0, player.comboCounter.comboLevel);
        // The perk outlives the combo by its afterComboTime of 1 second, so the extra 1.5 seconds
        // are needed before it is seen off.
        PlayerLoop.RunFor(1.5f);
        Assert.False(perk.isActive);
        Scenes.Tap(KeyCode.X, 5);
        // With the cycle back at 0, the Jab is picked again and strikes once: 135 - 5 = 130.
        Assert.Equal("Jab", Anim(player));
        PlayerLoop.Run(15);
        Assert.Equal(130, enemy.health);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Charge_released_into_a_smash_adds_power_and_full_power_stuns_the_player()
    {
        GameObject root = BuildLevel(out Player player, Once("Smash", 3), Loop("Stun", 2));
        SmashAttackComponent smash = Punch<SmashAttackComponent>(player.gameObject, "Smash", 20, -1, -1);
        ChargeComponent charge = Ability<ChargeComponent>(player.gameObject, "Charge", 25);
        // A press longer than keyPressTime starts a charge.
        charge.keyPressTime = 0.2f;
        charge.holdTime = 2f;
        // The charge speed rises from 0 to 10 over one second of holding.
        charge.chargeSpeedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 10f);
        // After a 1.1 second hold, the checks below expect the second modifier to be applied: 10
        // more damage and 2 more power.
        charge.bonusModifier = new[] { new ChargeMod { damage = 5, power = 1f }, new ChargeMod { damage = 10, power = 2f }, new ChargeMod() };
        var stun = Ability<StunComponent>(player.gameObject, "Stun", 90);
        stun.stunTime = 0.5f;
        stun.triggeringHitEffects = new[] { HitEffect.standingStun };
        // With regeneration at 0, power changes only through the smashes, so the values checked
        // below are exact.
        player.maxPower = 9;
        // A 10-frame power meter clip whose current frame the test reads as the meter's display.
        PB_SpriteSwap meter = Animator(player.transform, "PowerMeter", Once("Meter", 10)).gameObject.AddComponent<PB_SpriteSwap>();
        player.powerMeter = meter;
        player.powerRegenSpeed = 0f;
        Enemy enemy = Dummy(root.transform, 1f, 100);
        StartLevel(root, player);

        Input.Press(KeyCode.C);
        // Held past keyPressTime, so the player is in the charge state when checked.
        PlayerLoop.RunFor(1.1f);
        Assert.Equal((int)CharState.charge, player.currentStateMask);
        Input.Release(KeyCode.C);
        PlayerLoop.Run(2);
        Assert.Equal((int)CharState.smashAttack, player.currentStateMask);
        PlayerLoop.Run(20);
        // Smash damage of 20 plus the charge bonus of 10: 100 - 30 = 70.
        Assert.Equal(70, enemy.health);             // 20 and the charge bonus of 10
        Assert.Equal(5.5f, player.power, 3);         // 3.5 and the charge bonus of 2
        // (9 - 5.5) / 9 × 10 is about 3.89, and the animator shows frame 3.
        Assert.Equal(3, meter.GetComponent<tk2dSpriteAnimator>().CurrentFrame);   // shows (9 - 5.5) / 9 of 10 frames

        // A quick tap gives no charge bonus, so the smash deals 20 and health drops 70 → 50.
        Scenes.Tap(KeyCode.C, 20);
        Assert.Equal(50, enemy.health);
        Assert.Equal((int)CharState.stun, player.currentStateMask);   // power reached maxPower
        PlayerLoop.RunFor(1f);
        Scenes.Tap(KeyCode.C, 20);
        // Health is unchanged: once stunned at full power, the player cannot smash.
        Assert.Equal(50, enemy.health);              // no smash at full power
        Assert.Empty(PlayerLoop.Errors);
    }

    // A toward-fist push is mirrored with the attacker: facing left, the fist in front pushes left.
    [Fact]
    public void A_toward_fist_push_follows_the_attackers_facing()
    {
        GameObject root = BuildLevel(out Player player, Once("Punch", 3));
        AttackComponent punch = Punch<AttackComponent>(player.gameObject, "Punch", 10, -1, -1);
        // The push uses the fist's direction. The filter's force points along +x.
        punch.pushMode = AttackPushMode.towardFist;
        punch.filters[0].forceVector = new Vector3(4f, 0f, 0f);
        // The dummy is at x -1, so the player has to turn left to reach it.
        Enemy enemy = Dummy(root.transform, -1f, 100);
        StartLevel(root, player);
        // A one-frame tap of the left arrow turns the player without letting the punch out of
        // reach.
        Scenes.Tap(KeyCode.LeftArrow, 1);
        Assert.Equal(CharFacing.left, player.facing);
        float before = enemy.transform.position.x;

        Scenes.Tap(KeyCode.X, 10);
        Assert.Equal(90, enemy.health);
        // With a positive force x, the dummy still moves left, because the push is mirrored with
        // the facing.
        Assert.True(enemy.transform.position.x < before, enemy.transform.position.x.ToString());
        Assert.Empty(PlayerLoop.Errors);
    }
}
