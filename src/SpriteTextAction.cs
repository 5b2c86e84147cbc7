/*
 * When triggered, updates kerning, space size, centering, animation prefix and text on each listed
 * SpriteText. Each property is written only when its own modify flag is set, so one action can
 * change the text alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteTextAction : Action {
	public bool 				modifyText;
	public bool 				modifyAnimPrefix;
	public bool					modifyCentered;
	public bool					centered;
	public bool					modifyKerning;
	public float				kerning;
	public bool					modifySpaceSize;
	public float				spaceSize				= 0.1f;
	public string 				text					= string.Empty;
	public string				animPrefix				= string.Empty;

	public List<SpriteText>		affectedTextObjects		= new List<SpriteText>();

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		// Loop through all affected text objects
		foreach(SpriteText td in affectedTextObjects)
		{
			if(modifyKerning)
			{
				td.kerning			= kerning;
			}
			
			if(modifySpaceSize)
			{
				td.spaceSize		= spaceSize;
			}
			
			if(modifyCentered)
			{
				td.centerered		= centered;
			}
			
			if(modifyAnimPrefix)
			{
				td.animPrefix		= animPrefix;
			}

			if(modifyText)
			{
				// The text is assigned after the layout properties above.
				td.text				= text;
			}
		}
	}

	public override void OnGizmos()
	{
		Gizmos.DrawIcon(transform.position, "TextActionIcon.png");
	}
}
