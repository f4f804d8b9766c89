using System;

namespace WindowTopUI.Helpers
{
    [Flags]
    public enum WindowStyles : uint
    {
        /// <summary>
        /// This is a flags enum, so this bit is tested together with other style bits.
        /// </summary>
        WS_MAXIMIZE = 0x01000000,  // The window is initially maximized.
        WS_CAPTION = 0x00C00000,  // The window has a title bar.
    }
}
