// Stand-in for UnityEngine.KeyCode (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>Keyboard keys and mouse buttons, by the names the input script uses.</summary>
    public enum KeyCode
    {
        /// <summary>
        /// Values run consecutively from zero here, unlike Unity's KeyCode, which fixes its own
        /// codes, so int casts differ.
        /// </summary>
        None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Exclaim, DoubleQuote,
        Hash, Dollar, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus,
        Period, Slash, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7,
        Alpha8, Alpha9, Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket,
        Backslash, RightBracket, Caret, Underscore, BackQuote, A, B, C, D, E,
        F, G, H, I, J, K, L, M, N, O,
        P, Q, R, S, T, U, V, W, X, Y,
        Z, Delete, Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7,
        Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals, UpArrow,
        DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1, F2,
        F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        F13, F14, F15, Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl,
        RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq,
        Break, Menu, Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
