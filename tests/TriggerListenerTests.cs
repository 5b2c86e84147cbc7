// Issue 10: a trigger's listeners, through a real TriggerByVolume touched by a body that the physics
// moves into its box; and a ProgressBar redraws and raises OnProgressChanged when its value changes.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TriggerListenerTests : GameTest
{
    public TriggerListenerTests()
    {
        // Runs after the base constructor's PlayerLoop.Reset(), so each test clears and rebuilds
        // the actor type map on a fresh world.
        Actor.ClearTypeMap();
        Actor.InitTypeMap();
    }

    private static TriggerByVolume MakeVolume(Vector3 at)
    {
        GameObject go = new GameObject("Volume");
        go.transform.position = at;
        TriggerByVolume volume = go.AddComponent<TriggerByVolume>();
        BoxCollider box = go.GetComponent<BoxCollider>();
        box.isTrigger = true;
        // Centred on its position, the box spans x from -0.5 to 0.5 and y and z from -2 to 2; a
        // ball starting at x = -3 with radius 0.25 and speed 6 first reaches the face after its
        // centre covers 2.25 units, which takes 0.375 seconds.
        box.size = new Vector3(1f, 4f, 4f);
        volume.validActorTypes = new[] { ActorType.PhysicsActor };
        volume.operateIndependant = true;
        return volume;
    }

    private static PhysicsActor MakeBall(Vector3 at, Vector3 velocity)
    {
        GameObject go = new GameObject("Ball");
        go.transform.position = at;
        go.AddComponent<SphereCollider>().radius = 0.25f;
        PhysicsActor ball = go.AddComponent<PhysicsActor>();
        ball.operateIndependant = true;
        Rigidbody body = go.GetComponent<Rigidbody>();
        // With gravity off the ball stays at y = 0 and keeps speed 6, which the health range
        // asserted below depends on.
        body.useGravity = false;
        body.velocity = velocity;
        return ball;
    }

    [Fact]
    public void A_body_flying_into_a_damaging_volume_hurts_the_breakable_it_guards()
    {
        TriggerByVolume volume = MakeVolume(Vector3.zero);
        GameObject crateGo = new GameObject("Crate");
        // At y = 10 the crate sits well above the box's y range of -2 to 2, so the ball never
        // comes near it and the hit has to come through the volume in damagingTriggers.
        crateGo.transform.position = new Vector3(0f, 10f, 0f);
        crateGo.AddComponent<tk2dSpriteAnimator>();
        Breakable crate = crateGo.AddComponent<Breakable>();
        crate.operateIndependant = true;
        crate.pieces = new BreakablePiece[0];
        crate.damagingTriggers.Add(volume);
        MakeBall(new Vector3(-3f, 0f, 0f), new Vector3(6f, 0f, 0f));

        // Steps frames until the crate records a hit, giving up after 120 frames; a false result
        // fails the test.
        Assert.True(PlayerLoop.RunUntil(() => crate.hitsTaken > 0, 120));
        Assert.Equal(1, crate.hitsTaken);
        Assert.InRange(crate.health, 50 - 6, 50 - 5);  // damage is the speed, 6, times forceToDamage 1
        Assert.False(crate.broken);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_progress_bar_change_redraws_and_touches_a_TriggerByProgressBar_in_range()
    {
        CountingBar bar = new GameObject("Bar").AddComponent<CountingBar>();
        bar.OnStart();
        GameObject trigGo = new GameObject("Full");
        TriggerByProgressBar full = trigGo.AddComponent<TriggerByProgressBar>();
        full.progressBars.Add(bar);
        // With this range, a value of 0.5 leaves the trigger untouched and 1.5 touches it, as the
        // asserts below check.
        full.triggerRange = new[] { 1f, -1f };
        full.operateIndependant = true;
        var values = new List<float>();
        bar.OnProgressChanged += v => values.Add(v);
        PlayerLoop.Frame();

        bar.progress = 0.5f;
        bar.progress = 0.5f;                     // unchanged: no redraw, no event
        Assert.Equal(new[] { 0.5f }, values);
        Assert.Equal(1, bar.draws);
        Assert.Equal(0, full.triggerCount);

        bar.progress = 1.5f;                     // not clamped: the bar keeps what it is given
        Assert.Equal(1.5f, bar.progress);
        Assert.Equal(2, bar.draws);
        Assert.Equal(1, full.triggerCount);
        Assert.Equal(TriggerState.touch, full.state);
        Assert.Empty(PlayerLoop.Errors);
    }
}

/// <summary>
/// Counts UpdateUI calls so the test can see each redraw; calling the base first keeps the bar's
/// own drawing.
/// </summary>
public class CountingBar : ProgressBar
{
    public int draws;

    public override void UpdateUI()
    {
        base.UpdateUI();
        draws++;
    }
}
