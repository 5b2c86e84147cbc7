// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
namespace UnityEngine
{
    // The engine's key codes with their numeric values: the ones the game and tests name, the digits,
    // the letters and those Input's key-name table parses; keys between them keep their values
    // without a name.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278,
        End = 279, F1 = 282, Numlock = 300, LeftShift = 304, Mouse0 = 323, Mouse1 = 324,
    }
}
