/*
 * Awake records the object's world position, rotation, local scale, parent and active state.
 * DoReset restores whichever of these its flags select, then raises OnReset. When
 * resetByStruggleDeath is set, Start subscribes DoReset to the player's resetEnemies event, and
 * OnDestroy unsubscribes it.
 */
using UnityEngine;
public class ResettingObject : MonoBehaviour, IResetable
{
	[SerializeField]
	protected int _resetPriority;
	public int resetPriority
	{
		get
		{
			return _resetPriority;
		}
	}

	protected Vector3 initPos;
	protected Quaternion initRot;
	protected Vector3 initScale;
	protected Transform initParent;
	protected bool initActive;

	public bool resetPosition = true;
	public bool resetRotation = true;
	public bool resetScale = true;
	public bool resetParent = true;
	public bool resetActive = true;

	public bool resetByStruggleDeath = true;

	public event ResetEventDel OnReset;

	void Awake()
	{
		initPos = transform.position;
		initRot = transform.rotation;
		initScale = transform.localScale;
		initParent = transform.parent;
		initActive = gameObject.activeInHierarchy;
	}

	void Start()
	{
		if(resetByStruggleDeath)
		{
			// Player.instance must exist by this Start; the handler is removed in OnDestroy.
			Player.instance.resetEnemies += DoReset;
		}
	}

	void OnDestroy()
	{
		if(Player.instance != null)
		{
			// The null check covers the case where the player object has already been destroyed.
			Player.instance.resetEnemies -= DoReset;
		}
	}

	public void DoReset()
	{
		if(resetPosition)
		{
			transform.position = initPos;
		}
		if(resetRotation)
		{
			transform.rotation = initRot;
		}
		// Reparenting through transform.parent keeps the world pose, so the position and rotation
		// restored above remain in place.
		if(resetParent)
		{
			transform.parent = initParent;
		}
		if(resetScale)
		{
			transform.localScale = initScale;
		}
		if(resetActive)
		{
			// Runs last among the restores, so the transform is already restored before the object
			// is shown or hidden.
			gameObject.SetActive(initActive);
		}

		if (OnReset != null)
		{
			OnReset();
		}
	}
}
