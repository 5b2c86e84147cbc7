// Job 20, spawning and training mode: a spawn point pools copies of its enemy prefab, spawns one
// when the level starts, respawns a killed one while spawns remain, and training mode's saved
// choice decides which spawn point is on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Three of the four tests end by checking that PlayerLoop.Errors stayed empty; the training-mode
/// test checks the saved choice and the spawn points' on flags instead.
/// </summary>
public class Job20SpawningTests : GameTest
{
    /// <summary>
    /// The first spawn and one respawn both come back as the same pooled Enemy object, reactivated
    /// rather than newly instantiated, so the test keeps one reference throughout.
    /// </summary>
    [Fact]
    public void Spawn_point_spawns_at_level_start_and_respawns_a_killed_enemy_once()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(-15f, 0.5f, 0f);
        SpawnPoint point = SpawnPointAt(new Vector3(5f, 0.5f, 0f));
        // Two spawns: the level-start spawn uses the first and the respawn after the first kill
        // uses the second, so the second kill leaves none.
        point.maxSpawns = 2;
        int finalDespawns = 0;
        // Counts OnFinalDespawn; it must stay 0 after the first death and reach 1 only once the
        // last spawn is spent.
        point.OnFinalDespawn += () => finalDespawns++;

        // Three frames are enough for the level to start and for the point to put out its single
        // copy (maxObjects is 1 in SpawnPointAt).
        PlayerLoop.Run(3);
        Enemy enemy = Object.FindObjectOfType<Enemy>();
        Assert.NotNull(enemy);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        // The copy appears exactly at the point's position, (5, 0.5, 0).
        Assert.Equal(new Vector3(5f, 0.5f, 0f), enemy.transform.position);
        Assert.Equal(CharFacing.left, enemy.facing);     // the point's spawnFacing

        // 100 damage is well above the 30 health checked after the respawn, so one hit kills.
        enemy.TakeHit(new HitInfo { attacker = player, victim = enemy, damage = 100 });
        // RunUntil steps frames until the condition holds, up to the 300-frame cap, and its result
        // says whether it held in time.
        Assert.True(PlayerLoop.RunUntil(() => !enemy.gameObject.activeSelf, 300));
        // The dead copy is moved to x = 0 so the check below shows that a respawn puts it back at
        // the point's x = 5 rather than leaving it where it died.
        enemy.transform.position = new Vector3(0f, 0.5f, 0f);
        // This wait covers the 1-second respawnTime set in SpawnPointAt.
        Assert.True(PlayerLoop.RunUntil(() => enemy.gameObject.activeSelf, 300));
        // A respawn restores full health rather than keeping the 0 it died with.
        Assert.Equal(30, enemy.health);
        Assert.Equal(5f, enemy.transform.position.x, 2);
        Assert.Equal(0, finalDespawns);

        // The second death spends the last spawn: nothing comes back and the point reports it.
        enemy.TakeHit(new HitInfo { attacker = player, victim = enemy, damage = 100 });
        Assert.True(PlayerLoop.RunUntil(() => !enemy.gameObject.activeSelf, 300));
        // Three seconds is three times respawnTime, so a respawn, if any were left, would have
        // happened by now.
        PlayerLoop.RunFor(3f);
        // FindObjectsOfType skips inactive objects, so the pooled copy, still held inactive, does
        // not count.
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(1, finalDespawns);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// A point with on = false spawns nothing, and once the action switches it on it still waits
    /// while a collider fills its check area.
    /// </summary>
    [Fact]
    public void A_switched_off_point_or_a_blocked_area_holds_the_spawn()
    {
        Scenes.EnemyLevel().transform.position = new Vector3(-15f, 0.5f, 0f);
        SpawnPoint point = SpawnPointAt(new Vector3(5f, 0.5f, 0f));
        point.on = false;
        var blocker = new GameObject("crate");
        blocker.transform.position = new Vector3(5f, 0.5f, 0f);
        blocker.AddComponent<BoxCollider>();
        // checkLayers is a layer mask; 1 sets bit 0 only, the Default layer that new GameObjects
        // get.
        point.checkLayers = 1;                    // Default, the crate's layer

        Trigger go = new GameObject("go").AddComponent<Trigger>();
        var action = new GameObject("action").AddComponent<SpawnPointAction>();
        // With modifyOnStatus and isOn true, touching the linked trigger is expected to set on for
        // every point in spawns.
        Scenes.Link(action, go);
        action.modifyOnStatus = true;
        action.isOn = true;
        action.spawns.Add(point);

        // Thirty frames with the point off, so the point has had time to spawn and has not.
        PlayerLoop.Run(30);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        go.Touch();
        PlayerLoop.Run(30);
        Assert.True(point.on);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());   // the crate fills the area
        // Object.Destroy takes effect at the end of the frame, which is why a few frames run
        // before the enemy is counted.
        Object.Destroy(blocker);
        PlayerLoop.Run(3);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// Of two spawned enemies, only the one standing inside the zone's collider is sent back when
    /// the room trigger goes from touched to untouched.
    /// </summary>
    [Fact]
    public void Despawn_zone_returns_the_enemies_inside_it_to_their_point_when_its_trigger_goes_off()
    {
        Scenes.EnemyLevel().transform.position = new Vector3(-15f, 0.5f, 0f);
        // The box centred at x = 5 with width 4 spans x 3 to 7, so this point is inside and the
        // one at x = -5 is outside.
        SpawnPoint inside = SpawnPointAt(new Vector3(5f, 0.5f, 0f));
        SpawnPoint outside = SpawnPointAt(new Vector3(-5f, 0.5f, 0f));
        Trigger room = new GameObject("room").AddComponent<Trigger>();
        var zoneGo = new GameObject("zone");
        zoneGo.SetActive(false);                  // filled in before its Awake, as a scene is
        zoneGo.transform.position = new Vector3(5f, 1f, 0f);
        // The box spans y -0.5 to 2.5 around its centre at y = 1, so it covers an enemy standing
        // at y = 0.5.
        zoneGo.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 2f);
        var zone = zoneGo.AddComponent<DeSpawnAction>();
        zone.triggers.Add(room);
        // Only Enemy actors are despawned; the player at x = -15 is outside the box anyway.
        zone.validActorTypes.Add(ActorType.Enemy);
        zoneGo.SetActive(true);

        PlayerLoop.Run(10);
        Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Length);
        room.Touch();
        PlayerLoop.Frame();
        Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Length);   // only going off despawns
        // UnTouch makes the trigger go off, and one frame later the enemy inside the zone is
        // inactive.
        room.UnTouch();
        PlayerLoop.Frame();
        Enemy left = Assert.Single(Object.FindObjectsOfType<Enemy>());
        // The enemy left active belongs to the point outside the zone.
        Assert.Same(outside, left.spawnPoint);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// The axis value picks the side; each case expects the matching attackMode value and spawn
    /// point.
    /// </summary>
    [Theory]
    [InlineData(-1f, true)]   // left on the button: attack mode, the fighting enemy
    [InlineData(1f, false)]   // right: the training dummy
    public void Training_choice_saved_by_the_button_switches_on_one_spawn_point(float axis, bool attack)
    {
        // The training menu: the GUI manager starts its button; the menu highlights it.
        new GameObject("GUIManager").AddComponent<GUIManager>().operateSolo = true;
        var go = new GameObject("TrainingEnemyButton");
        go.AddComponent<tk2dSprite>();
        var button = go.AddComponent<TrainingEnemyButton>();
        button.highlightOn = new GameObject("on");
        button.highlightOff = new GameObject("off");
        button.arrowLeft = new GameObject("left");
        button.arrowRight = new GameObject("right");
        // The saved enemy type matches the first SpawnTrigger entry below, so only that entry's
        // points can be switched.
        SteamPlayerPrefs.SetString("enemyType", "RedPutty");
        // One frame runs the button's and the GUI manager's start-up before SetHighlight is called
        // by hand.
        PlayerLoop.Frame();
        button.SetHighlight();
        Input.SetAxis("Xbox_Axis_LAHorizontal", axis);
        // Two frames let the button read the axis and save the choice.
        PlayerLoop.Run(2);
        // The default of -1 makes a missing key fail instead of passing as 0.
        Assert.Equal(attack ? 1 : 0, SteamPlayerPrefs.GetInt("attackMode", -1));
        Assert.Equal(attack, button.highlightOn.activeSelf);

        // Back in the training level, the action reads the saved choice.
        SpawnPoint fighter = new GameObject("fighter").AddComponent<SpawnPoint>();
        SpawnPoint dummy = new GameObject("dummy").AddComponent<SpawnPoint>();
        SpawnPoint other = new GameObject("other").AddComponent<SpawnPoint>();
        // All three start off, so any point found on afterwards was switched by the action.
        fighter.on = dummy.on = other.on = false;
        var training = new GameObject("training").AddComponent<TrainingSpawnAction>();
        training.enemies.Add(new TrainingSpawnAction.SpawnTrigger { enemyName = "RedPutty", activeSP = fighter, dummySP = dummy });
        // This entry's name does not match the saved type, so the point it holds must stay off in
        // both cases.
        training.enemies.Add(new TrainingSpawnAction.SpawnTrigger { enemyName = "YellowPutty", activeSP = other, dummySP = other });
        // OnStart runs before TakeAction, as it would in the level; TakeAction is given no
        // trigger.
        training.OnStart();
        training.TakeAction(null);
        Assert.Equal(attack, fighter.on);
        Assert.Equal(!attack, dummy.on);
        Assert.False(other.on);
    }

    /// <summary>
    /// Each call builds its own enemy prefab, so each point pools copies of a separate prefab.
    /// </summary>
    private static SpawnPoint SpawnPointAt(Vector3 at)
    {
        Enemy prefab = Scenes.BuildEnemy(Vector3.zero, prefab: true);
        var go = new GameObject("SpawnPoint");
        go.transform.position = at;
        SpawnPoint point = go.AddComponent<SpawnPoint>();
        point.objectPrefab = prefab.gameObject;
        // One live copy at a time, which is why the tests expect a single enemy per point.
        point.maxObjects = 1;
        point.respawnTime = 1f;
        point.spawnFacing = CharFacing.left;
        // An empty trigger list, so the point's own triggers play no part in these tests.
        point.triggers = new List<Trigger>();
        point.checkArea = new Vector4(0f, 0f, 0f, 0.4f);   // clear of the floor
        return point;
    }
}
