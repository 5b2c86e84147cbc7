/// <summary>
/// What Ability.ChangedFrameHandler returns to Character, as an int.
/// </summary>
public enum ACT_RESULT
{
    NORMAL = 0,
    FINISH = 1,
    CONTINUE = 2
}
