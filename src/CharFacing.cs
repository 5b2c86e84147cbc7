/// <summary>
/// Facing has two values, and Left and Right are aliases sharing those values.
/// </summary>
public enum CharFacing
{
	left,
	right,
	Left = left,
	Right = right
}
