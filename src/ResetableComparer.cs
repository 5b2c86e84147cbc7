/*
 * Orders IResetable items by resetPriority, highest first, so higher priorities come earlier in a
 * sort. Null on either side compares as equal.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
public class ResetableComparer : IComparer<IResetable>
{
	public int Compare(IResetable x, IResetable y)
	{
		if(x == null || y == null)
		{
			return 0;
		}

		if(x.resetPriority < y.resetPriority)
		{
			return 1;
		}
		if(x.resetPriority > y.resetPriority)
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}
}
