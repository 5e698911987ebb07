namespace GameLibrary
{
    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd375731(v=vs.85).aspx
    public enum VK_Codes : int
    {
        /// <summary>
        /// These are Windows virtual-key codes for the arrow keys. VK_DELETE equals 0x2E.
        /// </summary>
        VK_LEFT = 0x25, // 37
        VK_UP = 0x26,
        VK_RIGHT = 0x27,
        VK_DOWN = 0x28,
        VK_DELETE = 46
    }
    /// <summary>
    /// The Ctrl names are aliases that share the value of the control character each key
    /// combination produces. Because of this, converting a value to a string may return either
    /// name.
    /// </summary>
    public enum ASCIIChars : byte
    {
        Null = 0,
        SOH = 1,
        CtrlA = 1,
        STX = 2,
        CtrlB = 2,
        ETX = 3,
        CtrlC = 3,
        EOT = 4,
        CtrlD = 4,
        ENQ = 5,
        CtrlE = 5,
        ACK = 6,
        CtrlF = 6,
        BEL = 7,
        CtrlG = 7,
        /// <summary>
        /// Backspace, Tab, LineFeed and Return share values with CtrlH, CtrlI, CtrlJ and CtrlM.
        /// </summary>
        Backspace = 8,
        CtrlH = 8,
        Tab = 9,
        CtrlI = 9,
        LineFeed = 10,
        CtrlJ = 10,
        VerticalTab = 11,
        CtrlK = 11,
        FormFeed = 12,
        CtrlL = 12,
        Return = 13,
        CtrlM = 13,
        Shiftout = 14,
        CtrlN = 14,
        ShiftIn = 15,
        CtrlO = 15,
        DLE = 16,
        CtrlP = 16,
        DC1 = 17,
        CtrlQ = 17,
        DC2 = 18,
        CtrlR = 18,
        DC3 = 19,
        CtrlS = 19,
        DC4 = 20,
        CtrlT = 20,
        NAK = 21,
        CtrlU = 21,
        SYN = 22,
        CtrlV = 22,
        ETB = 23,
        CtrlW = 23,
        Cancel = 24,
        CtrlX = 24,
        EM = 25,
        CtrlY = 25,
        Substitute = 26,
        CtrlZ = 26,
        Escape = 27,
        FileSep = 28,
        GroupSep = 29,
        RecordSep = 30,
        UnitSep = 31,
        Space = 32
    }
    /// <summary>
    /// ButtonStates are paired across the libarry and game APIs (a menuAPC will set draw state in drawmenu based on this)
    /// other menus and other buttons could expand this, if required
    /// </summary>
    public enum ButtonStates : int
    {
        Released = 0,
        LeftPressed = 1,
        RightPressed = 2,
        /// <summary>
        /// Input handling never produces Hovered. It is used only to choose how a button is drawn.
        /// </summary>
        Hovered = 3 // another button state for drawing only
    }
}
