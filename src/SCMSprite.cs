/*
 * Holds one sprite slot's state: use and visibility flags, the client Transform and its previous
 * local-to-world matrix, start indices into shared component and triangle data, four local vertex
 * positions, flips, winding, color and bounds.
 */
using UnityEngine;

public struct SCMSprite
{
	public bool inUse;
	public bool isVisible;
	public bool isActive;
	public bool doCull;
	public Transform client;
	public Matrix4x4 pastLocalToWorldMatrix;
	/// <summary>
	/// Offsets into shared buffers; the struct itself does not check their range.
	/// </summary>
	public int componentStartIndex;
	public int layer;
	public int triStartIndex;
	public bool flipX;
	public bool flipY;
	public Vector3 meshOffset;
	public Vector3 lv0;
	public Vector3 lv1;
	public Vector3 lv2;
	public Vector3 lv3;
	public bool useBottomPivot;
	public int frame;
	public MeshWinding winding;
	public Vector3 facingNormal;
	public Color color;
	public Bounds bounds;
	public int ID;
	public bool hidden;
	public bool dontHide;
	public bool patrolling;
}
