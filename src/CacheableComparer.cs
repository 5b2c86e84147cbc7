/*
 * Orders ICacheable items by orderPriority, highest first. If either side is null, the pair
 * compares as equal.
 */
using System.Collections;
using System.Collections.Generic;

public class CacheableComparer : IComparer<ICacheable>
{
	public int Compare(ICacheable x, ICacheable y)
	{
		if(x == null || y == null)
		{
			return 0;
		}

		if(x.orderPriority < y.orderPriority)
		{
			return 1;
		}
		if(x.orderPriority > y.orderPriority)
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}
}
