using System;
using System.Collections.Generic;
using System.Diagnostics;
using WindowTop.UI;
using WindowTopUI.DataUnits;
using WindowTopUI.Helpers;

namespace WindowTopUI.Logic
{
    /// <summary>
    /// Tracks the top-level windows and the monitors, puts the arrow on the window under the mouse
    /// and opens the toolbar when the arrow is hovered. Every reader and writer of Windows locks it.
    /// </summary>
    public static class WindowManager
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        static readonly int ownProcessId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// The tracked windows, front first.
        /// </summary>
        public static List<WindowItem> Windows { get; } = new List<WindowItem>();
        public static List<Rect> AvailableMonitors { get; } = new List<Rect>();
        public static Win32Native.POINT MousePos { get; private set; }
        public static WTToolBar ToolBarMenu { get; private set; }
        public static WTToolBarArrow TopArrow { get; private set; }

        /// <summary>
        /// Runs on the UI thread, after Settings.Init.
        /// </summary>
        public static void Init()
        {
            ToolBarMenu = new WTToolBar();
            TopArrow = new WTToolBarArrow();
            UpdateMonitorsList();
            UpdateWindowsList();
        }

        public static void UpdateMonitorsList()
        {
            List<Rect> monitors = new List<Rect>();
            Win32Native.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdc, ref Rect rect, IntPtr data) =>
            {
                monitors.Add(rect);
                return true;
            }, IntPtr.Zero);
            lock (AvailableMonitors)
            {
                AvailableMonitors.Clear();
                AvailableMonitors.AddRange(monitors);
            }
        }

        /// <summary>
        /// Walks the top-level windows in z-order: tracked ones keep their item, new ones are added,
        /// and items of windows that are gone or no longer pass are removed.
        /// </summary>
        public static void UpdateWindowsList()
        {
            List<IntPtr> hwnds = new List<IntPtr>();
            Win32Native.EnumWindows((hwnd, lParam) =>
            {
                hwnds.Add(hwnd);
                return true;
            }, IntPtr.Zero);

            lock (Windows)
            {
                List<WindowItem> previous = new List<WindowItem>(Windows);
                Windows.Clear();
                foreach (IntPtr hwnd in hwnds)
                {
                    WindowItem item = previous.Find(w => w.Hwnd == hwnd);
                    if (item == null)
                    {
                        AddNewWindow(hwnd);
                    }
                    else if (IsShownWithCaption(hwnd))
                    {
                        previous.Remove(item);
                        lock (AvailableMonitors)
                            item.UpdatePos(AvailableMonitors);
                        Windows.Add(item);
                    }
                }
                foreach (WindowItem item in previous)
                    item.OnWindowRemove();
            }
        }

        static bool IsShownWithCaption(IntPtr hwnd)
        {
            // A caption leaves out the desktop, the taskbar and the tool windows without a title bar.
            return Win32Wrapper.WinExists(hwnd) && Win32Native.IsWindowVisible(hwnd) &&
                ((WindowStyles)Win32Wrapper.GetWindowStyle(hwnd) & WindowStyles.WS_CAPTION) == WindowStyles.WS_CAPTION;
        }

        /// <summary>
        /// Tracks the window if it is shown with a caption, belongs to another process and that
        /// process is not ignored by the black or white list; returns the new item, else null.
        /// </summary>
        public static WindowItem AddNewWindow(IntPtr hwnd)
        {
            if (!IsShownWithCaption(hwnd))
                return null;
            try
            {
                Process process = Win32Wrapper.GetProcessByHwnd(hwnd);
                if (process.Id == ownProcessId || Settings.BlacklistSettings.ShouldBeIgnored(process.ProcessName + ".exe"))
                    return null;
                WindowItem item = new WindowItem(hwnd);
                lock (Windows)
                    Windows.Add(item);
                return item;
            }
            catch (Exception ex) // The process has exited in the meantime
            {
                log.Debug(ex, "Window {0} not added", hwnd);
                return null;
            }
        }

        public static WindowItem FindWindowItem(IntPtr hwnd)
        {
            lock (Windows)
                return Windows.Find(w => w.Hwnd == hwnd);
        }

        public static void MoveWindowItemToFirst(WindowItem item)
        {
            lock (Windows)
            {
                if (Windows.Remove(item))
                    Windows.Insert(0, item);
            }
        }

        public static void RemoveAllWindows()
        {
            lock (Windows)
            {
                foreach (WindowItem item in Windows)
                    item.OnWindowRemove();
                Windows.Clear();
            }
            TopArrow?.HideArrow();
        }

        /// <summary>
        /// Runs after Settings.ReloadSettings: the toolbar takes the new buttons, and the windows are
        /// listed again with the new per-process settings and black list.
        /// </summary>
        public static void RefreshFromSettings()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => ToolBarMenu.LoadSettings());
            RemoveAllWindows();
            UpdateWindowsList();
        }

        /// <summary>
        /// Runs every 10 ms on App's background thread.
        /// </summary>
        public static void ProcessWindows()
        {
            Win32Native.GetCursorPos(out Win32Native.POINT mousePos);
            MousePos = mousePos;

            WindowItem arrowWindow = TopArrow.WindowItem;
            if (arrowWindow != null)
            {
                lock (AvailableMonitors)
                    arrowWindow.UpdatePos(AvailableMonitors);
            }

            if (TopArrow.IsDragging || TopArrow.IsContextMenuOpen || ToolBarMenu.IsShown)
                return;

            if (TopArrow.IsShown && TopArrow.IsMouseHover)
            {
                // The toolbar is a WPF window, so it is only touched on the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ToolBarMenu.WindowItem = arrowWindow;
                    ToolBarMenu.ShowToolBar();
                });
                return;
            }

            WindowItem underMouse;
            lock (Windows)
                underMouse = Windows.Find(w => mousePos.X >= w.X && mousePos.X < w.X + w.XSize && mousePos.Y >= w.Y && mousePos.Y < w.Y + w.YSize);

            if (underMouse != null)
            {
                TopArrow.WindowItem = underMouse;
                TopArrow.SyncPosition();
                if (!TopArrow.IsShown)
                    TopArrow.ShowArrow();
            }
            else if (TopArrow.IsShown)
            {
                TopArrow.HideArrow();
            }
        }
    }
}
