/*
 * A combo trigger unlocks the named Steam achievement; the first volume trigger clears the
 * player's combo, and later volume triggers do nothing.
 */
using UnityEngine;

public class ComboAchievementAction : Action
{
    public string achievementID;

    private bool comboCleared = false;

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);

        if (t is TriggerByCombo)
        {
            SteamManager.StatsAndAchievements.UnlockAchievement(achievementID);
        }

        if (t is TriggerByVolume && !comboCleared)
        {
            Player.instance.comboCounter.ClearCombo();
            comboCleared = true;
        }

    }// end TakeAction
}
