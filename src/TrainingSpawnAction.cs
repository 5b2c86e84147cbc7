/*
 * Spawns the training enemy chosen in stored preferences. OnStart reads the enemy name, with a
 * YellowPutty default, and the attack mode flag. When the action fires, each entry with that name
 * turns on its active spawn point in attack mode, or its dummy spawn point otherwise, and turns
 * the other one off.
 */
using UnityEngine;
using System.Collections.Generic;
public class TrainingSpawnAction : Action
{
    private string enemyToSpawn;
    private bool attackMode;

    [System.Serializable]
    public class SpawnTrigger
    {
        public string enemyName;
        public SpawnPoint activeSP;
        public SpawnPoint dummySP;
    }

    public List<SpawnTrigger> enemies = new List<SpawnTrigger>();
    public override void OnStart()
    {
        base.OnStart();
        enemyToSpawn = SteamPlayerPrefs.GetString("enemyType", "YellowPutty");
        // A stored 1 means attack mode, and 1 is also the default when nothing is stored.
        attackMode = SteamPlayerPrefs.GetInt("attackMode", 1) == 1;
    }
    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        foreach (SpawnTrigger sp in enemies)
        {
            // Every entry matching the name is switched, not only the first one.
            if (sp.enemyName == enemyToSpawn)
            {
                sp.activeSP.on = attackMode;
                sp.dummySP.on = !attackMode;
            }
        }
    }
}
