/*
 * Spreadsheet update modes, where None is 0 and therefore the default.
 */
using UnityEngine;

namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
