/// <summary>
/// Stimulus kinds are powers of two, so an int mask can combine several.
/// </summary>
public enum StimulusType
{
	none = 0,
	audio = 1,
	visual = 2,
	friendly = 4,
	hostile = 8
}
