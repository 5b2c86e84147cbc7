/*
 * When a collider carrying a Breakable enters this trigger, the Breakable takes an overwhelming
 * hit credited to gg. Each of its pieces is then thrown with a random velocity change drawn from
 * the configured ranges.
 */
using UnityEngine;

public class GirgerBreaker : MonoBehaviour 
{
    /// <summary>
    /// Both ranges are read as min in x and max in y by Random.Range.
    /// </summary>
    public Vector2 minMaxXPush;
    public Vector2 minMaxYPush;
    public GGBehaviour gg;

    void OnTriggerEnter(Collider c)
    {
        Breakable br = c.gameObject.GetComponent<Breakable>();
        if (br != null)
        {
            HitInfo hit = new HitInfo();
            hit.damage = 6000000;
            hit.forceVect = new Vector3(Random.Range(minMaxXPush.x, minMaxXPush.y), Random.Range(minMaxYPush.x, minMaxYPush.y), 0);
            hit.hitPoint = transform.position;
            hit.time = Time.time;
            hit.hitEffectMask = 2054;
            hit.attacker = gg;
            hit.forceMode = ForceMode.VelocityChange;
            br.TakeHit(hit);
            // The pieces are pushed after TakeHit, and each piece draws its own random x and y.
            for (int i = 0; i < br.pieces.Length; i++)
            {
                
                br.pieces[i].GetComponent<Rigidbody>().AddForce(Random.Range(minMaxXPush.x, minMaxXPush.y), Random.Range(minMaxYPush.x, minMaxYPush.y), 0, ForceMode.VelocityChange);
            }
        }
    }
}
