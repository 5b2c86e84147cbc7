/*
 * Cycles a four-vertex sprite mesh's vertex colors and secondary UVs on a fixed period, or, with
 * flash set, pulses the sprite color and secondary UVs toward set targets. OnStart must run before
 * Update, because it caches the mesh and copies its starting colors and UVs into four-slot arrays.
 */
using UnityEngine;

public class TestStrobe : Actor {
	private Color[] origColors;
	private Color[] currentColors;
	
	private Vector2[] origUV2s;
	private Vector2[] currentUV2s;
	
	private Color origColor;
	private Vector2 origUV2;
	
	public bool flash = false;
	
	private tk2dSprite sprite;
	
	private Mesh mesh;
	
	public float strobeFrequency = 0.50f;
	/// <summary>
	/// Negative means no period has started yet, so the first Update begins one at once.
	/// </summary>
	protected float lastStrobeStartTime = -1;
	
	public Color flashToColor = Color.red;
	public Vector2 flashToUV2 = Vector2.zero;
	
	private bool orig = true;
	
	public override void OnStart() {
		sprite = GetComponent<tk2dSprite>();
		mesh = sprite.meshColliderMesh;
		origColors = mesh.colors;
		currentColors = new Color[4];
		origColors.CopyTo(currentColors, 0);
		
		origUV2s = mesh.uv2;
		currentUV2s = new Vector2[4];
		origUV2s.CopyTo(currentUV2s, 0);
		
		origColor = mesh.colors[0];
		origUV2 = mesh.uv2[0];
	}
	
	public override void Update() {
		if (lastStrobeStartTime < 0 || (Time.time - lastStrobeStartTime) >= strobeFrequency) {
			lastStrobeStartTime = Time.time;
			
			if (!flash) {
				for (int i = 0; i < 4; i++) {
					// Each vertex takes the next vertex's value, and vertex 3 wraps to vertex 0.
					currentColors[i] = origColors[(i+1) > 3 ? 0 : i+1];
					currentUV2s[i] = origUV2s[(i+1) > 3 ? 0 : i+1];
				}
			
				// The rotated values become the new base, so the next period blends onward from
				// them.
				currentColors.CopyTo(origColors, 0);
				currentUV2s.CopyTo(origUV2s, 0);
				
				mesh.colors = currentColors;
				mesh.uv2 = currentUV2s;
			}
			
			
			// Flips every period, so flash mode pulses toward its targets on alternate periods
			// only.
			orig = !orig;
		}
		else {
			// The blend completes at half the period. With 0.5 and 0.1 s elapsed it is 0.1 / 0.25
			// = 0.4. Lerp clamps values above 1.
			float lerpVal = (Time.time - lastStrobeStartTime) / (strobeFrequency / 2);
			if (flash) {
				Color currFlash = (orig) ? flashToColor : origColor;
				Vector2 currFlashUV = (orig) ? flashToUV2 : origUV2;
				sprite.color = Color.Lerp(origColor, currFlash, lerpVal);
				for (int i = 0; i < mesh.uv2.Length; i++) {
					currentUV2s[i] = currFlashUV;
				}
				mesh.uv2 = currentUV2s;
			} else {
				currentColors[0] = Color.Lerp(origColors[0], origColors[1], lerpVal);
				currentColors[1] = Color.Lerp(origColors[1], origColors[2], lerpVal);
				currentColors[2] = Color.Lerp(origColors[2], origColors[3], lerpVal);
				currentColors[3] = Color.Lerp(origColors[3], origColors[0], lerpVal);
				mesh.colors = currentColors;
				
				currentUV2s[0] = Vector2.Lerp(origUV2s[0], origUV2s[1], lerpVal);
				currentUV2s[1] = Vector2.Lerp(origUV2s[1], origUV2s[2], lerpVal);
				currentUV2s[2] = Vector2.Lerp(origUV2s[2], origUV2s[3], lerpVal);
				currentUV2s[3] = Vector2.Lerp(origUV2s[3], origUV2s[0], lerpVal);
				
				mesh.uv2 = currentUV2s;
			}
		}
		
	}
}
