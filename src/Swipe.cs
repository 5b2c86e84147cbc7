/*
 * Static mouse swipe tracker. Init fills swipeDirMap, and OnUpdate runs once per frame and caches
 * the movement axes. While active, OnUpdate starts a drag on a mouse press, recording the press
 * point, the button mask and any raycast hit. During the drag it updates tempSwipeDirection and
 * the helper sprite. On release it calls FinishSwipe, which sets normal, angle, swipeDirection and
 * the release mask. Clear resets the swipe state, and Init must run before any direction lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Swipe {

	/// <summary>
	/// Each direction maps to a unit axis vector, and none maps to zero.
	/// </summary>
	public static Dictionary<SwipeDir, Vector3> swipeDirMap = new Dictionary<SwipeDir, Vector3>();
	/// <summary>
	/// Minimum dot product for a direction to match. For a unit vector, 0.51 means within about 59
	/// degrees of the axis, so a diagonal can match two directions and the first one enumerated
	/// wins.
	/// </summary>
	public static float swipeDirTolerance = 0.51f;//tolerance - set by static var

	public static bool useSimple = true;

	public static List<Vector2> points = new List<Vector2>();
    /// <summary>
    /// Screen position of the latest mouse press. Drag vectors are measured from here.
    /// </summary>
    public static Vector3 downPoint = new Vector2();
	
	/// <summary>
	/// Bitmasks of SwipeType values, recording which buttons pressed and which released.
	/// </summary>
	protected static int _downTypeMask;
	protected static int _upTypeMask;
	
	public static bool drawing = false;

	public static Vector3 tempNorm = Vector3.zero;
	public static Vector3 normal = Vector3.zero;//normalized
	public static float angle = 0;//degrees

	public static bool drawStartedThisFrame = false; //flag to prevent accidental
	public static bool drawnThisFrame = false;//flag to prevent checking every frame
	public static bool drawnOne = false;
	
	/// <summary>
	/// Distinct GameObjects hit by raycasts at the press points, kept until Clear.
	/// </summary>
	public static List<GameObject> hits = new List<GameObject>();
	
	// Can be set to force off swipe handling and raycasting
	public static bool active = false;
	
	public static GameObject swipeHelper;

	protected static string swipeHelperAnimName;
	protected static int[] swipeHelperAnimFrames;
	protected static float swipeHelperLength;
	protected static Vector3 initSwipeHelperLoc;
	protected static float initSwipeHelperDist;
	/// <summary>
	/// -1 means no helper sprite has been assigned.
	/// </summary>
	protected static int swipeHelperSheetIndex = -1;
	protected static int swipeHelperSpriteIndex = -1;

	//Tolerance used when comparing doubles such as the Vectors for points
	public static float tol = 00.0001f;
	
	//Input stuff
	public static Vector3 currentAxisVect = new Vector3();
	public static Vector3 previousAxisVect = new Vector3();
	public static float currentVertAxis;
	public static float previousVertAxis;
	public static float currentHorizAxis;
	public static float previousHorizAxis;
	
	public static SwipeDir swipeDirection = SwipeDir.none; // direction of swipe
	public static SwipeDir tempSwipeDirection = SwipeDir.none;
	
	/// <summary>
	/// Throws if called before Init, because the map is still empty.
	/// </summary>
	public static Vector3 GetSwipeVector(SwipeDir dir) {
		return swipeDirMap[dir];
	}
	
	/// <summary>
	/// Returns the first direction whose dot with vec reaches the tolerance. vec is not normalised,
	/// so (0.3, 0, 0) falls short and returns none.
	/// </summary>
	public static SwipeDir GetSwipeDir(Vector3 vec) {
		
		foreach (SwipeDir dir in System.Enum.GetValues(typeof(SwipeDir)))
		{
			if (Vector3.Dot(vec, swipeDirMap[dir]) >= Swipe.swipeDirTolerance)
			{
				return dir;
			}
		}
		
		return SwipeDir.none;
	}
	
	public static int downTypeMask {
		get { return _downTypeMask; }
	}
	
	public static int upTypeMask {
		get { return _upTypeMask; }
	}
	
	/// <summary>
	/// The count check stops a second call from adding the same keys again, which Dictionary.Add
	/// would throw on.
	/// </summary>
	public static void Init() {
		if (Swipe.swipeDirMap.Count <= 0) {
			Swipe.swipeDirMap.Add(SwipeDir.right, new Vector3(1, 0, 0));
			Swipe.swipeDirMap.Add(SwipeDir.left, new Vector3(-1, 0, 0));
			Swipe.swipeDirMap.Add(SwipeDir.down, new Vector3(0, -1, 0));
			Swipe.swipeDirMap.Add(SwipeDir.up, new Vector3(0, 1, 0));
			Swipe.swipeDirMap.Add(SwipeDir.none, Vector3.zero);
		}
	}
	
	/// <summary>
	/// Helper values are set only if the object has a SpriteComponent. The full drag length is a
	/// quarter of the first frame's pixel width, and the helper's starting local distance becomes
	/// the radius it is placed at.
	/// </summary>
	public static void SetSwipeHelper(GameObject h) {
		swipeHelper = h;

		SpriteComponent spr = h.GetComponent<SpriteComponent>();
		if (spr != null) {
			swipeHelperSheetIndex = spr.sheetIndex;
			swipeHelperSpriteIndex = spr.spriteIndex;
			swipeHelperAnimName = spr.animName;
			swipeHelperAnimFrames = SpriteManager.GetAnimFrames(swipeHelperSheetIndex, swipeHelperAnimName);
			swipeHelperLength = SpriteManager.GetFramePixelDims(swipeHelperSheetIndex, swipeHelperAnimFrames[0]).x * 0.25f;

			initSwipeHelperLoc = swipeHelper.transform.localPosition;
			initSwipeHelperDist = initSwipeHelperLoc.magnitude;
		}
	}
	
	protected static RaycastHit hit;

	protected static bool anyMousePressed = false;

	/// <summary>
	/// A release at the press point gives a zero normal. No direction then matches, so
	/// swipeDirection keeps its old value. angle is in degrees, from -180 to 180, measured from +x.
	/// </summary>
	public static void FinishSwipe() {

		Swipe.normal = (Input.mousePosition - Swipe.downPoint).normalized;
		Swipe.angle = Mathf.Atan2(normal.normalized.y, normal.normalized.x) * Mathf.Rad2Deg;

		foreach (SwipeDir dir in Swipe.swipeDirMap.Keys) {
			if (dir != SwipeDir.none && Vector3.Dot(Swipe.swipeDirMap[dir], normal) >= Swipe.swipeDirTolerance) {
				Swipe.swipeDirection = dir;
				break;
			}
		}

		Swipe.drawing = false;
		Swipe.drawnThisFrame = true;
		Swipe.drawnOne = true;
		Swipe.drawStartedThisFrame = false;

		//Record which mouse up happened last to use as swipe type
		_upTypeMask = 0;
		if (Keys.KeyUp(Keys.KeyEnum.mouseLeft)) {
			_upTypeMask |= (int)SwipeType.basic;
		}
		if (Keys.KeyUp(Keys.KeyEnum.mouseRight)) {
			_upTypeMask |= (int)SwipeType.taunt;
		}

		// The cursor is locked again once the swipe ends; it was unlocked when the drag began.
		Cursor.lockState = CursorLockMode.Locked;
	}

	public static void OnUpdate() {
		#region Update_DirAxis
		
		//Track vertical and horizontal axis
        {
            previousHorizAxis = currentHorizAxis;
            currentHorizAxis = Keys.GetAxis("Horizontal");

            previousVertAxis = currentVertAxis;
            currentVertAxis = Keys.GetAxis("Vertical");
        }
		
		currentAxisVect.x = currentHorizAxis;
		currentAxisVect.y = currentVertAxis;
		
		previousAxisVect.x = previousHorizAxis;
		previousAxisVect.y = previousVertAxis;
		
		#endregion

		if (swipeHelper != null) {

			anyMousePressed = false;

			if (swipeHelper.activeInHierarchy) {
				if (!anyMousePressed) {
					swipeHelper.SetActive(false);
					SpriteManager.SetSpriteActiveAndVisible(swipeHelperSheetIndex, swipeHelperSpriteIndex, false);
				}
			}
			else {
				if (anyMousePressed) {
					swipeHelper.SetActive(true);
					SpriteManager.SetSpriteActiveAndVisible(swipeHelperSheetIndex, swipeHelperSpriteIndex, true);
				}
			}
		}
		
		if (Swipe.active) {
			// These per-frame flags are cleared first, so they stay true for only the single frame
			// they were set on.
			Swipe.drawnThisFrame = false;
			Swipe.drawStartedThisFrame = false;

			#region Stop_Draw
			
			//Check for terminating condition
			if (Swipe.drawing) {
				if (Keys.KeyUp(Keys.KeyEnum.mouseLeft) || Keys.KeyUp(Keys.KeyEnum.mouseRight)) {
					// A release at the press point still ends the swipe, with no new direction matched.
					Swipe.FinishSwipe();
				}
			}
#region Update_Swipe
			if (Swipe.drawing) {
				// tempNorm is in raw pixels here, so any movement of about a pixel along an axis
				// passes the 0.51 tolerance. For example, a drag of (3, 1) matches right with a
				// dot of 3. If nothing matches, tempSwipeDirection keeps its old value.
				Swipe.tempNorm = Input.mousePosition - Swipe.downPoint;
				
				foreach (SwipeDir dir in Swipe.swipeDirMap.Keys) {
					if (dir != SwipeDir.none && Vector3.Dot(Swipe.swipeDirMap[dir], Swipe.tempNorm) >= Swipe.swipeDirTolerance) {
						Swipe.tempSwipeDirection = dir;
						break;
					}
				}

				if (swipeHelper != null) {
					swipeHelper.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(Swipe.tempNorm.y, Swipe.tempNorm.x) * Mathf.Rad2Deg);
					// frac is the share of the full drag length covered so far. It picks the
					// animation frame: with 8 frames, 0.5 gives index 4, and 1.0 gives 8, which is
					// clamped to 7.
					float frac = Mathf.Clamp(Swipe.tempNorm.magnitude / swipeHelperLength, 0.0f, 1.0f);
					Swipe.tempNorm.Normalize();

					swipeHelper.transform.localPosition = Swipe.tempNorm * initSwipeHelperDist;
					if (swipeHelperAnimFrames != null) {
						SpriteManager.SetSpriteFrame(swipeHelperSheetIndex, swipeHelperSpriteIndex, swipeHelperAnimFrames[Mathf.Clamp((int)(swipeHelperAnimFrames.Length * frac), 0, swipeHelperAnimFrames.Length-1)]);
					}
				}
			}
			else {
			}
#endregion
			//end Update_Swipe

			#endregion
		
			#region Start_Draw
			if (Keys.KeyDown(Keys.KeyEnum.mouseLeft) || Keys.KeyDown(Keys.KeyEnum.mouseRight)) {

				// The cursor is unlocked for the length of the drag.
				Cursor.lockState = CursorLockMode.None;

				//Start drawing if we aren't.
				if (!Swipe.drawing) {
					Swipe.drawStartedThisFrame = true;
					Swipe.drawing = true;
					// The mask is reset only when a new drag starts, so pressing the other button
					// mid-drag adds its bit.
					_downTypeMask = 0;

				}

				if (Keys.KeyDown(Keys.KeyEnum.mouseLeft)) {
					_downTypeMask |= (int)SwipeType.basic;
				}
				if (Keys.KeyDown(Keys.KeyEnum.mouseRight)) {
					_downTypeMask |= (int)SwipeType.taunt;
				}

				// Every press moves the origin, including a second button pressed mid-drag, so the
				// direction is measured from the latest press.
				Swipe.downPoint = Input.mousePosition;
				
				//Raycast to hit any objects
				if (
					Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity) &&
					!hits.Contains(hit.collider.gameObject)
				)
				{
					hits.Add(hit.collider.gameObject);
				}

			}
			
			#endregion
		}
	}

	/// <summary>
	/// Leaves the helper and the cached axes alone. The directions are set to the enum's zero
	/// value.
	/// </summary>
	public static void Clear() {
		Swipe.normal.x =
			Swipe.normal.y =
			Swipe.normal.z = 
			Swipe.tempNorm.x =
			Swipe.tempNorm.y =
			Swipe.tempNorm.z = 0;
		Swipe.tempSwipeDirection = 
			Swipe.swipeDirection = 0;
		Swipe.drawnThisFrame = false;
		Swipe.drawnOne = false;
		Swipe.drawing = false;
		Swipe.drawStartedThisFrame = false;

		Swipe.hits.Clear();
		_downTypeMask = 0;
		_upTypeMask = 0;
	}

	/// <summary>
	/// Objects without a T component are skipped, and the result keeps the order of hits.
	/// </summary>
	public static T[] GetHitsByType<T>() where T : Component{
		List<Component> COs = new List<Component>();
		Component tempCO;
		foreach (GameObject obj in hits) {
			tempCO = obj.GetComponent(typeof(T));
			if (tempCO != null) {
				COs.Add(tempCO);
			}
		}

		return COs.ConvertAll<T>(co => (T)co).ToArray();
	}
	
	/// <summary>
	/// Returns the press mask, not the release mask.
	/// </summary>
	public static int GetSwipeType() {
		return Swipe.downTypeMask;
	}
}
