/// <summary>
/// Stored as an int under "windowMode"; GraphicsSetting passes (value == FULLSCREEN) to
/// Screen.SetResolution as its fullscreen flag.
/// </summary>
public enum WindowMode
{
    WINDOWED = 0,
    FULLSCREEN = 1
}
