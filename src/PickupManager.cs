using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles pickup creation.
/// </summary>
public class PickupManager : MonoBehaviour, ICacheable {

	#region Members

	/// <summary>
	/// A reference to the current pickup manager.
	/// </summary>
	public static PickupManager instance;

	/// <summary>
	/// An array of pickup sets.
	/// </summary>
	public PickupSet[] pickupSets;

	/// <summary>
	/// The dictionary of pickup sets.
	/// </summary>
	[System.NonSerialized]
	protected Dictionary<string, List<Pickup>> pickups = new Dictionary<string, List<Pickup>>();

	/// <summary>
	/// A list of currency pickups.
	/// </summary>
	protected List<CurrencyPickup> currencyPickups = new List<CurrencyPickup>();

	/// <summary>
	/// Compares currency pickups.
	/// </summary>
	protected CurrencyPikcupComparer currencyComparer = new CurrencyPikcupComparer();

	/// <summary>
	/// A list of health pickups.
	/// </summary>
	protected List<HealthPickup> healthPickups = new List<HealthPickup>();

	/// <summary>
	/// Compares health pickups.
	/// </summary>
	protected HealthPickupComparer healthComparer = new HealthPickupComparer();

	/// <summary>
	/// The private unique ID.
	/// </summary>
	protected int _uuid;

	#endregion

	#region Properties

	/// <summary>
	/// Gets the caching order priority.
	/// </summary>
	public int orderPriority {
		// Caching order priority is a fixed 200.
		get {return 200;}
	}

	/// <summary>
	/// Gets the unique ID.
	/// </summary>
	public int uuid {
        get {return _uuid;}
    }

	#endregion

	#region Methods

	/// <summary>
	/// On awake, set the static reference to the first found.
	/// </summary>
	void Awake() {

        // Takes the first PickupManager found in the scene, which need not be this component.
        instance = FindObjectOfType(typeof(PickupManager)) as PickupManager;

	}

	/// <summary>
	/// Caches new pickups and stores them in the dictionary.
	/// </summary>
	public void CacheObjects() {

		if(pickupSets != null) {
			foreach(PickupSet pSet in pickupSets) {
				//Pre-sort health and currency pickups
				if(pSet.prefab is CurrencyPickup) {
					currencyPickups.Add(pSet.prefab as CurrencyPickup);
				} else if(pSet.prefab is HealthPickup) {
					healthPickups.Add(pSet.prefab as HealthPickup);
				}

				string name = pSet.name;
				pSet.prefab.pickupName = name;
				// Dictionary.Add throws on a repeated key, so pickup set names must be unique.
				pickups.Add(name, new List<Pickup>());
				//If we're including the prefab, add it first
				if(pSet.includePrefab) {
					// The prefab itself becomes element 0 and counts toward maxAmount: maxAmount 3
					// with includePrefab gives the prefab plus two clones.
					pickups[name].Add(pSet.prefab);
					pickups[name][0].Init();
				}
				//Cache the rest
				for(int i = 0; i < pSet.maxAmount; i++) {
					//If we cloned the prefab, don't add another
					if(pSet.includePrefab && i == 0)
						continue;
					pickups[name].Add(Instantiate(pSet.prefab, Vector3.zero, Quaternion.identity) as Pickup);

					// Index i matches the list position either way, since element 0 is the prefab
					// or the list started empty. Names come out like "Coin - 7 - 2".
					pickups[name][i].name += " - " + uuid + " - " + i;
					pickups[name][i].Init();
					pickups[name][i].transform.parent = transform;
				}
				if(pSet.includePrefab) {
					pSet.prefab.name += " - " + uuid + " - 0";
				}
			}
		}

		//Sort pickups for dropping
		currencyPickups.Sort(currencyComparer);
		healthPickups.Sort(healthComparer);
	}

	/// <summary>
	/// Deactivates all pickups.
	/// </summary>
	public void ClearObjects() {
		// Pickups are only deactivated here and remain in the pools.
		foreach (string key in pickups.Keys) {
			foreach(Pickup item in pickups[key]) {
				item.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sets the unique ID.
	/// </summary>
	public void SetID(int id) {
        _uuid = id;
	}

	/// <summary>
	/// Adds a pickup at the specified position.
	/// </summary>
	/// <returns>The pickup added.</returns>
	/// <param name="name">The pickup's name.</param>
	/// <param name="position">The position to add the pickup at.</param>
	public Pickup AddPickupAt(string name, Vector3 position) {

		if(!pickups.ContainsKey(name)) {
			Debug.LogWarning("Pickup named " + name + " is not listed, cannot add pickup!");
			return null;
		}

        // The first inactive pooled pickup is reused. When all are in use the call returns null
        // and no new instance is made.
        foreach (Pickup pickup in pickups[name]) {
			if (!pickup.gameObject.activeInHierarchy) {
				//Move it to the new position
				pickup.transform.position = position;
				pickup.transform.rotation = Quaternion.identity;
				//Activate the pickup
				pickup.SetActive(true);
				return pickup;
			}
		}
		return null;
	}

	public Pickup FloatingPickUps(string name, Vector3 position, bool floating, bool noDecay, float decayTime)
	{
		if (!pickups.ContainsKey(name))
		{
			Debug.LogWarning("Pickup named " + name + " is not listed, cannot add pickup!");
			return null;
		}

		foreach (Pickup pickup in pickups[name])
		{
			if (!pickup.gameObject.activeInHierarchy)
			{
				//Move it to the new position
				pickup.transform.position = position;
				pickup.transform.rotation = Quaternion.identity;
				//Activate the pickup
				pickup.SetActive(true, floating, noDecay, decayTime);
				return pickup;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets a breakdown of spawning pickups breakdown within a total currency amount.
	/// </summary>
	/// <returns>The currency breakdown.</returns>
	/// <param name="totalAmount">The total amount specified.</param>
	public PickupSetReturn[] GetCurrencyBreakdown(int totalAmount) {

		// Greedy split in list order: with values 10 then 1, a total of 23 gives 2 and 3. A
		// remainder smaller than the last value is dropped. Each value must be positive or the
		// loop never ends.
		int tempAmount = totalAmount;
		// Elements are filled in without construction, which only works because PickupSetReturn is
		// a struct.
		PickupSetReturn[] returnArray = new PickupSetReturn[currencyPickups.Count];

		for(int i = 0; i < currencyPickups.Count; i++) {
			returnArray[i].pickupName = currencyPickups[i].pickupName;
			returnArray[i].amountToSpawn = 0;
			while(tempAmount >= currencyPickups[i].currency) {
				returnArray[i].amountToSpawn++;
				tempAmount -= currencyPickups[i].currency;
			}
		}

		return returnArray;
	}

	/// <summary>
	/// Gets a breakdown of spawning pickups breakdown within a total health amount.
	/// </summary>
	/// <returns>The health breakdown.</returns>
	/// <param name="totalAmount">The total health amount specified.</param>
	public PickupSetReturn[] GetHealthBreakdown(int totalAmount) {

		// Same greedy split as currency: with health values 20 then 5, a total of 47 gives 2 and
		// 1, and 2 is dropped.
		int tempAmount = totalAmount;
		PickupSetReturn[] returnArray = new PickupSetReturn[healthPickups.Count];

		for(int i = 0; i < healthPickups.Count; i++) {
			returnArray[i].pickupName = healthPickups[i].pickupName;
			returnArray[i].amountToSpawn = 0;
			while(tempAmount >= healthPickups[i].health) {
				returnArray[i].amountToSpawn++;
				tempAmount -= healthPickups[i].health;
			}
		}

		return returnArray;
	}

	/// <summary>
	/// On draw, draw an icon.
	/// </summary>
	void OnDrawGizmos() {

		Gizmos.color = new Color(0.5f, 0.5f, 0.8f, 0.5f);
		Gizmos.DrawCube(transform.position, Vector3.one);
	}

	#endregion

}
