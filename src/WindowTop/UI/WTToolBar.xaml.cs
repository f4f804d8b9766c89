/*
 * Drives a floating acrylic toolbar for one tracked window. It sits under an arrow marker and lets
 * the user toggle set-top, shrink, dark, opacity and glass modes. Assigning a WindowItem through
 * the WindowItem property syncs each button's selected style and the popup controls from that
 * item's state. Button clicks and slider or checkbox changes then flow back as requests on the
 * same item. ShowToolBar measures the toolbar, centers it under WindowManager.TopArrow and starts
 * a repeating timer that hides it when the tracked window moves or the mouse leaves the arrow's
 * band. Two one-shot timers open and close the opacity and glass popups after half a second of
 * hovering, and their popup-open flags also keep the toolbar from auto-hiding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using NLog;
using WindowTopUI.Helpers;
using WindowTopUI.Logic;

namespace WindowTop.UI
{
    public partial class WTToolBar : SourceChord.FluentWPF.AcrylicWindow
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Win32 SetWindowPos arguments: HWND_TOPMOST places the window above all non-topmost
        /// windows, and the three flags keep its size, position and activation unchanged.
        /// </summary>
        private const int HWND_TOPMOST = -1;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// Tracked window; assigning it through WindowItem resyncs all button and popup state.
        /// ShowToolBar and the click handlers dereference it, so one has to be set before the
        /// toolbar is shown or used.
        /// </summary>
        private WindowItem windowItem;
        public WindowItem WindowItem
        {
            get { return windowItem; }
            set { SetWindowItem(value); }
        }
        public bool IsShown { get; set; }
        public IntPtr Hwnd { get; }
        /// <summary>
        /// Measured toolbar width in pixels; -1 means it has not been measured yet, which is how
        /// ShowToolBar knows to take the first measurement.
        /// </summary>
        private double xSize = -1;

        private System.Timers.Timer autoHideTimer;
        /// <summary>
        /// Last selected state applied to each button's style; the Enable and Update methods
        /// compare against these so a style is only swapped when the state actually changes.
        /// </summary>
        private bool setShrinkButtonSelected;
        private bool setTopButtonSelected;
        private bool setDarkButtonSelected;
        private bool setOpacityButtonSelected;
        private bool setGlassButtonSelected;

        private System.Timers.Timer timerShowOpacityPopup;
        /// <summary>
        /// Mirrors of the popups' IsOpen, written on the UI thread by the popup timers.
        /// AutoHideEvent reads them to keep the toolbar up while a popup is open. The glass
        /// handlers read glassPopupOpen to ignore control changes made while syncing.
        /// </summary>
        private bool opacityPopupOpen;
        private System.Timers.Timer timerShowGlassPopup;
        private bool glassPopupOpen;

        /// <summary>
        /// Mouse and tracked-window position, taken at show time and refreshed by each auto-hide
        /// tick, so a tick can tell whether the mouse moved or the window was dragged.
        /// </summary>
        private int lastMouseXpos;
        private int lastMouseYpos;
        private int lastWindowXpos;
        private int lastWindowYpos;

        /// <summary>
        /// Set by LoadSettings from the configured menu; ShowToolBar consults showShrinkButton to
        /// decide whether the shrink button may appear.
        /// </summary>
        private bool showSetTopButton = true;
        private bool showShrinkButton = true;
        private bool showSetDarkButton = true;
        private bool showOpacityButton = true;
        private bool showGlassButton = true;

        public WTToolBar()
        {
            log.Debug("Creating WTToolBar UI");
            InitializeComponent();
            windowItem = null;

            // Show once while invisible so the window handle gets created
            this.Opacity = 0;
            this.Show();
            // The handle is read right after Show so that it is valid; Hwnd is get-only, so this
            // is its only assignment and every later SetWindowPos and GetWindowRect call targets
            // it.
            Hwnd = new WindowInteropHelper(this).Handle;

            this.Hide();
            this.Opacity = 255;

            // Repeating 500 ms tick (AutoReset keeps its default) that decides whether to hide the
            // toolbar; it stays off until ShowToolBar enables it, and its Elapsed handler runs on
            // a thread-pool thread, not the UI thread.
            autoHideTimer = new System.Timers.Timer();
            autoHideTimer.Elapsed += new System.Timers.ElapsedEventHandler(AutoHideEvent);
            autoHideTimer.Interval = 500;

            // One-shot 500 ms delay whose firing toggles the popup; the hover handlers enable or
            // disable it to open the popup on hover and close it after the mouse leaves.
            timerShowOpacityPopup = new System.Timers.Timer();
            timerShowOpacityPopup.Elapsed += new System.Timers.ElapsedEventHandler(ShowHideOpacityPopup);
            timerShowOpacityPopup.AutoReset = false;
            timerShowOpacityPopup.Interval = 500;
            timerShowOpacityPopup.Enabled = false;

            timerShowGlassPopup = new System.Timers.Timer();
            timerShowGlassPopup.Elapsed += new System.Timers.ElapsedEventHandler(ShowHideGlassPopup);
            timerShowGlassPopup.AutoReset = false;
            timerShowGlassPopup.Interval = 500;
            timerShowGlassPopup.Enabled = false;

            LoadSettings();
        }

        /// <summary>
        /// Rebuilds the layout from Settings.ToolBar.MenuButtons: every button is first collapsed
        /// and unflagged, then each listed entry shows its button in grid column index + 1, so list
        /// order is column order. For example [Opacity, SetTop] puts opacity in column 1 and
        /// set-top in column 2, leaving shrink, dark and glass collapsed. A duplicated entry ends
        /// in the column of its last occurrence, and an entry with no matching case adds nothing.
        /// </summary>
        public void LoadSettings()
        {
            // Prepare the toolbar buttons
            List<ToolbarMenuButtons> toolBarMenu = Settings.ToolBar.MenuButtons;
            shrinkButton.Visibility = setDarkButton.Visibility = setTopButton.Visibility = opacityButton.Visibility =
                glassButton.Visibility = Visibility.Collapsed;
            showSetTopButton = showOpacityButton = showShrinkButton = showSetDarkButton = showGlassButton = false;

            for (int toolBarIndex = 0; toolBarIndex < toolBarMenu.Count; ++toolBarIndex)
            {
                Button currentButton = null;
                switch (toolBarMenu[toolBarIndex])
                {
                    case ToolbarMenuButtons.SetTop:
                        currentButton = setTopButton;
                        showSetTopButton = true;
                        break;
                    case ToolbarMenuButtons.Opacity:
                        currentButton = opacityButton;
                        showOpacityButton = true;
                        break;
                    case ToolbarMenuButtons.Shrink:
                        currentButton = shrinkButton;
                        showShrinkButton = true;
                        break;
                    case ToolbarMenuButtons.SetDark:
                        currentButton = setDarkButton;
                        showSetDarkButton = true;
                        break;
                    // Glass is shown only when Settings.ProFeatures.Glass is on; otherwise
                    // currentButton stays null and that column stays empty.
                    case ToolbarMenuButtons.Glass:
                        if (Settings.ProFeatures.Glass)
                        {
                            currentButton = glassButton;
                            showGlassButton = true;
                        }
                        break;
                }
                if (currentButton != null)
                {
                    Grid.SetColumn(currentButton, toolBarIndex + 1);
                    currentButton.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Pushes the tracked window's modes into every button style and popup control. The opacity
        /// slider handler skips these writes while IsShown is false, and the glass handlers skip
        /// them while the glass popup is closed, so the sync is not sent back as requests.
        /// </summary>
        private void UpdateUiFromCurrentWindow()
        {
            UpdateShrinkButtonUI();
            UpdateSetTopButtonUI();
            UpdateSetDarkButtonUI();
            UpdateOpacityButtonUI();
            UpdateGlassButtonUI();
        }

        /// <summary>
        /// Stores the item before syncing, since every Update method reads this.windowItem.
        /// </summary>
        private void SetWindowItem(WindowItem windowItem)
        {
            this.windowItem = windowItem;
            UpdateUiFromCurrentWindow();
        }

        /// <summary>
        /// Raises the toolbar to the top of the z-order without moving, resizing or activating it,
        /// so the window the user works in keeps activation.
        /// </summary>
        public void MoveToTop()
        {
            // Workaround to always have the toolbar under the cursor
            Win32Native.SetWindowPos(
                Hwnd, new IntPtr(HWND_TOPMOST), 0, 0,
                0, 0,
                SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE);
        }

        public void ShowToolBar()
        {
            // Measures the real toolbar width by parking the window just past the right edge of
            // the last entry in AvailableMonitors, showing it there with only its position
            // changed, then reading its bounds. If GetWindowRect fails, xSize keeps its old value,
            // which may still be -1.
            void UpdateXsize()
            {
                // Calculate the new size of the toolbar
                WindowTopUI.DataUnits.Rect right = WindowManager.AvailableMonitors[WindowManager.AvailableMonitors.Count - 1];
                Win32Native.SetWindowPos(Hwnd, new IntPtr(HWND_TOPMOST), right.Right + 1, right.Top + 1, // + 1 to avoid glitch
                    0, 0,
                    SWP_NOACTIVATE | SWP_NOSIZE);
                this.Show();

                // Get it back from the window
                WindowTopUI.DataUnits.Rect toolbarSize = new WindowTopUI.DataUnits.Rect();
                if (!Win32Native.GetWindowRect(Hwnd, ref toolbarSize))
                {
                    log.Error("Failed to update xSize of the toolbar");
                    return;
                }
                // The right edge is exclusive: Left 100 and Right 300 give a width of 200.
                xSize = toolbarSize.Right - toolbarSize.Left;
            }

            // Don't show and even don't update in shrink mode
            if (windowItem.IsShrinkMode)
            {
                return;
            }

            if (xSize == -1)
            {
                // First time, update size, vital for placement of the toolbar
                UpdateXsize();
            }

            // Check Shrink icon visibility
            UpdateUiFromCurrentWindow();
            // The shrink button appears only when configured and the item is not a shrink box; any
            // change of its visibility changes the toolbar width, so xSize is measured again
            // before placement.
            if (showShrinkButton && !windowItem.IsShrinkBox)
            {
                if (shrinkButton.Visibility != Visibility.Visible)
                {
                    shrinkButton.Visibility = Visibility.Visible;
                    UpdateXsize();
                }
            }
            else if (shrinkButton.Visibility != Visibility.Collapsed)
            {
                shrinkButton.Visibility = Visibility.Collapsed;
                UpdateXsize();
            }

            // Move the toolbar just under the arrow
            Win32Native.SetWindowPos(Hwnd, new IntPtr(HWND_TOPMOST),
                (int)(WindowManager.TopArrow.XPos + WindowManager.TopArrow.XSize / 2.0 - xSize / 2),
                (int)(WindowManager.TopArrow.YPos + WindowManager.TopArrow.YSize),
                0, 0,
                SWP_NOACTIVATE | SWP_NOSIZE);
            // The toolbar now sits centered under the arrow: x = arrow X + half the arrow width -
            // half the toolbar width, y = arrow bottom. An arrow at X 500 that is 40 wide and a
            // 200-pixel toolbar give x = 500 + 20 - 100 = 420. Show makes it visible there and
            // MoveToTop raises it once more.
            this.Show();
            MoveToTop();

            // Init vars for AutoHide
            autoHideTimer.Enabled = true;
            // Baseline for the first AutoHideEvent tick.
            lastMouseXpos = WindowManager.MousePos.X;
            lastMouseYpos = WindowManager.MousePos.Y;
            lastWindowXpos = windowItem.X;
            lastWindowYpos = windowItem.Y;
            IsShown = true;
        }

        /// <summary>
        /// Only collapses the window and clears IsShown; the auto-hide timer is left as it is, and
        /// AutoHideEvent disables it itself after hiding.
        /// </summary>
        public void HideToolBar()
        {
            this.Visibility = Visibility.Collapsed;
            IsShown = false;
        }

        // Timer to hide the toolbar when the mouse is no longer around it
        private void AutoHideEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Check if so many things changed, the window is moving or is closed, so we hide
            if (windowItem.X == lastWindowXpos && windowItem.Y == lastWindowYpos)
            {
                // Check by looking at any window mouse move
                bool mouseMoved = lastMouseXpos != WindowManager.MousePos.X || lastMouseYpos != WindowManager.MousePos.Y;
                // The snapshot is refreshed every tick, so mouseMoved compares against the
                // previous tick, about 500 ms earlier, rather than against show time.
                lastMouseXpos = WindowManager.MousePos.X;
                lastMouseYpos = WindowManager.MousePos.Y;
                // An open popup holds the toolbar up without restarting the timer; the next tick
                // checks again.
                if (opacityPopupOpen || glassPopupOpen)
                {
                    return;
                }
                // The toolbar stays only while the mouse is in the band from the arrow's top to 4
                // pixels below its bottom and either moved since the last tick or is horizontally
                // over the arrow. For an arrow at Y 10 that is 20 tall, the band is Y 10 to 34. A
                // still mouse beside the arrow, anything outside the band, or a moved window falls
                // through to hiding.
                if (WindowManager.MousePos.Y >= WindowManager.TopArrow.YPos && // area above the icons
                    WindowManager.MousePos.Y <= WindowManager.TopArrow.YPos + WindowManager.TopArrow.YSize + 4)
                {
                    if (mouseMoved || (WindowManager.MousePos.X >= WindowManager.TopArrow.XPos && WindowManager.MousePos.X <= WindowManager.TopArrow.XPos + WindowManager.TopArrow.XSize))
                    {
                        // Restarting resets the countdown so the next check comes a full 500 ms
                        // later.
                        autoHideTimer.Interval = 500;
                        autoHideTimer.Stop();
                        autoHideTimer.Start();
                        return;
                    }
                }
            }
            
            // Hide the toolbar
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // This handler runs on a timer thread and WPF windows may only be changed from
                // their UI thread, hence the dispatcher; the timer is then disabled until the next
                // ShowToolBar.
                HideToolBar();
                autoHideTimer.Enabled = false;
            }));
        }
        
        /// <summary>
        /// While the mouse is over the toolbar itself the auto-hide countdown is stopped; leaving
        /// restarts it, so the band checks resume from then on.
        /// </summary>
        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            autoHideTimer.Stop();
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            autoHideTimer.Start();
        }

        /// <summary>
        /// Selection is shown only by swapping between these two style resources; the as-cast
        /// yields null if the resource is not a Style.
        /// </summary>
        private void SetButtonSelectedStyle(Button button, bool enable)
        {
            button.Style = FindResource(enable ? "SoftSelectedButtonStyle" : "SoftButtonStyle") as Style;
        }
        
        #region Dark Button

        /// <summary>
        /// Restyles only on an actual state change, so calling it with the current state does
        /// nothing.
        /// </summary>
        private void EnableSetDarkButton(bool enable)
        {
            if (setDarkButtonSelected != enable)
            {
                setDarkButtonSelected = enable;
                SetButtonSelectedStyle(setDarkButton, enable);
            }
        }

        private void UpdateSetDarkButtonUI()
        {
            EnableSetDarkButton(windowItem.IsDarkMode);
        }

        /// <summary>
        /// Toggles dark mode, and turning it on also deselects the opacity and glass buttons. For
        /// those two only the button styles change; the window item receives just the dark request.
        /// </summary>
        private void SetDarkButton_Click(object sender, RoutedEventArgs e)
        {
            EnableSetDarkButton(!setDarkButtonSelected);
            if (setDarkButtonSelected)
            {
                EnableOpacityButton(false);
                EnableGlassButton(false);
            }
            windowItem.RequestSetDark(setDarkButtonSelected);
            SetButtonSelectedStyle(setDarkButton, setDarkButtonSelected);
        }
        #endregion

        #region Shrink Button

        /// <summary>
        /// Same compare-then-restyle pattern as the other Update methods, keyed on IsShrinkMode.
        /// </summary>
        private void UpdateShrinkButtonUI()
        {
            if (setShrinkButtonSelected != windowItem.IsShrinkMode)
            {
                setShrinkButtonSelected = windowItem.IsShrinkMode;
                SetButtonSelectedStyle(shrinkButton, setShrinkButtonSelected);
            }
        }

        /// <summary>
        /// Flips the flag and asks the item to shrink or restore, then blocks the UI thread for 500
        /// ms before hiding the toolbar.
        /// </summary>
        private void ShrinkButton_Click(object sender, RoutedEventArgs e)
        {
            setShrinkButtonSelected = !setShrinkButtonSelected;
            windowItem.SetShrink(setShrinkButtonSelected);
            System.Threading.Thread.Sleep(500);
            HideToolBar();
            return;
        }
        #endregion

        // Opacity Button and Settings
        #region Opacity Button

        private void SetOpacityValue(byte level, bool updateSlider)
        {
            // Turns a byte level 0 to 255 into a rounded percentage label and, when asked, into
            // the slider's 0.0 to 1.0 range: 192 gives 192 / 255 = 0.753, shown as 75%. The slider
            // handler passes false so it does not write back the slider it is reading.
            int percentage = (int)Math.Round(level / 255.0 * 100);
            opacitySliderLabel.Text = percentage.ToString() + "%";
            if (updateSlider)
            {
                opacitySlider.Value = level / 255.0;
            }
        }

        private void EnableOpacityButton(bool enable)
        {
            if (setOpacityButtonSelected != enable)
            {
                setOpacityButtonSelected = enable;
                SetButtonSelectedStyle(opacityButton, enable);
            }
        }

        private void UpdateOpacityButtonUI()
        {
            EnableOpacityButton(windowItem.IsOpacityMode);
            if (opacityClickThroughCheckbox.IsChecked != windowItem.IsClickThrough)
            {
                opacityClickThroughCheckbox.IsChecked = windowItem.IsClickThrough;
            }
            // A level of 255 is fully opaque, so the slider is preset to 192 (75%) as the starting
            // point for the next change instead of sitting at 100%.
            if (windowItem.OpacityLevel < 255)
            {
                SetOpacityValue(windowItem.OpacityLevel, true);
            }
            else
            {
                SetOpacityValue(192, true);
            }
        }

        /// <summary>
        /// Toggles opacity mode at the item's current level. Turning it on deselects dark and
        /// glass, and turning it off unchecks both click-through boxes.
        /// </summary>
        private void OpacityButton_Click(object sender, RoutedEventArgs e)
        {
            EnableOpacityButton(!setOpacityButtonSelected);
            if (setOpacityButtonSelected)
            {
                EnableSetDarkButton(false);
                EnableGlassButton(false);
            }
            else
            {
                // cancel click-through
                opacityClickThroughCheckbox.IsChecked = false;
                glassClickThroughCheckbox.IsChecked = false;
            }

            windowItem.RequestSetOpacity(setOpacityButtonSelected, windowItem.OpacityLevel);
            SetButtonSelectedStyle(opacityButton, setOpacityButtonSelected);
        }

        /// <summary>
        /// Hovering arms the one-shot timer, so the popup opens after 500 ms unless the mouse
        /// leaves first; nothing is armed if the popup is already open.
        /// </summary>
        private void OpacityButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (opacityPopup.IsOpen)
            {
                return;
            }
            timerShowOpacityPopup.Enabled = true;

        }

        /// <summary>
        /// With the popup open, leaving the button arms the timer so the popup closes after 500 ms
        /// unless the mouse reaches the popup, whose MouseEnter disarms it. With the popup closed,
        /// leaving cancels a pending open.
        /// </summary>
        private void OpacityButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (opacityPopup.IsOpen)
            {
                // restarting the logic to do a the check if it was open or not
                timerShowOpacityPopup.Enabled = true;
                return;
            }
            timerShowOpacityPopup.Enabled = false;
        }

        /// <summary>
        /// Runs on a timer thread, so the toggle is marshalled to the UI thread. opacityPopupOpen
        /// is updated right after it so AutoHideEvent sees the new state, and the timer is disabled
        /// because each arming toggles only once.
        /// </summary>
        private void ShowHideOpacityPopup(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WpfHelperHacks.SetAlignment();
                opacityPopup.IsOpen = !opacityPopup.IsOpen;
                opacityPopupOpen = opacityPopup.IsOpen;
                timerShowOpacityPopup.Enabled = false;
            }));
        }

        private void OpacityPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            //Restart the logic
            timerShowOpacityPopup.Enabled = true;
        }

        private void OpacityPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            //Stop the logic so that the toolbar popup won't be closed
            timerShowOpacityPopup.Enabled = false;
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes while no item is set or the toolbar is not marked shown, which
            // covers the sync that ShowToolBar runs before it sets IsShown.
            if (windowItem == null || !IsShown)
            {
                return;
            }
            // Range is from 0.0 to 1.0
            byte value = (byte)(opacitySlider.Value * 255);
            // The cast truncates: a slider at 0.5 gives 127.5 and sends 127. Only a slider at
            // exactly 1.0 reaches 255, which turns opacity mode off while still passing the level.
            bool enable = value < 255;
            SetOpacityValue(value, false);
            SetButtonSelectedStyle(opacityButton, enable);
            setOpacityButtonSelected = enable;
            windowItem.RequestSetOpacity(enable, value);
        }

        /// <summary>
        /// Passes the box's new checked state to the item and writes the same value back to the
        /// box.
        /// </summary>
        private void ClickThroughCheckbox_Click(object sender, RoutedEventArgs e)
        {
            bool enableClickThrough = opacityClickThroughCheckbox.IsChecked.Value;
            windowItem.OpacitySetClickThrough(enableClickThrough);
            opacityClickThroughCheckbox.IsChecked = enableClickThrough;
        }

        #endregion

        #region SetTop Button
        /// <summary>
        /// Same pattern, keyed on IsSetTopMode.
        /// </summary>
        private void UpdateSetTopButtonUI()
        {
            if (setTopButtonSelected != windowItem.IsSetTopMode)
            {
                setTopButtonSelected = windowItem.IsSetTopMode;
                SetButtonSelectedStyle(setTopButton, setTopButtonSelected);
            }
        }

        /// <summary>
        /// Set-top toggles independently and does not deselect dark, opacity or glass.
        /// </summary>
        private void SetTopButton_Click(object sender, RoutedEventArgs e)
        {
            setTopButtonSelected = !setTopButtonSelected;
            windowItem.RequestSetTop(setTopButtonSelected);
            SetButtonSelectedStyle(setTopButton, setTopButtonSelected);
            return;
        }

        #endregion

        #region Glass Settings and Button

        /// <summary>
        /// Besides the button style, loads every glass popup control from the item. The slider
        /// writes raise ValueChanged, and those handlers return early while glassPopupOpen is
        /// false.
        /// </summary>
        private void UpdateGlassButtonUI()
        {
            // Button
            if (setGlassButtonSelected != windowItem.IsGlassMode)
            {
                setGlassButtonSelected = windowItem.IsGlassMode;
                SetButtonSelectedStyle(glassButton, setGlassButtonSelected);
            }

            // Current settings
            GlassSlider_Blur_UpdateText(windowItem.GlassBlurLevel);
            GlassSlider_Blur_UpdateSlider(windowItem.GlassBlurLevel);

            UpdatePercentageText(windowItem.GlassBrightnessLevel, BrightnessLevelPercentage);
            UpdatePercentageSlider(windowItem.GlassBrightnessLevel, brightnessSlider);

            UpdatePercentageText(windowItem.GlassBackgroundLevel, backgroundLevelPercentage);
            UpdatePercentageSlider(windowItem.GlassBackgroundLevel, backgroundSlider);
            darkBackgroundCheckbox.IsChecked = windowItem.GlassIsDarkBackground;

            UpdatePercentageText(windowItem.GlassImagesLevel, imagesLevelPercentage);
            UpdatePercentageSlider(windowItem.GlassImagesLevel, imagesLevelSlider);

            UpdatePercentageText(windowItem.GlassTextsLevel, textsLevelPercentage);
            UpdatePercentageSlider(windowItem.GlassTextsLevel, textsLevelSlider);
            glassClickThroughCheckbox.IsChecked = windowItem.IsClickThrough;
        }

        private void EnableGlassButton(bool enable)
        {
            if (setGlassButtonSelected != enable)
            {
                setGlassButtonSelected = enable;
                SetButtonSelectedStyle(glassButton, enable);
            }
        }

        /// <summary>
        /// Toggles glass, and turning it on deselects dark and opacity; unlike the opacity button,
        /// turning it off leaves the click-through boxes as they are.
        /// </summary>
        private void GlassButton_Click(object sender, RoutedEventArgs e)
        {
            EnableGlassButton(!setGlassButtonSelected);
            if (setGlassButtonSelected)
            {
                EnableSetDarkButton(false);
                EnableOpacityButton(false);
            }
            windowItem.RequestSetGlass(setGlassButtonSelected);
        }

        /// <summary>
        /// Same UI-thread toggle as ShowHideOpacityPopup, for the glass popup and glassPopupOpen.
        /// </summary>
        private void ShowHideGlassPopup(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WpfHelperHacks.SetAlignment();
                glassPopup.IsOpen = !glassPopup.IsOpen;
                glassPopupOpen = glassPopup.IsOpen;
                timerShowGlassPopup.Enabled = false;
            }));
        }

        private void GlassPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            //Stop the logic so that the toolbar popup won't be closed
            timerShowGlassPopup.Enabled = false;
        }

        private void GlassPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            //Restart the logic
            timerShowGlassPopup.Enabled = true;
        }


        /// <summary>
        /// Same arm and disarm rules as the opacity button hover handlers.
        /// </summary>
        private void GlassButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (glassPopup.IsOpen)
            {
                return;
            }
            timerShowGlassPopup.Enabled = true;

        }

        private void GlassButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (glassPopup.IsOpen)
            {
                // restarting the logic to do a the check if it was open or not
                timerShowGlassPopup.Enabled = true;
                return;
            }
            timerShowGlassPopup.Enabled = false;
        }

        /// <summary>
        /// Maps blur levels 0, 1 and 2 to translated labels; any other level leaves the previous
        /// text.
        /// </summary>
        private void GlassSlider_Blur_UpdateText(int blurLevel)
        {
            switch (blurLevel)
            {
                case 0: blurLevelPercentage.Text = Unclassified.TxLib.Tx.T("Disabled"); break;
                case 1: blurLevelPercentage.Text = Unclassified.TxLib.Tx.T("Medium"); break;
                case 2: blurLevelPercentage.Text = Unclassified.TxLib.Tx.T("High"); break;
            }
        }

        /// <summary>
        /// The blur slider holds the level directly, unlike the percentage sliders, which are
        /// scaled by 10.
        /// </summary>
        private void GlassSlider_Blur_UpdateSlider(int blurLevel)
        {
            glassSlider.Value = blurLevel;
        }

        /// <summary>
        /// Any glass change made while the popup is open also selects the glass button; the slider
        /// value is truncated to an int level before it is shown and sent.
        /// </summary>
        private void GlassSlider_Blur_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            int level = (int)glassSlider.Value;
            GlassSlider_Blur_UpdateText(level);
            windowItem.RequestGlassSetBlur(level);
        }

        /// <summary>
        /// Glass levels are fractions where 1.0 is 100%, so 0.35 is shown as 35%.
        /// </summary>
        private void UpdatePercentageText(double value, TextBlock textBlock)
        {
            double percentage = Math.Round(value * 100.0);
            textBlock.Text = percentage.ToString() + "%";
        }

        /// <summary>
        /// Percentage sliders run at ten times the stored level, so 0.5 puts the slider at 5; the
        /// ValueChanged handlers divide by 10.0 to undo this.
        /// </summary>
        private void UpdatePercentageSlider(double value, Slider slider)
        {
            slider.Value = value * 10;
        }

        /// <summary>
        /// A brightness slider at 7 gives 0.7, shown as 70% and sent as the brightness level.
        /// </summary>
        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            double value = brightnessSlider.Value / 10.0;
            UpdatePercentageText(value, BrightnessLevelPercentage);
            windowItem.RequestGlassSetBrightness(value);
        }

        /// <summary>
        /// Same scaling as brightness, for the background level.
        /// </summary>
        private void BackgroundSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            double value = backgroundSlider.Value / 10.0;
            UpdatePercentageText(value, backgroundLevelPercentage);
            windowItem.RequestGlassSetBackground(value);
        }

        /// <summary>
        /// Only Click is handled, so the IsChecked write in UpdateGlassButtonUI does not reach
        /// here; the popup guard still applies.
        /// </summary>
        private void DarkBackgroundCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            windowItem.RequestGlassSetDarkBackground(darkBackgroundCheckbox.IsChecked.Value);
        }

        /// <summary>
        /// Same scaling as brightness, for the images level.
        /// </summary>
        private void ImagesLevelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            double value = imagesLevelSlider.Value / 10.0;
            UpdatePercentageText(value, imagesLevelPercentage);
            windowItem.RequestGlassSetImageLevel(value);
        }

        /// <summary>
        /// Same scaling as brightness, for the texts level.
        /// </summary>
        private void TextsLevelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!glassPopupOpen)
            {
                return;
            }
            EnableGlassButton(true);
            double value = textsLevelSlider.Value / 10.0;
            UpdatePercentageText(value, textsLevelPercentage);
            windowItem.RequestGlassSetTextLevel(value);
        }

        /// <summary>
        /// Unlike the other glass controls this has no popup-open guard; it selects the glass
        /// button and then sends the click-through state to the item.
        /// </summary>
        private void GlassClickThroughCheckbox_Click(object sender, RoutedEventArgs e)
        {
            EnableGlassButton(true);
            bool enableClickThrough = glassClickThroughCheckbox.IsChecked.Value;
            windowItem.GlassRequestClickThrough(enableClickThrough);
            glassClickThroughCheckbox.IsChecked = enableClickThrough;
        }

        #endregion
    }
}
