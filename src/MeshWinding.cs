/*
 * Winding order values 1 and 2; a default MeshWinding of 0 matches neither.
 */
using UnityEngine;

public enum MeshWinding
{
	CW = 1,
	CCW = 2
}
