/*
 * A single flag value, DISABLED, set to 1, for language data.
 */
using UnityEngine;

namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED	=	1
	}
}
