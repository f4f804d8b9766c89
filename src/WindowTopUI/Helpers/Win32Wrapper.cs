using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WindowTopUI.DataUnits;

namespace WindowTopUI.Helpers
{
    /// <summary>
    /// Managed forms of the Win32 calls that need more than one native call or a conversion.
    /// </summary>
    public static class Win32Wrapper
    {
        private const int GWL_STYLE = -16;
        private const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

        /// <summary>
        /// The window's bounds as DWM draws them, without the invisible resize borders; false when
        /// the call fails, for example with composition off.
        /// </summary>
        public static bool DwmGetWindowRect(IntPtr hwnd, ref Rect rect)
        {
            if (Win32Native.DwmGetWindowAttribute(hwnd, DWMWA_EXTENDED_FRAME_BOUNDS, out Rect bounds, Marshal.SizeOf(typeof(Rect))) != 0)
                return false;
            rect = bounds;
            return true;
        }

        /// <summary>
        /// Moves a window without resizing, re-ordering or activating it.
        /// </summary>
        public static void WinMove(IntPtr hwnd, int x, int y)
        {
            Win32Native.SetWindowPos(hwnd, IntPtr.Zero, x, y, 0, 0, Win32Api.SWP_NOSIZE | Win32Api.SWP_NOZORDER | Win32Api.SWP_NOACTIVATE);
        }

        public static uint GetWindowStyle(IntPtr hwnd)
        {
            return unchecked((uint)Win32Native.GetWindowLong(hwnd, GWL_STYLE));
        }

        public static bool WinExists(IntPtr hwnd)
        {
            return Win32Native.IsWindow(hwnd);
        }

        /// <summary>
        /// The process that owns the window; throws where that process has already exited.
        /// </summary>
        public static Process GetProcessByHwnd(IntPtr hwnd)
        {
            Win32Native.GetWindowThreadProcessId(hwnd, out uint processId);
            return Process.GetProcessById((int)processId);
        }
    }
}
