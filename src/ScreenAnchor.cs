/*
 * Places this object at an edge, corner or center of the main camera's view, zOffset beyond the
 * near clip plane, and can scale it to span the view. Start converts the viewport corners into
 * camera-local points and assigns the result to localPosition, so the placement matches the view
 * when the object's parent space is the camera's. Stretching needs a Collider, whose bounds give
 * the current size.
 */
using UnityEngine;

public class ScreenAnchor : MonoBehaviour {

	public ScreenAnchorType anchorType;
	public bool stretchToFit;

	public float zOffset = 0.1f;
	public bool stretchProportional = true;
	public float overlap = 0.05f;


	void Start(){

		// Both corners are taken at the same depth, so their difference is the view's size at that
		// depth.
		Vector3 botLeft = Camera.main.transform.worldToLocalMatrix.MultiplyPoint3x4( Camera.main.ViewportToWorldPoint(new Vector3(0,0,Camera.main.nearClipPlane + zOffset)));
		Vector3 topRight = Camera.main.transform.worldToLocalMatrix.MultiplyPoint3x4(Camera.main.ViewportToWorldPoint(new Vector3(1,1,Camera.main.nearClipPlane + zOffset)));
		Vector3 newPosition = Vector3.zero;

		switch (anchorType) {
		case ScreenAnchorType.bottomLeft:
			newPosition = botLeft;
			break;
		case ScreenAnchorType.bottomRight:
			newPosition = botLeft;
			newPosition.x = topRight.x;
			break;
		case ScreenAnchorType.bottomCenter:
			newPosition = botLeft;
			newPosition.x += ( topRight.x - botLeft.x )*0.5f;
			break;
		case ScreenAnchorType.leftCenter:
			newPosition = botLeft;
			newPosition.y += ( topRight.y - botLeft.y )*0.5f;
			break;
		case ScreenAnchorType.rightCenter:
			newPosition = topRight;
			newPosition.y -= ( topRight.y - botLeft.y )*0.5f;
			// Only the right-center anchor is pulled a further 0.3 units inward.
			newPosition.x -= 0.3f;
			break;
		case ScreenAnchorType.topCenter:
			newPosition = topRight;
			newPosition.x = botLeft.x + ( topRight.x - botLeft.x )*0.5f;
			break;
		case ScreenAnchorType.topLeft:
			newPosition = topRight;
			newPosition.x = botLeft.x;
			break;
		case ScreenAnchorType.topRight:
			newPosition = topRight;
			break;
		// Center starts from zero and sets only x and y; z is set for every anchor below.
		case ScreenAnchorType.center:
			newPosition.x = botLeft.x + ( topRight.x - botLeft.x )*0.5f;
			newPosition.y = botLeft.y + ( topRight.y - botLeft.y )*0.5f;
			break;
		}

		newPosition.z = Camera.main.nearClipPlane + zOffset;

		transform.localPosition = newPosition;

		// Stretch if needed
		if (stretchToFit) {
			
			Bounds textBounds = GetComponent<Collider>().bounds;
			
			// Scale it to fit the edges
			Vector3 origWidthVector = topRight - botLeft;
			Vector3 desiredScaleVector = new Vector3();
			
			// Proportional stretch uses the view's shorter side: a view 16 wide and 9 high against
			// bounds 4 by 2 gives 9 / 2 = 4.5 on both axes.
			if (stretchProportional){
				float relevantRatio = 1;
				
				// Ratios
				if (origWidthVector.x < origWidthVector.y){
					relevantRatio = origWidthVector.x / textBounds.size.x;
				} else {
					relevantRatio = origWidthVector.y / textBounds.size.y;
				}
				
				// Set values
				desiredScaleVector.x = relevantRatio;
				desiredScaleVector.y = relevantRatio;
				
			} else {
				
				// Ratios
				desiredScaleVector.x = origWidthVector.x / textBounds.size.x;
				desiredScaleVector.y = origWidthVector.y / textBounds.size.y;
				
			}
			
			desiredScaleVector.z = 1;

			// The overlap factor enlarges the fit by a small fraction, so the default 0.05 gives a
			// small margin past the edges.
			transform.localScale = desiredScaleVector * (1 + overlap);
			
		}
	}
}
