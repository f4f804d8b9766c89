using System.Runtime.InteropServices;

namespace WindowTopUI.DataUnits
{
    /// <summary>
    /// A window or monitor rectangle in screen pixels, laid out as the Win32 RECT that GetWindowRect
    /// fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
