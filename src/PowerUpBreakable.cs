/*
 * A breakable that grants a power-up when broken. The MoreTime type instead tells the level timer
 * to subtract powerUpTime. That timer is looked up by the name TimeText in Awake, so such an
 * object must exist then.
 */
using UnityEngine;

public class PowerUpBreakable : Breakable {

    public Player.PowerUpType powerUpType = Player.PowerUpType.InfSmash;
    public float powerUpTime = 10f;
    private TimerText levelTimer;

    public AudioClip powerUpSound;
    public override void Awake()
    {
        base.Awake();

        if (powerUpType == Player.PowerUpType.MoreTime) {
            GameObject textGameObject = GameObject.Find("TimeText");
            levelTimer = textGameObject.GetComponent<TimerText>();
        }
    }

    public override void Break()
    {
        base.Break();
        AudioManager.PlaySound(powerUpSound, transform.position);
        if (powerUpType == Player.PowerUpType.MoreTime) {
            levelTimer.amountToSubtract = powerUpTime;
            levelTimer.subtractTime = true;
        }
        else{
             Player.instance.setPowerUp(powerUpTime, powerUpType);
        }
    }
}
