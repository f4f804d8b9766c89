using System;
using System.Collections.Generic;
using System.Security.Policy;
using WindowTop;
using WindowTopUI.DataUnits;
using WindowTopUI.Helpers;

namespace WindowTopUI.Logic
{
    /// <summary>
    /// Local state of one tracked window. Request methods only send a command; the On methods
    /// change state when the companion reports back.
    /// </summary>
    public class WindowItem
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public IntPtr Hwnd { get; } // hwnd
        public String ProcessName { get; private set; } // Process Name of this window
        public WindowSettings Settings { get; private set; }

        //Window Position
        public int X { get; private set; }
        public int Y { get; private set; }
        public int XSize { get; private set; }
        public int YSize { get; private set; }

        Rect rect;

        // Window Configs
        public bool IsShrinkMode { get; private set; } = false; // Shrink mode currently
        public bool IsDarkMode { get; private set; } = false; // Dark mode currently
        public bool IsOpacityMode { get; private set; } = false; // Transparency by the transparency dll mode currently (return opacity)
        public bool IsClickThrough { get; private set; } = false; // Marker for if click through window is enabled for this window
        public bool IsSetTopMode { get; private set; } = false; // Setting Window to top mode currently
        public bool IsShrinkBox { get; private set; } = false; //Is this Shrunk window (window info of shrunk window)
        public bool IsGlassMode { get; private set; } = false;

        public double GlassBackgroundLevel { get; private set; }

        /// <summary>
        /// Byte alpha where 255 is fully opaque; 192 is the default used when opacity is turned on.
        /// </summary>
        public byte OpacityLevel { get; private set; } = 192;

        public int GlassBlurLevel { get; private set; } = 1;

        public double GlassBrightnessLevel { get; private set; } = 0.75;

        public bool GlassIsDarkBackground { get; private set; } = true;

        public double GlassImagesLevel { get; private set; } = 1;

        public double GlassTextsLevel { get; private set; } = 1;

        public WindowItem(IntPtr hwnd, bool isShrinkBox = false) // Create new windows item
        {
            this.Hwnd = hwnd;
            // Shrunk boxes share one settings entry under a fixed name instead of a real process
            // name.
            if (isShrinkBox == false)
            {
                System.Diagnostics.Process p = Win32Wrapper.GetProcessByHwnd(hwnd);
                this.ProcessName = p.ProcessName + ".exe";
            }
            else
                this.ProcessName = "WT_SHRINKBOX";

            // Uses the shared per-process cache, so windows of the same executable share one
            // settings object.
            this.Settings = WindowTopUI.Logic.Settings.Windows.GetWindowSettings(ProcessName); //Load settings for process
            this.IsShrinkBox = isShrinkBox; // Is this window a shrunk box window ?
            UpdatePos();
        }

        public void OnWindowRemove()
        {

        }

        /// <summary>
        /// Reads the window rectangle; with monitor rectangles it also snaps a maximized window to
        /// its monitor.
        /// </summary>
        public void UpdatePos(List<Rect> monitorsRects = null)
        {
            //Window position
            rect = new Rect();
            Win32Native.GetWindowRect(this.Hwnd, ref rect); //Do not use unmanaged version
            X = rect.Left;
            Y = rect.Top;
            XSize = rect.Right - rect.Left;
            YSize = rect.Bottom - rect.Top;

            if (monitorsRects == null || monitorsRects.Count == 0) // If no rect passed to this update do not use it
                return;

            uint style = Win32Wrapper.GetWindowStyle(this.Hwnd);
            // A maximized window can report a rectangle that overruns its monitor, so it is
            // replaced by the monitor that holds its centre.
            if ((style & (uint)WindowStyles.WS_MAXIMIZE) != 0)
            {
                //Fix window pos and size to fit monitor if window is maximized, because getwindowpos return negitive pos for more than 1 monitor, and bigger size based on the value
                //Get window middle x and y
                int middleX = X + XSize / 2;
                // Example: X -8 and XSize 1936 give middleX 960, which lies on the monitor from 0
                // to 1920.
                int middleY = Y + YSize / 2;

                //Find a monitor that contain the middle
                foreach (Rect item in monitorsRects) //Find witch window is the point exists
                {
                    if (middleX >= item.Left && middleX <= item.Right &&
                        middleY >= item.Top && middleY <= item.Bottom)
                    {
                        //item hold current monitor rectancle data
                        //Fix pos and size
                        X = item.Left;
                        Y = item.Top;
                        XSize = item.Right - item.Left;
                        YSize = item.Bottom - item.Top;
                        break;
                    }
                }
            }
        }

        internal void OnSetShrink(bool enabled)
        {
            this.IsShrinkMode = enabled;
        }

        public void SetShrink(bool enable) 
        {
            App.IPC.SendShrinkCommand(this.Hwnd, enable);
        }

        public void OnSetDark(bool enabled)
        {
            this.IsDarkMode = enabled;
            // Dark and glass exclude each other, so turning dark on clears glass; OnGlassEnabled
            // does the reverse.
            if (enabled)
                this.IsGlassMode = false;
        }
        //From tray icon or other place
        public void RequestSetDark(bool enable)
        {
            App.IPC.SendSetDarkCommand(this.Hwnd, enable);
        }

        public void OnSetTop(bool enabled)
        {
            this.IsSetTopMode = enabled;
        }

        public void RequestSetTop(bool enable)
        {
            App.IPC.SendSetSetTopCommand(this.Hwnd, enable);
        }

        public void OnSetOpacityEnabled(bool enabled)
        {
            this.IsOpacityMode = enabled;
        }

        public void OnSetOpacityLevelChanged(byte level)
        {
            // Only values below 255 are kept, so 255 leaves the previous level.
            if (level < 255) //Set percent
                this.OpacityLevel = level;
        }

        public void RequestSetOpacity(bool enable, byte level = 192)//From tray icon or other place
        {
            App.IPC.SendOpacityCommand(this.Hwnd, enable, level);
        }

        public void OnClickThroughEnabled(bool enabled)
        {
            this.IsClickThrough = enabled;

            // A click-through window is moved to the front of the window list.
            WindowManager.MoveWindowItemToFirst(this); //Move this window to first top most
        }

        public void OpacitySetClickThrough(bool enable) // From UI or Tray icon
        {
            App.IPC.SendOpacityClickThroughCommand(this.Hwnd, enable);
        }

        public void GlassRequestClickThrough(bool enable) // From UI or Tray icon
        {
            App.IPC.SendGlassClickThroughCommand(this.Hwnd, enable);
        }

        public void OnGlassEnabled(bool enabled)
        {
            this.IsGlassMode = enabled;
            if (enabled)
                this.IsDarkMode = false;
        }

        public void RequestSetGlass(bool enable)
        {
            // Sends the current stored glass levels so enabling restores the last values.
            App.IPC.SendEnableGlassCommand(this.Hwnd, enable, this.GlassBlurLevel, this.GlassBrightnessLevel, this.GlassBackgroundLevel, this.GlassIsDarkBackground, this.GlassImagesLevel, this.GlassTextsLevel);
        }

        // OnGlassBlurChange
        // Get the Blur Level in Int
        // Change the slider val
        public void OnGlassBlurChange(int level)
        {
            this.GlassBlurLevel = level;
        }

        // RequestGlassSetBlur
        public void RequestGlassSetBlur(int level)
        {
            App.IPC.SendGlassBlurLevelCommand(this.Hwnd, level);
        }

        // OnGlassBrightnessChange
        // Get the BlurOpacity Level in Double
        // Change the slider val
        public void OnGlassBrightnessChange(double level)
        {
            this.GlassBrightnessLevel = level;

        }

        // RequestGlassSetBrightness
        public void RequestGlassSetBrightness(double level)
        {
            App.IPC.SendGlassBrightnessLevelCommand(this.Hwnd, level);
        }
        
        // OnGlassBackgroundChange
        // Get the BackgroundLevel Level in Double
        // Change the slider val
        public void OnGlassBackgroundChange(double level)
        {
            this.GlassBackgroundLevel = level;
        }

        // RequestGlassSetBackground
        public void RequestGlassSetBackground(double level)
        {
            App.IPC.SendGlassBackgroundLevelCommand(this.Hwnd, level);
        }

        // OnGlassDarkBackgroundEnabled
        // call when toggel dark background button
        public void OnGlassDarkBackgroundEnabled(bool enabled)
        {
            this.GlassIsDarkBackground = enabled;
        }

        // RequestGlassSetDarkBackground
        public void RequestGlassSetDarkBackground(bool enable)
        {
            App.IPC.SendEnableGlassDarkBackgroundCommand(this.Hwnd, enable);
        }

        // OnGlassImageLevelChange
        // Get the ImagesLevel in Double
        // Change the slider val
        public void OnGlassImageLevelChange(double level)
        {
            this.GlassImagesLevel = level;
        }

        // RequestGlassSetImageLevel
        public void RequestGlassSetImageLevel(double level)
        {
            App.IPC.SendGlassImageLevelCommand(this.Hwnd, level);
        }

        // OnGlassTextLevelChange
        // Get the TextsLevel in Double
        // Change the slider val
        public void OnGlassTextLevelChange(double level)
        {
            this.GlassTextsLevel = level;
        }

        // RequestGlassSetTextLevel
        public void RequestGlassSetTextLevel(double level)
        {
            App.IPC.SendGlassTextLevelCommand(this.Hwnd, level);
        }

        public void OnSaveWindowConfig()
        {
            log.Trace("OnSaveWindowConfig");
        }

        public void RequestSaveWindowConfig()
        {
            App.IPC.SendSaveWindowConfigurationCommand(this.Hwnd);
        }

        public void RequestUpdateArrowXpos()
        {
            // Sends the saved arrow position, which is 0 when none was saved or loaded.
            App.IPC.SendArrowXposChangeCommand(this.Hwnd, Settings.ArrowXPos);
        }
    }
}
