/// <summary>
/// Stored as an int under "windowMode"; GraphicsSetting passes (value == 1) to Screen.SetResolution
/// as its fullscreen flag, so FULLSCREEN is 1.
/// </summary>
public enum WindowMode
{
    WINDOWED = 0,
    FULLSCREEN = 1
}
