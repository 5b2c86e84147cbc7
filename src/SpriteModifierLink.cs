/*
 * Plain data record for one sprite linked to a modifier: its mesh and sprite, the four corner
 * vertex indices (default order top-left 0, bottom-left 1, bottom-right 2, top-right 3), the
 * starting colors and uv2s, and play direction, timing and loop counters.
 */
using UnityEngine;

public class SpriteModifierLink
{
	public bool         inUse;
	
	public int          index           = -1;
	
	public bool         isPlaying       = false;
	public int          playDirection   = 1;
	
	public int          topLeftI        = 0;
	public int          bottomLeftI     = 1;
	public int          bottomRightI    = 2;
	public int          topRightI       = 3;
	
	public Mesh         mesh            = null;
	public tk2dSprite  sprite          = null;
	
	public Color[]          initColors   = new Color[4];
	public Vector2[]        initUv2s     = new Vector2[4];
	
	public float        elapsed=0;
	public float        totalElapsed=0;
	public int          numLoops;
}
