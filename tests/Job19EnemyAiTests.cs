// Job 19, enemy AI and path finding: an enemy in a level seeks the player, runs to them and
// attacks; enemies react to a stimulus a trigger broadcasts; the path manager's A* search over node connections and the region links.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class Job19EnemyAiTests : GameTest
{
    [Fact]
    public void Enemy_seeks_the_player_runs_to_them_and_attacks()
    {
        Player player = Scenes.EnemyLevel();
        // The player at -3 and the enemy at 3 are 6 apart.
        player.transform.position = new Vector3(-3f, 0.5f, 0f);
        Enemy enemy = Scenes.BuildEnemy(new Vector3(3f, 0.5f, 0f));
        var seek = enemy.gameObject.AddComponent<SeekTargetComponent>();
        // Seeking has priority 1 and attacking has priority 2.
        seek.priority = 1;
        seek.targets = new List<PhysicsActor>();
        seek.startSeekingRange = 10f;
        seek.defaultSeekLayers = 1 << 12;
        // Only layer 12 is sought, and walls block it.
        seek.blockingLayers = 1 << LayerMask.NameToLayer("Wall");
        var attack = enemy.gameObject.AddComponent<AttackTargetComponent>();
        attack.priority = 2;
        attack.targets = new Actor[0];
        // With closeRange at 0 and farRange at 1.5, the enemy attacks once it is within 1.5 of the
        // player.
        attack.farRange = 1.5f;
        attack.closeRange = 0f;
        attack.charStates = new[] { CharState.attack };

        // Three frames are enough for the enemy to take up seeking and turn left toward the
        // player.
        PlayerLoop.Run(3);
        Assert.Equal((int)GoalState.seekTarget, enemy.currentGoalState);
        Assert.Equal(CharFacing.left, enemy.facing);

        bool attacked = PlayerLoop.RunUntil(() => enemy.currentStateMask == (int)CharState.attack, 600);
        Assert.True(attacked);
        Assert.Equal((int)GoalState.attackTarget, enemy.currentGoalState);
        Assert.Equal("Attack", enemy.transform.Find("Animator").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
        // The enemy ended up on the player's right, no more than 1.6 away, so it ran in to attack
        // range.
        Assert.InRange(enemy.transform.position.x - player.transform.position.x, 0f, 1.6f);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_broadcast_sound_makes_the_idle_enemy_in_range_that_hears_react_once()
    {
        Player player = Scenes.EnemyLevel();
        // The player starts at -12, outside the noise volume at -8, so nothing is broadcast at
        // first.
        player.transform.position = new Vector3(-12f, 0.5f, 0f);
        new GameObject("AiManager").AddComponent<AiManager>();
        // hears is at 3 and hears audio, far is at 12 and hears audio, and sees is at -3 and
        // reacts only to visual stimuli.
        Enemy hears = Listener(3f, StimulusType.audio);
        Enemy far = Listener(12f, StimulusType.audio);
        Enemy sees = Listener(-3f, StimulusType.visual);
        TriggerByVolume volume = Scenes.Add<TriggerByVolume>("Noise");
        volume.transform.position = new Vector3(-8f, 0.5f, 0f);
        volume.GetComponent<BoxCollider>().isTrigger = true;
        volume.validActorTypes = new[] { ActorType.Player };
        var broadcast = Scenes.Link(Scenes.Add<BroadcastStimuliAction>("Broadcast"), volume);
        broadcast.stimuliTypes.Add(StimulusType.audio);
        // At most one broadcast, however long the player stays in the volume.
        broadcast.maxBroadcasts = 1;
        // One location at the origin. The test expects the enemy at 3 to react and the one at 12
        // not to.
        broadcast.locations.Add(new Vector4(0f, 0f, 0f, 5f));

        var reacted = new List<Enemy>();
        int reactions = 0;
        bool wasReacting = false;
        // Records every enemy that enters its reaction state and counts each time hears starts
        // reacting. It returns false so the run always goes its full length.
        System.Func<bool> watch = () =>
        {
            foreach (Enemy e in new[] { hears, far, sees })
                if (e.currentStateMask == (int)CharState.reaction && !reacted.Contains(e)) reacted.Add(e);
            bool reacting = hears.currentStateMask == (int)CharState.reaction;
            if (reacting && !wasReacting) reactions++;
            wasReacting = reacting;
            return false;
        };
        PlayerLoop.RunUntil(watch, 60);
        // With the player outside the volume, no enemy reacts.
        Assert.Empty(reacted);
        Assert.Equal((int)GoalState.idle, hears.currentGoalState);

        // Placing the player inside the volume triggers the broadcast.
        player.transform.position = new Vector3(-8f, 0.5f, 0f);
        PlayerLoop.RunUntil(watch, 240);
        Assert.Equal(new[] { hears }, reacted);
        // Exactly one reaction, matching maxBroadcasts of 1.
        Assert.Equal(1, reactions);
        Assert.Equal("Idle", hears.transform.Find("Animator").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
        Assert.Equal((int)GoalState.idle, hears.currentGoalState);
        // After reacting, the enemy is back to idle and still where it started.
        Assert.Equal(3f, hears.transform.position.x, 1);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static Enemy Listener(float x, StimulusType hearing)
    {
        Enemy enemy = Scenes.BuildEnemy(new Vector3(x, 0.5f, 0f));
        enemy.gameObject.AddComponent<IdleComponent>();
        // A React ability at priority 15 that accepts only the one stimulus type passed in.
        Scenes.AddAbility<ReactionComponent>(enemy.gameObject, "React", 15).validStimuliTypes = new[] { hearing };
        return enemy;
    }

    [Fact]
    public void Enemy_attacks_only_when_its_goal_queues_it_with_the_player_between_the_ranges()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(-3f, 0.5f, 0f);
        Enemy enemy = Scenes.BuildEnemy(new Vector3(3f, 0.5f, 0f));
        enemy.gameObject.AddComponent<IdleComponent>();
        var attack = enemy.gameObject.AddComponent<AttackTargetComponent>();
        attack.priority = 2;
        attack.targets = new Actor[0];
        attack.farRange = 4f;
        // The player must be farther than 1 and no farther than 4 for the attack.
        attack.closeRange = 1f;
        attack.charStates = new[] { CharState.attack };

        // 6 apart, past farRange: the attack ability is there and valid, but nothing queues it.
        PlayerLoop.RunFor(2f);
        Assert.Equal((int)GoalState.idle, enemy.currentGoalState);
        Assert.NotEqual((int)CharState.attack, enemy.currentStateMask);
        // The attack ability is valid even while idle; only the distance keeps it from being
        // queued.
        Assert.True(Masks.MaskContainsAny(enemy.abilValidMask, CharState.attack));

        // 2.5 apart, between closeRange 1 and farRange 4.
        player.transform.position = new Vector3(enemy.transform.position.x - 2.5f, 0.5f, 0f);
        Assert.True(PlayerLoop.RunUntil(() => enemy.currentStateMask == (int)CharState.attack, 120));
        Assert.Equal((int)GoalState.attackTarget, enemy.currentGoalState);
        Assert.Equal(CharFacing.left, enemy.facing);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A retreat runs under its own goal state, which a higher goal (ClearObject) reads.
    [Fact]
    public void Enemy_near_the_player_retreats_away_under_the_retreat_goal_state()
    {
        Player player = Scenes.EnemyLevel();
        player.transform.position = new Vector3(-1f, 0.5f, 0f);
        Enemy enemy = Scenes.BuildEnemy(new Vector3(1f, 0.5f, 0f));
        var retreat = enemy.gameObject.AddComponent<RetreatComponent>();
        retreat.priority = 1;
        // A minimum and maximum of 3 give a fixed retreat distance.
        retreat.minRetreatDistance = retreat.maxRetreatDistance = 3f;
        enemy.gameObject.AddComponent<ClearObjectComponent>().priority = 2;

        // Waits until some goal is taken up, then checks that it is the retreat.
        Assert.True(PlayerLoop.RunUntil(() => enemy.currentGoalState != 0, 60));
        Assert.Equal((int)GoalState.retreat, enemy.currentGoalState);
        // The enemy faces right, away from the player at -1.
        Assert.Equal(CharFacing.right, enemy.facing);
        PlayerLoop.RunFor(1.5f);
        // Starting at 1 and retreating 3 puts the enemy near 4, inside the 3.5 to 6 window.
        Assert.InRange(enemy.transform.position.x, 3.5f, 6f);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Patrolling_enemy_turns_at_each_end_node_it_touches()
    {
        Player player = Scenes.EnemyLevel();
        // The player is far to the left, so the patrol runs undisturbed.
        player.transform.position = new Vector3(-15f, 0.5f, 0f);
        PathNode west = Node("west", -4f, 0.5f), east = Node("east", 4f, 0.5f);
        // Linking both ways lets the patrol run the leg in either direction.
        Link(west, east, CharState.run);
        Link(east, west, CharState.run);
        new GameObject("paths").AddComponent<PathManager>();
        // At x 1, the enemy is 3 from east and 5 from west.
        Enemy enemy = Scenes.BuildEnemy(new Vector3(1f, 0.5f, 0f));
        var patrol = enemy.gameObject.AddComponent<PatrolPathComponent>();
        patrol.startNode = west;
        patrol.endNode = east;
        patrol.pauseCharStates = new CharState[0];

        PlayerLoop.Run(3);
        Assert.Equal((int)GoalState.patrolPath, enemy.currentGoalState);
        Assert.Equal(CharFacing.left, enemy.facing);    // nearer the east end: the east-to-west leg

        var turns = new List<string>();
        CharFacing last = enemy.facing;
        float minX = float.MaxValue, maxX = float.MinValue;
        // Tracks the x range and records the node the enemy is on at each turn, stopping after
        // three turns or 2400 frames.
        PlayerLoop.RunUntil(() =>
        {
            minX = Mathf.Min(minX, enemy.transform.position.x);
            maxX = Mathf.Max(maxX, enemy.transform.position.x);
            if (enemy.facing != last)
            {
                turns.Add(enemy.currentNode == null ? "none" : enemy.currentNode.name);
                last = enemy.facing;
            }
            return turns.Count == 3;
        }, 2400);

        Assert.Equal(new[] { "west", "east", "west" }, turns);
        // Each end of the patrol lies within 1.5 of its node.
        Assert.InRange(minX, -5.5f, -3f);
        Assert.InRange(maxX, 3f, 5.5f);
        Assert.Equal((int)GoalState.patrolPath, enemy.currentGoalState);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Path_finding_takes_the_shortest_active_route_and_gives_null_when_unreachable()
    {
        // a(0,0) - b(5,0) - d(10,0) is 10 long; a - c(5,4) - d is about 12.8; e is cut off.
        PathNode a = Node("a", 0, 0), b = Node("b", 5, 0), c = Node("c", 5, 4), d = Node("d", 10, 0), e = Node("e", 20, 0);
        Link(a, b, CharState.run); Link(b, d, CharState.run);
        Link(a, c, CharState.run); Link(c, d, CharState.jump);
        // The link from e to a has no way back, so e can reach a but a cannot reach e.
        Link(e, a, CharState.run);                  // one way: e reaches a, a never reaches e
        Trigger gate = new GameObject("gate").AddComponent<Trigger>();
        // b has a single link, to d, so this gate controls b -> d.
        b.connections[0].deActivatingTriggers.Add(gate);
        new GameObject("paths").AddComponent<PathManager>();
        // One frame lets the path manager set itself up before the searches.
        PlayerLoop.Frame();

        // a-b-d is 5 + 5 = 10, shorter than a-c-d at about 2 × 6.4 = 12.8.
        Assert.Equal(new[] { "a", "b", "d" }, Route(PathManager.FindPath(a, d)));
        // A path from a node to itself is an empty list.
        Assert.Empty(PathManager.FindPath(a, a));
        // An unreachable goal gives null, not an empty list.
        Assert.Null(PathManager.FindPath(a, e));
        // The one-way link serves the trip e -> a -> b.
        Assert.Equal(new[] { "e", "a", "b" }, Route(PathManager.FindPath(e, b)));

        // The gate closes b -> d, so the route goes over c, and the reset opens it again.
        gate.Touch();
        List<PathNodeConnection> around = PathManager.FindPath(a, d);
        Assert.Equal(new[] { "a", "c", "d" }, Route(around));
        // around[1] is the link from c to d, which was made with the jump state.
        Assert.Equal((int)CharState.jump, around[1].stateMask);
        // The reset reopens b -> d, so the shorter route returns.
        PathManager.Reset();
        Assert.Equal(new[] { "a", "b", "d" }, Route(PathManager.FindPath(a, d)));

        // From (6, 1), b is about 1.41 away, c about 3.16 and d about 4.12.
        Assert.Same(b, PathManager.ClosestNodeToPoint(new Vector3(6f, 1f, 0f)));
        List<PathNodeConnection> back = PathManager.ReversePath(PathManager.FindPath(a, d));
        // Reversing the path gives the same nodes from d back to a.
        Assert.Equal(new[] { "d", "b", "a" }, Route(back));
    }

    [Fact]
    public void Regions_are_connected_only_along_active_links()
    {
        PathRegion left = Region("left", 0f), right = Region("right", 10f), far = Region("far", 30f);
        // Left links only to right, and right links nowhere. far has no links set.
        left.connections = new[] { new PathRegionConnection { toRegion = right } };
        right.connections = new PathRegionConnection[0];
        new GameObject("paths").AddComponent<PathManager>();
        PlayerLoop.Frame();

        var inLeft = new Vector3(1f, 0f, 0f);
        var inRight = new Vector3(11f, 0f, 0f);
        // Two points in the same region count as connected.
        Assert.True(PathManager.PointsInConnectedRegion(inLeft, new Vector3(-1f, 0f, 0f)));
        Assert.True(PathManager.PointsInConnectedRegion(inLeft, inRight));
        // Right has no link back to left.
        Assert.False(PathManager.PointsInConnectedRegion(inRight, inLeft));   // links are one way
        // A point in far, which left does not link to.
        Assert.False(PathManager.PointsInConnectedRegion(inLeft, new Vector3(30f, 0f, 0f)));
        // A point at 50 is in none of the regions.
        Assert.False(PathManager.PointsInConnectedRegion(inLeft, new Vector3(50f, 0f, 0f)));
        // Switching off the only link separates left from right.
        left.connections[0].active = false;
        Assert.False(PathManager.PointsInConnectedRegion(inLeft, inRight));
        // The region is identified by its uuid.
        Assert.Equal(far.uuid, PathManager.GetRegionFromPoint(new Vector3(31f, 1f, 0f)));
    }

    private static string[] Route(List<PathNodeConnection> path)
    {
        var names = new List<string>();
        // The route starts with the first link's source node and then adds each link's target, so
        // an empty path gives an empty array.
        if (path.Count > 0) names.Add(path[0].fromNode.name);
        foreach (PathNodeConnection c in path) names.Add(c.toNode.name);
        return names.ToArray();
    }

    private static PathNode Node(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<PathNode>();
    }

    private static void Link(PathNode from, PathNode to, CharState state)
    {
        var c = new PathNodeConnection { toNode = to };
        // A link carries the states it is travelled in, such as the jump on c -> d.
        c.states.Add(state);
        from.connections.Add(c);
    }

    private static PathRegion Region(string name, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0f, 0f);
        PathRegion r = go.AddComponent<PathRegion>();
        // Every region uses the same size, centered on a different x.
        r.size = new Vector3(8f, 4f, 2f);
        return r;
    }
}
