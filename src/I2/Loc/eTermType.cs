/*
 * Lists asset kinds a term can hold, with Text as 0 and the default.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public enum eTermType
    {
        Text,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		TK2dFont,
		TK2dCollection,
		TextMeshPFont,
		Object
    }
}
