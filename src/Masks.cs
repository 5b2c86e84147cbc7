public class Masks
{
	public static string GetMaskString<T>(int val)
	{
		string val2 = string.Empty;
		foreach (int i in System.Enum.GetValues(typeof(T)))
		{
			// Uses > 0, so a negative value such as the sign bit is never listed; a zero-valued
			// member is never listed either.
			if ((val & i) > 0)
			{
				val2 += System.Enum.GetName(typeof(T), i) + " ";
			}
		}

		return val2;
	}

	public static bool MaskContainsAny(object a, object b)
	{
		return (((int)a & (int)b) != 0);
	}
	
	/// <summary>
	/// Needs at least two arguments; with exactly one it throws on index 1. This returns true
	/// when the first mask contains every bit of the second.
	/// </summary>
	public static bool MaskContainsAll(params object[] maskAndFlag)
	{
		if(maskAndFlag.Length == 0)
		{
			return false;
		}
		return (((int)maskAndFlag[0] & (int)maskAndFlag[1]) == (int)maskAndFlag[1]);
	}

	//A submask is covered by a mask if all bits in the submask exist in the mask
	public static bool MaskCoveredBy(object subMask, object mask)
	{
		return (((int)subMask & (int)mask) == (int)subMask);
	}
}
