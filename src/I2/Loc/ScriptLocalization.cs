/*
 * Static shortcuts for translating a term from code. The shorter overloads supply no RTL fix and a
 * line length of 0, then forward to LocalizationManager.GetTermTranslation.
 */
using UnityEngine;


namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get ( string Term )
		{
			return Get (Term, false);
		}
		
		public static string Get ( string Term, bool FixForRTL )
		{
			return Get (Term, FixForRTL, 0);
		}

		public static string Get ( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation (Term, FixForRTL, maxLineLengthForRTL);
		}
	}

}
