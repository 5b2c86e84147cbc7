// Job 22, pickups and currency: a level holding a PickupManager whose pickup sets Level.Start caches,
// a PickupAction that spawns them when its trigger is touched, and the player collecting them.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

public class Job22PickupsTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this resets the static dialog pause and the
    /// save data before each one; the coin test relies on it when it expects a currency of 0 at the
    /// start.
    /// </summary>
    public Job22PickupsTests()
    {
        Level.dialogPaused = false;
        SaveManager.clearDictionary();
        SaveManager.init();
        SaveManager.ResetLevelTemps();
    }

    private static PickupSet Set(string name, Pickup prefab, int max)
    {
        return new PickupSet { name = name, prefab = prefab, maxAmount = max };
    }

    /// <summary>
    /// Makes a trigger named Chest and a PickupAction at the given position linked to it, and
    /// returns the trigger, since touching it is what starts the spawns.
    /// </summary>
    private static Trigger Spawner(Vector3 at, params PickupSpawn[] spawns)
    {
        Trigger trigger = Add<Trigger>("Chest");
        PickupAction action = Add<PickupAction>("Spawner");
        action.transform.position = at;
        Scenes.Link(action, trigger);
        action.pickupsSpawns.AddRange(spawns);
        return trigger;
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so pooled copies that have been put away or
    /// collected are not counted.
    /// </summary>
    private static int Active<T>() where T : Pickup { return Object.FindObjectsOfType<T>().Length; }

    [Fact]
    public void A_pickup_action_spawns_coins_at_the_player_who_collects_them()
    {
        CurrencyPickup coin = Prefab<CurrencyPickup>("Coin");
        // Three coins worth 5 each make the 15 expected after collection; the set holds 4 copies,
        // so 3 can be handed out.
        coin.currency = 5;
        Player player = Scenes.PickupLevel(Set("ComboCoin-Small", coin, 4));
        player.currencyCountText = Add<TMPro.TextMeshPro>("CoinText");
        currencyPickupAnimation hud = Add<currencyPickupAnimation>("CoinHud");
        hud.currencyBar = new GameObject("Bar");
        hud.currencyTextMesh = player.currencyCountText.gameObject;
        // A radius of 0 puts all three coins at the action's position, where the player collects
        // them within the few frames run.
        Trigger chest = Spawner(new Vector3(0f, 0.5f, 0f), new PickupSpawn { pickupName = "ComboCoin-Small", numToSpawn = 3, spawnRadius = 0f, useGravity = false });
        PlayerLoop.Run(2);
        Assert.Equal(0, Player.currency);
        Assert.Equal(0, Active<CurrencyPickup>());   // cached and put away by Level.Start

        chest.Touch();
        PlayerLoop.Run(5);
        Assert.Equal(15, Player.currency);
        Assert.Equal(15, SaveManager.levelCoins);
        Assert.Equal("15", player.currencyCountText.text);
        Assert.NotEqual(Vector3.one, hud.currencyTextMesh.transform.localScale);  // the HUD punches
        Assert.Equal(0, Active<CurrencyPickup>());   // all taken
        Assert.Empty(PlayerLoop.Errors);
    }

    // A gain far past the one-up threshold gives one life; a later small loss gives none.
    [Fact]
    public void A_big_coin_gain_gives_one_life_and_a_later_loss_none()
    {
        CurrencyPickup coin = Prefab<CurrencyPickup>("Coin");
        // One coin worth 2000 lifts the total far past the one-up threshold, yet the player gains
        // only a single life.
        coin.currency = 2000;
        Player player = Scenes.PickupLevel(Set("ComboCoin-Small", coin, 1));
        Trigger chest = Spawner(new Vector3(0f, 0.5f, 0f), new PickupSpawn { pickupName = "ComboCoin-Small", numToSpawn = 1, spawnRadius = 0f, useGravity = false });
        PlayerLoop.Run(2);
        int lives = player.lives;

        chest.Touch();
        PlayerLoop.Run(5);
        Assert.Equal(2000, Player.currency);
        Assert.Equal(lives + 1, player.lives);
        // Lowering the static total directly must not take away the life already given.
        Player.currency -= 10;
        Assert.Equal(lives + 1, player.lives);
    }

    [Fact]
    public void Breakdowns_take_the_largest_pickups_first_and_a_pool_hands_out_only_its_copies()
    {
        CurrencyPickup one = Prefab<CurrencyPickup>("C1"), five = Prefab<CurrencyPickup>("C5"), big = Prefab<CurrencyPickup>("C25");
        one.currency = 1; five.currency = 5; big.currency = 25;
        HealthPickup apple = Prefab<HealthPickup>("H10"), melon = Prefab<HealthPickup>("H50");
        melon.health = 50;
        PickupManager manager = Add<PickupManager>("PickupManager");
        // c1 has two copies and each other set one; the pool sizes bound AddPickupAt but not the
        // breakdowns.
        manager.pickupSets = new[] { Set("c1", one, 2), Set("c5", five, 1), Set("c25", big, 1), Set("h10", apple, 1), Set("h50", melon, 1) };
        // With includePrefab, the prefab itself serves as the c5 set's copy.
        manager.pickupSets[1].includePrefab = true;
        // Caching creates the copies, and clearing puts them all away, so each is free to be
        // handed out below.
        manager.CacheObjects();
        manager.ClearObjects();

        // The breakdown is greedy, largest value first: 37 = 1 × 25 + 2 × 5 + 2 × 1, and it asks
        // for two c5 although that set holds only one copy.
        PickupSetReturn[] coins = manager.GetCurrencyBreakdown(37);
        Assert.Equal(new[] { "c25", "c5", "c1" }, System.Array.ConvertAll(coins, r => r.pickupName));
        Assert.Equal(new[] { 1, 2, 2 }, System.Array.ConvertAll(coins, r => r.amountToSpawn));
        // For 75, one h50 covers 50, and the remaining 25 comes out as two h10.
        PickupSetReturn[] health = manager.GetHealthBreakdown(75);
        Assert.Equal(new[] { "h50", "h10" }, System.Array.ConvertAll(health, r => r.pickupName));
        Assert.Equal(new[] { 1, 2 }, System.Array.ConvertAll(health, r => r.amountToSpawn));

        Assert.NotNull(manager.AddPickupAt("c1", Vector3.zero));
        Assert.NotNull(manager.AddPickupAt("c1", Vector3.zero));
        // Both c1 copies are out, so a third request returns null.
        Assert.Null(manager.AddPickupAt("c1", Vector3.zero));      // both copies out
        Assert.Same(five, manager.AddPickupAt("c5", Vector3.up));   // the included prefab is the copy
        Assert.Null(manager.AddPickupAt("nothing", Vector3.zero));
    }

    [Fact]
    public void A_pickup_waits_out_pauses_then_blinks_and_goes_and_a_floating_one_holds_still()
    {
        CurrencyPickup coin = Prefab<CurrencyPickup>("Coin");
        Scenes.PickupLevel(Set("ComboCoin-Small", coin, 2));
        PlayerLoop.Run(2);
        // The two pickups differ only in the two flags; the checks tie them to a kinematic
        // rigidbody and to never fading.
        Pickup fading = PickupManager.instance.FloatingPickUps("ComboCoin-Small", new Vector3(8f, 1f, 0f), false, false, 1f);
        Pickup kept = PickupManager.instance.FloatingPickUps("ComboCoin-Small", new Vector3(-8f, 1f, 0f), true, true, 1f);
        Assert.True(kept.rigidbody.isKinematic);
        Assert.False(fading.rigidbody.isKinematic);

        // During a dialog pause the fading pickup neither blinks nor disappears, even over two
        // seconds.
        Level.dialogPaused = true;
        PlayerLoop.RunFor(2f);
        Assert.True(fading.gameObject.activeSelf);
        Assert.True(fading.GetComponent<MeshRenderer>().enabled);

        Level.dialogPaused = false;
        // After the pause it blinks, with the renderer off while the object is still active, and
        // then deactivates.
        bool blinked = PlayerLoop.RunUntil(() => !fading.GetComponent<MeshRenderer>().enabled, 90);
        Assert.True(blinked);
        Assert.True(fading.gameObject.activeSelf);
        Assert.True(PlayerLoop.RunUntil(() => !fading.gameObject.activeSelf, 90));
        PlayerLoop.RunFor(2f);
        Assert.True(kept.gameObject.activeSelf);                 // noDecay: never fades
        // The kinematic pickup stays exactly where it was placed.
        Assert.Equal(new Vector3(-8f, 1f, 0f), kept.transform.position);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Health_pickups_heal_five_times_their_value_and_save_the_fruit_but_not_for_a_dead_player()
    {
        HealthPickup fruit = Prefab<HealthPickup>("Fruit");
        // A health value of 10 heals 50, so health goes from 40 to 90.
        fruit.health = 10;
        // The fruit number is what gets saved to the fruits preference, here as "3".
        fruit.fruitNumber = 3;
        Player player = Scenes.PickupLevel(Set("HealthPickup-Medium", fruit, 2));
        PlayerLoop.Run(2);
        player.health = 40;

        TriggerByVolume reveal = Add<TriggerByVolume>("Reveal");   // the player stands in it
        reveal.GetComponent<BoxCollider>().isTrigger = true;
        // Only the player can trip the reveal volume, and the fruit spot spawns its fruit once it
        // triggers.
        reveal.validActorTypes = new[] { ActorType.Player };
        reveal.operateIndependant = true;
        var spot = Add<FruitPickup>("Fruit spot");
        spot.transform.position = new Vector3(0f, 0.5f, 0f);
        spot.fruit = FruitPickup.TypeOfFruit.medium;
        spot.useTriggerToSpawn = true;
        spot.triggerToSpawn = reveal;
        PlayerLoop.Run(4);
        Assert.Equal(90, player.health);
        Assert.Equal(1, SaveManager.grub);
        Assert.Equal("3", SteamPlayerPrefs.GetString("fruits", ""));   // the fruit saved
        Assert.Equal(0, Active<HealthPickup>());

        // At 0 health the player does not collect the pickup, so it stays active.
        player.health = 0;
        PickupManager.instance.AddPickupAt("HealthPickup-Medium", new Vector3(0f, 0.5f, 0f));
        PlayerLoop.Run(3);
        Assert.Equal(0, player.health);
        Assert.Equal(1, Active<HealthPickup>());                // stays for later
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_spawn_entry_waits_its_delay_spaces_its_spawns_and_is_refilled_only_by_a_reset()
    {
        CurrencyPickup coin = Prefab<CurrencyPickup>("Coin");
        Scenes.PickupLevel(Set("ComboCoin-Small", coin, 6));
        // A 0.5-second delay, then spawns 0.5 seconds apart: one coin at 0.5 s and the second at
        // 1.0 s, which the checks at 0.4, 0.6, 0.9 and 1.2 s follow; the coins stay uncollected so
        // they can be counted.
        Trigger chest = Spawner(new Vector3(10f, 1f, 0f), new PickupSpawn { pickupName = "ComboCoin-Small", numToSpawn = 2, delay = 0.5f, timeBetweenSpawns = 0.5f, useGravity = false });
        PickupAction action = Object.FindObjectOfType<PickupAction>();
        PlayerLoop.Run(2);

        chest.Touch();
        PlayerLoop.RunFor(0.4f);
        Assert.Equal(0, Active<CurrencyPickup>());
        PlayerLoop.RunFor(0.2f);
        Assert.Equal(1, Active<CurrencyPickup>());
        PlayerLoop.RunFor(0.3f);
        Assert.Equal(1, Active<CurrencyPickup>());
        PlayerLoop.RunFor(0.3f);
        Assert.Equal(2, Active<CurrencyPickup>());
        PlayerLoop.RunFor(1f);
        // numToSpawn is 2, so after the second coin this entry is spent.
        Assert.Equal(2, Active<CurrencyPickup>());               // used up

        // A second touch spawns nothing, since the entry is still spent.
        chest.Touch();
        PlayerLoop.RunFor(1.2f);
        Assert.Equal(2, Active<CurrencyPickup>());               // still empty
        // DoReset refills the entry, so the next touch adds two more coins, 4 active out of the
        // set's 6.
        action.DoReset();
        chest.Touch();
        PlayerLoop.RunFor(1.2f);
        Assert.Equal(4, Active<CurrencyPickup>());
        Assert.Empty(PlayerLoop.Errors);
    }
}
