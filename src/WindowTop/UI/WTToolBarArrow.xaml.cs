/*
 * Shows a small topmost window with a draggable arrow over another window (WindowItem) and turns
 * its horizontal position into a per-window setting. The constructor briefly shows the window to
 * get a native handle, hooks its messages and hides it again, then measures its real size through
 * DWM. WndProc sends left-button down, move and up messages into a drag cycle. The cycle records
 * the grab point, moves the arrow within the WindowItem's horizontal span, and on release writes
 * ArrowXPos in the form the placement mode expects. SyncPosition does the reverse, from the
 * setting to screen coordinates, so WindowItem must be assigned before it or any drag runs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

using WindowTopUI.DataUnits;
using WindowTopUI.Helpers;
using WindowTopUI.Logic;

namespace WindowTop.UI
{
    /// <summary>
    /// Interaction logic for WTToolBarArrow.xaml
    /// </summary>
    public partial class WTToolBarArrow : Window
    {
        #region Private vars
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private enum PlacementOption { Center, Left, Right };

        /// <summary>
        /// Grab point inside the arrow in client coordinates, set on button-down and subtracted
        /// from the mouse X so the arrow does not jump to put its left edge under the cursor.
        /// </summary>
        private Win32Native.POINT xyMouseClientPos;

        /// <summary>
        /// Used when the window has no stored ArrowXPos: for Center it is a fraction of the window
        /// width, where 0.5 is the middle, and for Left or Right it is a pixel inset from that
        /// edge.
        /// </summary>
        private double xPosOffsetDefault;
        private PlacementOption placementOption;
        #endregion

        #region Accessors
        public WindowItem WindowItem { get; set; }
        /// <summary>
        /// XSize and YSize start as the XAML size and are replaced by the DWM-measured size when
        /// that call succeeds.
        /// </summary>
        public double XSize { get; }
        public double YSize { get; }
        public double XPos { get; private set; }
        public double YPos { get; private set; }
        public bool IsShown { get; private set; }
        public IntPtr Hwnd { get; }
        public bool IsMouseHover { get; private set; }
        public bool IsContextMenuOpen { get; private set; }
        public bool IsDragging { get; private set; }
        #endregion

        #region Constructor
        public WTToolBarArrow()
        {
            InitializeComponent();

            // The designed size is captured before it is zeroed, so it can be restored once the
            // handle exists.
            XSize = Width;
            YSize = Height;

            // Otherwise will flash a window the first time
            Width = 0;
            Height = 0;

            // Show is what creates the native window, so the handle read next is valid; at zero
            // size nothing visible appears.
            Show();

            Hwnd = new WindowInteropHelper(this).Handle;

            // Handle messages
            HwndSource.FromHwnd(Hwnd).AddHook(new HwndSourceHook(WndProc));

            // Hide the window
            Win32Native.ShowWindow(Hwnd, Win32Native.ShowWindowCommand.SW_HIDE);

            Width = XSize;
            Height = YSize;

            // Set window size to match the actual size of the window with shapes
            // This allows mouse events to be caught only by the shapes, and not the transparent space around them
            WindowTopUI.DataUnits.Rect rect = new WindowTopUI.DataUnits.Rect();
            // If DwmGetWindowRect fails, XSize and YSize keep the XAML width and height.
            if (Win32Wrapper.DwmGetWindowRect(Hwnd, ref rect))
            {
                XSize = rect.Right - rect.Left;
                YSize = rect.Bottom - rect.Top;
            }

            // ToolbarArrowPosMode counts Center, Left, Right from 1, PlacementOption from 0.
            placementOption = (PlacementOption)(Settings.ToolBar.ArrowPosMode - ToolbarArrowPosMode.Center);

            // Calculate XPos offset for various position modes
            switch (placementOption)
            {
                case PlacementOption.Center:
                    xPosOffsetDefault = 0.5;
                    break;
                case PlacementOption.Left:
                    xPosOffsetDefault = 0;
                    break;
                case PlacementOption.Right:
                    xPosOffsetDefault = 0;
                    break;
                // An out-of-range ArrowPosMode leaves the offset at 0 and matches no case in
                // SyncPosition or OnMouseUp.
                default:
                    break;
            }
        }
        #endregion

        #region Window Methods
        /// <summary>
        /// Only observes: handled is never set and zero is returned, so WPF still processes these
        /// messages for its own mouse events.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch ((uint)msg)
            {
                case Win32Api.WM_LBUTTONDOWN: // Left mouse button down event
                    OnMouseDown();
                    break;
                case Win32Api.WM_LBUTTONUP: // Left mouse button up event
                    OnMouseUp();
                    break;
                case Win32Api.WM_MOUSEMOVE: // Mouse move event
                    OnMouseMove();
                    break;
            }

            return IntPtr.Zero;
        }
        #endregion

        #region Exposed methods
        public void ShowArrow()
        {
            // SW_SHOWNOACTIVATE together with SWP_NOACTIVATE keeps focus where it is; position is
            // unchanged, so call SyncPosition to place the arrow.
            Win32Native.ShowWindow(Hwnd, Win32Native.ShowWindowCommand.SW_SHOWNOACTIVATE);

            // Set to topmost
            Win32Native.SetWindowPos(Hwnd, new IntPtr(-1), 0, 0, 0, 0, Win32Api.SWP_NOACTIVATE | Win32Api.SWP_NOMOVE | Win32Api.SWP_NOSIZE);

            IsShown = true;
        }

        public void HideArrow()
        {
            // Also clears the hover and context-menu flags; IsDragging is left as it is.
            Win32Native.ShowWindow(Hwnd, Win32Native.ShowWindowCommand.SW_HIDE);

            IsShown = false;
            IsMouseHover = false;
            IsContextMenuOpen = false;
        }

        /// <summary>
        /// Example with window X=100, XSize=800 and arrow XSize=40: Center with 0.5 gives
        /// 100+400-20=480; Left with 10 gives 110; Right with 10 gives 100+800-40-10=850.
        /// </summary>
        public void SyncPosition()
        {
            YPos = WindowItem.Y+2;

            // Use the configured x offset if existing, otherwise use the default
            double xPosOffsetCurr = (WindowItem.Settings.HaveArrowXpos == true) ? WindowItem.Settings.ArrowXPos : xPosOffsetDefault;
            switch (placementOption)
            {
                case PlacementOption.Center:
                    XPos = WindowItem.X + WindowItem.XSize * xPosOffsetCurr - XSize / 2.0;
                    break;
                case PlacementOption.Left:
                    XPos = WindowItem.X + xPosOffsetCurr;
                    break;
                case PlacementOption.Right:
                    XPos = WindowItem.X + WindowItem.XSize - XSize - xPosOffsetCurr;
                    break;
            }

            // Check not outside window borders
            if (XPos < WindowItem.X)
            {
                XPos = WindowItem.X;
            }
            if (XPos + XSize > WindowItem.X + WindowItem.XSize)
            {
                XPos = WindowItem.X + WindowItem.XSize - XSize;
            }

            // SWP_NOSIZE makes the zero size arguments ignored; the casts truncate fractions.
            Win32Native.SetWindowPos(Hwnd, new IntPtr(-1), (int)XPos, (int)YPos, 0, 0, Win32Api.SWP_NOACTIVATE | Win32Api.SWP_NOSIZE);
        }
        #endregion

        #region Mouse Events
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseHover = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseHover = false;
        }

        private void OnMouseDown()
        {
            xyMouseClientPos.X = WindowManager.MousePos.X;
            xyMouseClientPos.Y = WindowManager.MousePos.Y;
            // For example, a mouse at screen X 500 over an arrow whose left edge is 480 gives a
            // client X of 20.
            Win32Native.ScreenToClient(Hwnd, ref xyMouseClientPos);

            IsDragging = true;
        }
        private void OnMouseUp()
        {
            // Move the arrow x position offset to configuration
            switch (placementOption)
            {
                case PlacementOption.Center:
                    // Inverse of SyncPosition's Center formula: a mouse at 520 with grab 20,
                    // window X 100, width 800 and arrow 40 gives (520-100-20+20)/800=0.525, which
                    // maps back to 500.
                    WindowItem.Settings.ArrowXPos = (WindowManager.MousePos.X - WindowItem.X - xyMouseClientPos.X + XSize * 0.5) / WindowItem.XSize;
                    break;
                case PlacementOption.Left:
                    // Pixel distance from the window's left edge to the arrow's left edge, using
                    // the unclamped mouse position; SyncPosition clamps it again.
                    WindowItem.Settings.ArrowXPos = WindowManager.MousePos.X - WindowItem.X - xyMouseClientPos.X;
                    break;
                case PlacementOption.Right:
                    // Pixel distance from the arrow's right edge, mouse X minus grab plus XSize,
                    // to the window's right edge.
                    WindowItem.Settings.ArrowXPos = (WindowItem.X + WindowItem.XSize) - WindowManager.MousePos.X + xyMouseClientPos.X - XSize;
                    break;
            }

            WindowItem.RequestUpdateArrowXpos();

            IsDragging = false;
        }
        private void OnMouseMove()
        {
            // Move messages only reposition the arrow between button-down and button-up.
            if (IsDragging == false)
            {
                return;
            }

            XPos = WindowManager.MousePos.X - xyMouseClientPos.X;

            // Check not outside window borders
            if (XPos < WindowItem.X)
            {
                XPos = WindowItem.X;
            }
            if (XPos + XSize > WindowItem.X + WindowItem.XSize)
            {
                XPos = WindowItem.X + WindowItem.XSize - XSize;
            }

            // Only X follows the mouse; YPos stays at the value SyncPosition last set.
            Win32Wrapper.WinMove(Hwnd, (int)XPos, (int)YPos);
        }
        #endregion

        #region Context Menu
        // ContextMenu was open contrary to ContextMenu.Opened which doesn't really call when some modal windows are open. So we'll use the former.
        private void AcrylicContextMenu_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            log.Debug("Context menu opening");
            IsContextMenuOpen = true;
        }

        private void AcrylicContextMenu_ContextMenuClosing(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            log.Debug("Context menu closing");
            IsContextMenuOpen = false;
        }

        #region Context menu events
        private void SaveWindowConfiguration_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("Save window configuration event");
            WindowItem.RequestSaveWindowConfig();
        }
        #endregion

        #endregion
    }
}
