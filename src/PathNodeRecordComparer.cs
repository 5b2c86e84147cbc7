/*
 * Orders FindPath's open list by estimatedTotalCost, lowest first.
 */
using System.Collections.Generic;

public class PathNodeRecordComparer : IComparer<PathNodeRecord>
{
	public int Compare(PathNodeRecord x, PathNodeRecord y)
	{
		// A null on either side compares as equal.
		if (x == null || y == null)
		{
			return 0;
		}
		if (x.estimatedTotalCost > y.estimatedTotalCost)
		{
			return 1;
		}
		if (x.estimatedTotalCost < y.estimatedTotalCost)
		{
			return -1;
		}
		return 0;
	}
}
