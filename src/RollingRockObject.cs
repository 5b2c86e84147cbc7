/*
 * Moves the rock along local x each frame at the speed given to SendRock. Once it passes either
 * end marker of gg's arena, it asks its damage trigger to destroy it.
 */
using UnityEngine;

public class RollingRockObject : MonoBehaviour 
{
    float speed;

    public GGNewBehaviour gg;

    public OnTriggerDamagePlayer trig;

    public void SendRock(float _speed)
    {
        speed = _speed;
    }

    void Update()
    {
        if (transform.position.x < gg.leftEndTrans.position.x)
        {
            trig.DestroyMe();
        }
        if (transform.position.x > gg.RightEndTrans.position.x)
        {
            trig.DestroyMe();

        }
        // Speed stays zero until SendRock is called, and its sign picks the direction, for example
        // 10 units per second for a value of 10.
        transform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));
    }
}
