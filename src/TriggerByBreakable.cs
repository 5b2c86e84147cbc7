/*
 * Touches when a listed breakable drops to zero health while the trigger is active, recording the
 * attacker as instigator and the damaged object. With breakOtherBreakables, its own touch-change
 * handler then hits and breaks each listed breakable not yet broken, using that object's last hit.
 */
using UnityEngine;

public class TriggerByBreakable : Trigger
{
    public Breakable[] breakables;

    public BreakableTriggerEffect effect;

    protected IDamageable triggeringBreakable; // usage
    public override void OnStart()
    {
        base.OnStart();
        if (breakables != null)
        {
            foreach (Breakable b in breakables)
            {
                if (b == null)
                {
                    Debug.LogError(this.ToString() + " has a null breakable");
                }
                else
                {
                    b.OnHealthChanged += this.OnHealthChangedHandler;
                }
            }
        }
        OnTriggerTouchChange += TriggerEventHandler;
    }

    /// <summary>
    /// Runs on every state change of this trigger, not only on touch; only OnHealthChangedHandler
    /// sets triggeringBreakable.
    /// </summary>
    private void TriggerEventHandler(Trigger trigger)
    {
        if (effect == BreakableTriggerEffect.breakOtherBreakables)
        {
            foreach (Breakable b in breakables)
            {
                if (!b.broken)
                {
                    HitInfo hit = triggeringBreakable.lastHit; // if breakable broken, iam not sure if lastHit will remembered, so not use trigger
                    b.TakeHit(hit);
                    b.Break();
                }
            }
        }
    }

    private void OnHealthChangedHandler(IDamageable d)
    {
        if (isActive)
        {
            // Each health change that ends at or below zero calls Touch, which the base limits may
            // drop.
            if (d.health <= 0)
            {
                // Goes here!
                this._instigator = d.lastHit.attacker.gameObject;
                // record the breakable
                this.triggeringBreakable = d; // reference to breakable
                this.Touch();
            }
        }
    }
}
