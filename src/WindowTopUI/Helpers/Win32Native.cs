/*
 * P/Invoke signatures for user32, kernel32 and dwmapi, with the POINT struct, the ShowWindow
 * values and the callback types that the enumeration calls take. Win32Wrapper and WindowManager
 * call through them: the enumeration calls fill lists of windows and monitors through callbacks,
 * and the visibility and style calls decide which windows are tracked.
 */
using System;
using System.Runtime.InteropServices;
using WindowTopUI.DataUnits;

namespace WindowTopUI.Helpers
{
    /// <summary>
    /// P/Invoke declarations of the Win32 calls that the program makes.
    /// </summary>
    public static class Win32Native
    {
        public enum ShowWindowCommand : int
        {
            SW_HIDE = 0,
            SW_SHOWNOACTIVATE = 4,
        }

        /// <summary>
        /// Sequential layout, so it marshals field for field as the Win32 POINT that GetCursorPos
        /// and ScreenToClient fill.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Returning true from either callback asks for the next item; WindowManager's lambdas
        /// always return true, so every window and monitor is collected.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the reason after a failed call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out uint lpExitCode);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Rect lpRect);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommand nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// Returns the style bits as a signed int; Win32Wrapper reads them back unchecked as uint.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Returns an HRESULT, 0 on success, which Win32Wrapper.DwmGetWindowRect tests; cbAttribute
        /// has to be the size of Rect.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out Rect pvAttribute, int cbAttribute);
    }
}
