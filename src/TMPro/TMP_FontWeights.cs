/*
 * A serializable pair of font assets for the regular and italic typefaces.
 */
using System;
using UnityEngine;

namespace TMPro
{
	[Serializable]
	public struct TMP_FontWeights
	{
		public TMP_FontAsset regularTypeface;
		public TMP_FontAsset italicTypeface;
	}
}
