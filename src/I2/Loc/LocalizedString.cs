/*
 * Serializable wrapper around a term name that translates itself when converted to a string,
 * passing its right-to-left settings along. The implicit conversions let a plain term be assigned
 * to it and let it be used wherever a string is expected.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public struct LocalizedString
	{
		public string mTerm;
		public bool   mRTL_IgnoreArabicFix;
		public int    mRTL_MaxLineLength;
        public bool   mRTL_ConvertNumbers;

		public override string ToString()
		{
			// Both flags are negated: leaving mRTL_IgnoreArabicFix false applies the fix, and
			// leaving mRTL_ConvertNumbers false passes true for that argument.
			string value = LocalizationManager.GetTermTranslation(mTerm, !mRTL_IgnoreArabicFix, mRTL_MaxLineLength, !mRTL_ConvertNumbers);
			LocalizationManager.ApplyLocalizationParams(ref value, null);
			return value;
		}
		
		public static implicit operator string(LocalizedString s) { return s.ToString(); }
		public static implicit operator LocalizedString(string term) { return new LocalizedString {mTerm = term}; }
	}
}
