using UnityEngine;

//Returned from Attack Hit Blocking(When attacker hits a fist)
//fistIndex dictates which fist was hit on the defender
//fistToPoint is how close the hit was to the fist
public class AttackHit {

    /// <summary>
    /// fistToPoint is how far the hit point lies from the fist given by fistIndex, not just a
    /// distance.
    /// </summary>
    public Actor actor;
    public Vector3 point;

    public int fistIndex;
    public Vector3 fistToPoint;
}
