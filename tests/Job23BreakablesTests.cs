// Job 23, breakables, throwables and hazards: a level whose SpawnPoint places a crate (Breakable with
// BreakablePiece fragments) that a thrown rock (Throwable) smashes, dropping coins from the
// PickupManager; then the rules of hits, hazards, fireballs and wrecking balls.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

public class Job23BreakablesTests : GameTest
{
    public Job23BreakablesTests()
    {
        Level.dialogPaused = false;
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.ResetLevelTemps();
        // The actor type map is static, so it is cleared and rebuilt for each test to start from
        // the same map.
        Actor.ClearTypeMap();
        Actor.InitTypeMap();
    }

    /// <summary>
    /// 20 copies cover the crate's drop of 6 or 7 coins.
    /// </summary>
    private static PickupSet Coins()
    {
        CurrencyPickup coin = Prefab<CurrencyPickup>("Coin");
        coin.currency = 1;
        return new PickupSet { name = "Coin", prefab = coin, maxAmount = 20 };
    }

    // A crate prefab with two fragments, spawned by a spawn point at x 4 on the floor.
    private static Breakable Crate(out BreakablePiece[] pieces)
    {
        var go = new GameObject("Crate");
        // The crate is kept inactive while it is built. The spawn point is what brings it into the
        // level.
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<tk2dSprite>();
        go.AddComponent<tk2dSpriteAnimator>().Library =
            new tk2dSpriteAnimation(new tk2dSpriteAnimationClip("Crack", 10, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1, 2, 3));
        pieces = new BreakablePiece[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject p = new GameObject("Piece" + i);
            // Pieces start as children of the crate. A break frees them, and they are re-parented
            // when they go back.
            p.transform.parent = go.transform;
            p.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            p.AddComponent<Rigidbody>();
            p.AddComponent<MeshRenderer>();
            pieces[i] = p.AddComponent<BreakablePiece>();
        }
        Breakable crate = go.AddComponent<Breakable>();
        crate.pieces = pieces;
        crate.randomBreakSounds = new AudioClip[0];
        // The smash test expects 6 coins from this range.
        crate.currencyDropRange = new[] { 6, 7 };
        crate.healthDropAmount = 0;
        SpawnPoint spawn = Add<SpawnPoint>("CrateSpawn");
        spawn.transform.position = new Vector3(4f, 0.5f, 0f);
        spawn.objectPrefab = go;
        // The prefab itself becomes the spawned crate, so the pieces the test holds are the ones
        // that fly.
        spawn.includePrefab = true;
        spawn.maxObjects = 1;
        // The crate spawns without checking the area first.
        spawn.checkAreaFirst = false;
        return crate;
    }

    // A rock as a throw pool holds it: built, handed back to the pool when it goes.
    private static Throwable Rock(Vector3 at, Vector3 velocity, List<Throwable> pool)
    {
        var go = new GameObject("Rock");
        go.transform.position = at;
        go.AddComponent<SphereCollider>().radius = 0.3f;
        go.AddComponent<MeshRenderer>();
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        Throwable rock = go.AddComponent<Throwable>();
        rock.canBreakEnvironment = true;
        rock.operateIndependant = true;
        // Returned objects are added to the list the test passes in.
        rock.ReturnToPool += pool.Add;
        rock.BuildSprite();
        rock.SetActive(true);
        // Velocity is set only after SetActive.
        body.velocity = velocity;
        return rock;
    }

    [Fact]
    public void A_thrown_rock_smashes_the_spawned_crate_into_fragments_and_coins()
    {
        Crate(out BreakablePiece[] pieces);
        Scenes.PickupLevel(Coins());
        PlayerLoop.Run(3);
        Breakable crate = Object.FindObjectOfType<Breakable>();
        Assert.NotNull(crate);
        // 50 is the crate's health before any damage.
        Assert.Equal(50, crate.health);
        Assert.False(pieces[0].gameObject.activeSelf);

        // The rock starts at x 1.5 and moves at 60 toward the crate at x 4.
        Rock(new Vector3(1.5f, 0.5f, 0f), new Vector3(60f, 0f, 0f), new List<Throwable>());
        Assert.True(PlayerLoop.RunUntil(() => crate.broken, 60));
        Assert.False(crate.gameObject.activeSelf);                 // despawned by its spawn point
        Assert.True(pieces[0].gameObject.activeSelf);              // fragments fly
        Assert.Null(pieces[0].transform.parent);
        Assert.Equal(6, Object.FindObjectsOfType<CurrencyPickup>().Length);
        Assert.Equal(1, SaveManager.broken);
        // Four seconds give the fragments time to blink out.
        PlayerLoop.RunFor(4f);                                     // fragments blink out and go back
        Assert.False(pieces[0].gameObject.activeSelf);
        Assert.Same(crate.transform, pieces[0].transform.parent);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static HitFilter Filter(ActorType type, params HitEffect[] effects)
    {
        // 10 is what a hazard's contact deals in every contact test below. A direct TakeHit uses
        // the hit's own damage instead.
        var f = new HitFilter { damage = 10 };
        f.actorTypes.Add(type);
        f.hitEffects.AddRange(effects);
        return f;
    }

    // An actor of type T standing for an attacker (inactive: nothing of it runs).
    private static T Attacker<T>() where T : Actor
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    private static Breakable LoneCrate(Vector3 at, int layer, params HitFilter[] filters)
    {
        var go = new GameObject("Crate");
        go.transform.position = at;
        go.layer = layer;
        go.AddComponent<BoxCollider>();
        // Kinematic, so the crate stays in place when hit.
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<tk2dSpriteAnimator>();
        Breakable crate = go.AddComponent<Breakable>();
        crate.operateIndependant = true;
        crate.pieces = new BreakablePiece[0];
        crate.hitFilters = filters;
        return crate;
    }

    private static HitInfo Hit(Actor attacker, int damage, HitEffect effect)
    {
        // The effect enum value is passed as a mask.
        return new HitInfo { attacker = attacker, damage = damage, hitEffectMask = (int)effect, forceMode = ForceMode.Impulse };
    }

    [Fact]
    public void A_breakable_takes_hits_only_from_the_types_and_effects_its_filters_list()
    {
        Breakable open = LoneCrate(Vector3.zero, 0);
        Breakable filtered = LoneCrate(new Vector3(5f, 0f, 0f), 0, Filter(ActorType.WreckingBall, HitEffect.smash));
        PlayerLoop.Frame();
        WreckingBall ball = Attacker<WreckingBall>();

        // With no filters, any attacker hurts: 50 - 15 = 35.
        open.TakeHit(Hit(Attacker<Throwable>(), 15, HitEffect.regular));        // no filters: anything hurts
        Assert.Equal(35, open.health);
        open.TakeHit(new HitInfo { damage = 15 });                              // but not a hit without an attacker
        Assert.Equal(35, open.health);

        // Both the attacker's type and the hit effect must be listed for a hit to land.
        filtered.TakeHit(Hit(Attacker<Throwable>(), 15, HitEffect.smash));     // type not listed
        filtered.TakeHit(Hit(ball, 15, HitEffect.regular));                    // effect not listed
        Assert.Equal(50, filtered.health);
        // The hit's damage of 15 applies, not the filter's 10.
        filtered.TakeHit(Hit(ball, 15, HitEffect.smash));
        Assert.Equal(35, filtered.health);
        // Only the accepted hit is counted.
        Assert.Equal(1, filtered.hitsTaken);
        Assert.Same(ball, filtered.lastHit.attacker);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_hazard_hits_what_its_filters_list_once_a_second_and_an_ObjectHurt_only_when_fast()
    {
        Breakable crate = LoneCrate(new Vector3(1f, 0f, 0f), 0);
        var go = new GameObject("Saw");
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        PhysicsHazard saw = go.AddComponent<PhysicsHazard>();
        saw.operateIndependant = true;
        saw.hitFilters = new[] { Filter(ActorType.Breakable) };
        // Each hit also costs the saw damageOnCollision, 5, while the crate loses the filter's 10.
        saw.damageOnCollision = 5;
        var rockGo = new GameObject("Rock");
        rockGo.AddComponent<SphereCollider>();
        rockGo.AddComponent<Rigidbody>().useGravity = false;
        ObjectHurt rock = rockGo.AddComponent<ObjectHurt>();
        rock.operateIndependant = true;
        rock.hitFilters = new[] { Filter(ActorType.Breakable) };
        rock.hitFilters[0].forceVector = new Vector3(6f, 0f, 0f);            // x: the speed needed
        PlayerLoop.Frame();
        // Health is set after the first frame so the saw's count starts from a known value.
        saw.health = saw.defaultHealth;

        saw.AddContact(crate.gameObject, Vector3.right, Vector3.left, Vector3.zero);
        // The crate goes 50 - 10 = 40, and the saw drops 5 below its default.
        Assert.Equal(40, crate.health);
        Assert.Equal(195, saw.health);
        saw.AddContact(crate.gameObject, Vector3.right, Vector3.left, Vector3.zero);
        Assert.Equal(40, crate.health);                                        // within a second
        // Past the one-second gap, the next contact hurts again.
        PlayerLoop.RunFor(1.1f);
        saw.AddContact(crate.gameObject, Vector3.right, Vector3.left, Vector3.zero);
        Assert.Equal(30, crate.health);

        rockGo.GetComponent<Rigidbody>().velocity = new Vector3(2f, 0f, 0f);    // too slow
        rock.AddContact(crate.gameObject, Vector3.right, Vector3.left, Vector3.zero);
        Assert.Equal(30, crate.health);
        // 8 is over the 6 needed.
        rockGo.GetComponent<Rigidbody>().velocity = new Vector3(8f, 0f, 0f);    // fast, into the crate
        rock.AddContact(crate.gameObject, Vector3.right, Vector3.left, Vector3.zero);
        Assert.Equal(20, crate.health);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_fireball_arms_after_its_delay_hits_a_throwable_for_five_times_damage_and_goes_back_to_its_pool()
    {
        var pool = new List<Throwable>();
        Throwable barrel = Rock(new Vector3(0.5f, 0f, 0f), Vector3.zero, pool);
        barrel.gameObject.layer = 8;                                           // hitLayer holds Wall
        barrel.maxHealth = 100;
        barrel.health = 100;
        var go = new GameObject("Fireball");
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<Rigidbody>().useGravity = false;
        Fireball fire = go.AddComponent<Fireball>();
        fire.operateIndependant = true;
        fire.damage = 4;
        fire.hitSpeed = 3f;
        fire.ReturnToPool += pool.Add;
        fire.BuildSprite();
        // Deactivating hands the fireball to its pool, hence the single entry next.
        fire.SetActive(false);                                                 // setup: no effects
        Assert.Single(pool);
        PlayerLoop.Frame();
        fire.SetActive(true);
        // 0.1 s is still inside its arming delay.
        PlayerLoop.RunFor(0.1f);
        Assert.Equal(100, barrel.health);                                      // not armed yet

        // The second pool entry is the fireball coming back after its hit.
        Assert.True(PlayerLoop.RunUntil(() => pool.Count == 2, 60));
        // Five times 4 is 20, so 100 - 20 = 80.
        Assert.Equal(80, barrel.health);
        Assert.Equal(1, fire.hitsGiven);
        Assert.False(go.activeSelf);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_wrecking_ball_swings_on_its_joint_until_a_trigger_breaks_it_off_then_hurts_only_from_above()
    {
        Breakable crate = LoneCrate(new Vector3(3f, 0f, 0f), 0);
        Character guard = Attacker<Character>();
        var anchor = new GameObject("Anchor").AddComponent<Rigidbody>();
        anchor.isKinematic = true;
        var go = new GameObject("Ball");
        go.transform.parent = anchor.transform;
        go.AddComponent<SphereCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        // The joint holds the ball on the anchor until it is broken off.
        go.AddComponent<FixedJoint>().connectedBody = anchor;
        WreckingBall ball = go.AddComponent<WreckingBall>();
        ball.operateIndependant = true;
        ball.hitFilters = new[] { Filter(ActorType.Character) };
        ball.hitFilters[0].actorTypes.Add(ActorType.Breakable);
        // x 5 is the speed needed while on the joint: 2 falls short, 6 is enough.
        ball.hitFilters[0].forceVector = new Vector3(5f, 0f, 0f);
        Trigger cut = Add<Trigger>("Cut");
        cut.operateIndependant = true;
        ball.breakOffTriggers = new[] { cut };
        PlayerLoop.Frame();
        HitFilter f = ball.hitFilters[0];

        Assert.False(ball.jointBroken);
        go.GetComponent<Rigidbody>().velocity = new Vector3(2f, 0f, 0f);
        Assert.False(ball.ApplyHitTo(guard, f, Vector3.left, Vector3.zero));    // too slow on the joint
        go.GetComponent<Rigidbody>().velocity = new Vector3(6f, 0f, 0f);
        Assert.False(ball.ApplyHitTo(guard, f, Vector3.right, Vector3.zero));   // swinging away

        cut.Touch();
        PlayerLoop.Frame();
        Assert.True(ball.jointBroken);
        // Breaking off removes the joint and unparents the ball.
        Assert.Null(go.GetComponent<FixedJoint>());
        Assert.Null(go.transform.parent);
        Assert.False(ball.ApplyHitTo(guard, f, Vector3.left, Vector3.zero));    // loose: a side touch does nothing
        Assert.True(ball.ApplyHitTo(crate, f, Vector3.left, Vector3.zero));     // but a breakable is hit
        // 50 - 10, the filter's damage.
        Assert.Equal(40, crate.health);
    }
}
