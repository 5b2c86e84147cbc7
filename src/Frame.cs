/*
 * Holds one sprite frame's name, number, pixel area, four corner UVs, offset and scale values.
 */
using UnityEngine;

public struct Frame
{
	public string name;
	public int num;
	public Rect pixelArea;
	public Vector2 uv0;
	public Vector2 uv1;
	public Vector2 uv2;
	public Vector2 uv3;
	public Vector3 frameOffset;
	public float frameScale;
	public float timeScale;
}
