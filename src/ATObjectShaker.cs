/*
 * Gives each listed transform a punch-eased move and Z rotation tween. Each tween draws its own
 * random extra time in 0..maxTimeVariation, so the move and the rotation of one object can end at
 * different moments.
 */
using UnityEngine;

public class ATObjectShaker : MonoBehaviour {

    public Transform[] objs;
    public float rotationForce;
    public Vector3 positionForce;
    public float time;

    public float maxTimeVariation;
    
	public void ShakeObjects () {
         
        foreach(Transform obj in objs){

        LeanTween.move(obj.gameObject, positionForce, time + Random.Range(0f, maxTimeVariation)).setEase(LeanTweenType.punch);
        LeanTween.rotateZ(obj.gameObject, rotationForce, time + Random.Range(0f, maxTimeVariation)).setEase(LeanTweenType.punch);                 
        
        }
        
	
	}
}
