/*
 * Sets physics and passenger-area options on Elevator components when triggered: on the
 * instigator's Elevator if includeInstigator is set, and on each listed elevator. Each option is
 * written only when its modify flag is on, so flags left off keep the elevators' own values.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElevatorAction : Action
{
    public bool includeInstigator = false;
    public bool modifyDeActivatePhysics = false;
    public bool deActivatePhysics = false;
    public bool modifyUsePassengerArea = false;
    public bool usePassengerArea = false;
    public bool modifyPassengerArea = false;
    public ActorArea passengerArea = null;
    public List<Elevator> elevators = new List<Elevator>(); 

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        // Without an Elevator on the instigator that group is skipped silently.
        if (includeInstigator && instigator != null)
        {
            Elevator fallingBlock = instigator.GetComponent<Elevator>();
            if (fallingBlock != null)
            {
                if (modifyDeActivatePhysics)
                {
                    fallingBlock.deActivatePhysics = deActivatePhysics;
                }

                if (modifyUsePassengerArea)
                {
                    fallingBlock.usePassengerArea = usePassengerArea;
                }

                if (modifyPassengerArea)
                {
                    // With the default null, this clears the elevator's passenger area;
                    // usePassengerArea is set separately.
                    fallingBlock.passengerArea = passengerArea;
                }
            }
        }

        foreach (Elevator fallingBlock in elevators)
        {
            if (modifyDeActivatePhysics)
            {
                fallingBlock.deActivatePhysics = deActivatePhysics;
            }

            if (modifyUsePassengerArea)
            {
                fallingBlock.usePassengerArea = usePassengerArea;
            }

            if (modifyPassengerArea)
            {
                fallingBlock.passengerArea = passengerArea;
            }
        }
    }
}
