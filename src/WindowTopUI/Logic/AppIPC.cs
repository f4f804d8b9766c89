using System;
using System.Linq;
using System.Windows;
using WindowTopUI.Helpers;
using PipeHelper = WindowTopUI.Helpers.PipeHelper;

namespace WindowTopUI.Logic
{
    /// <summary>
    /// Receives commands from the companion process on one pipe and sends requests on a second
    /// pipe; incoming commands update WindowItem state, outgoing ones only ask the other side to
    /// change a window.
    /// </summary>
    public class AppIPC : PipeHelper.IPipeCallbacks
    {

        /// <summary>
        /// These numeric ids are the wire protocol shared with the companion process, so changing a
        /// value breaks both directions.
        /// </summary>
        enum CommanderAction : int
        {
            /// <summary>
            /// Listed for the protocol but not handled in PipeJobsOnCommand, so it falls through to
            /// the hwnd path.
            /// </summary>
            GetCsharpSoldierInfo = 4, // <-- Give me info about selfand any other window handle you have
                                            // return Win processId, MainWindowHandle, hwnd, EDR, EOR

            // These commands send by C# to ahk
            SetTop = 5, //Set window top or clear it
            SetShrink = 6, //Shrink-toolbox button clicked commandData should be hwnd|true or hwnd|false
            SetDark = 7, //Set dark mode of window, data=hwnd|0-1
            SetOpacity = 8, //Toggle window opacity mode, data=hwnd|0-1[|0-255]
            SetAero = 9, //Toggle window glass mode, data=hwnd|0-1
            SetClickThrough = 10, // Toggle opacity command from toolbar and tray icon/menu, data=hwnd|0-1
            GlassSetBlurLevel = 11, // Set blur level, data=hwnd|0-7
            GlassSetBrightnessLevel = 12, // Set TintOpacity level, data=hwnd|0.0-1.0
            GlassSetBackgroundLevel = 13, // Set BlurOpacity level, data=hwnd|0.0-1.0
            GlassSetDarkBackground = 14, // Set toggle dark background, data=hwnd|0-1
            GlassSetImagesLevel = 15, // Set OpacitMaskLevel level, data=hwnd|0.0-1.0
            GlassSetTextsLevel = 16, // Set MonoChrome level, data=hwnd|0.0-1.0
            GlassSetSetClickThrough = 17, //Set window Glass GlassSetClickThrough should be hwnd|true or hwnd|false
            ArrowXposChange = 18, // On arrow toggle position, data=hwnd|0-x-pos
            SaveWindowConfiguration = 19, // Toggle save window settings in file command from toolbar menu
            ReloadSettings = 20, // Toggle reload settings means settings changed by external app so reload settings
            ReloadWindows = 21, // Toggle reload all windows
        }

        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        PipeHelper.PipeClientHelper pipeListen;
        PipeHelper.PipeClientHelper pipeSender;


        public AppIPC()
        {
        }

        public void Init()
        {
            AppIPC.log.Debug("Init()");

            // Listens on the pipe the companion writes to; this object is passed as the callback
            // so incoming commands reach PipeJobsOnCommand.
            this.pipeListen = new PipeHelper.PipeClientHelper("WINTOP_CSHARP_PROCESS_PIPE_LISTEN", this, 0x1000, 5000); // pipeListen this side have 0x1000 read buffer and pipeAge of 5000
            this.pipeListen.Connect();

            // Sends on the pipe the companion listens on; no callback because this side only
            // writes to it.
            this.pipeSender = new PipeHelper.PipeClientHelper("WINTOP_AUTOIT_PROCESS_PIPE_LISTEN", null, 0x1000, 5000); //pipeSender Other side has 0x1000 read buffer and pipeAge of 5000
            this.pipeSender.Connect();
        }

        /// <summary>
        /// Handles one incoming command. Data is "hwnd|value[|value]" with the hwnd in hex;
        /// commands that carry no hwnd are handled first and return early.
        /// </summary>
        public String PipeJobsOnCommand(int commandId, String commandData)
        {
            // Stays true only for commands that need no hwnd, so their data is never split or
            // parsed.
            bool jobDone = true;

            //If No HWND in data
            switch ((CommanderAction)commandId)
            {
                case CommanderAction.ReloadSettings:
                    AppIPC.log.Debug("Reload settings event called, reloading settings");
                    WindowTop.App.ReloadSettings();
                    break;
                case CommanderAction.ReloadWindows:
                    AppIPC.log.Debug("Reload all windows event");
                    WindowManager.RemoveAllWindows();
                    WindowManager.UpdateMonitorsList();
                    break;
                default:
                    jobDone = false;
                    break;
            }
            if (jobDone) // as fast as possible return
                return null;


            //Split data by | to get hwnd and another stuff
            String[] commandInfo = commandData.Split('|');
            // Parsed as base 16 to match the x16 format used by the Send methods; a data string
            // that is not hex throws here.
            IntPtr hwnd = new IntPtr(Convert.ToInt64(commandInfo[0], 16)); //Convert hwnd to another type
            // Held while looking up or adding the item and changing its state, so other code
            // locking WindowManager.Windows never sees a half-updated item.
            lock (WindowManager.Windows) //lock this then find the window and change its properies
            {
                WindowItem wi = WindowManager.FindWindowItem(hwnd); //find window item by hwnd
                // The companion may report a window this side has not tracked yet, so a live hwnd
                // gets a new item instead of being dropped.
                if (wi == null)
                {
                    //If window item was null for some reason, if sended hwnd is exists so create new window for it, other side could be change sizepos or something out ouf our control
                    if (Win32Wrapper.WinExists(hwnd) == true)
                        wi = WindowManager.AddNewWindow(hwnd); //Add new window if window passed a little tests
                }

                if (wi == null)
                {
                    AppIPC.log.Error("Window not found getting update request about it");
                    return null; //Return if there is no window with that hwnd
                }

                switch ((CommanderAction)commandId)
                {
                    case CommanderAction.SetTop:
                    case CommanderAction.SetShrink:
                    case CommanderAction.SetDark:
                    case CommanderAction.SetOpacity:
                    case CommanderAction.SetAero:
                    case CommanderAction.SetClickThrough:
                    case CommanderAction.GlassSetDarkBackground:
                        // Any non-zero integer means enabled; a missing, non-numeric or empty
                        // value parses to 0 and disables the mode.
                        int parseBoolRes;
                        int.TryParse(commandInfo[1], out parseBoolRes);
                        bool enabled = parseBoolRes != 0;

                        switch ((CommanderAction)commandId)
                        {
                            case CommanderAction.SetTop:
                                wi.OnSetTop(enabled);
                                // Re-raises the toolbar menu after a top-most change so the newly
                                // top-most window does not hide it.
                                if (WindowManager.ToolBarMenu != null && WindowManager.ToolBarMenu.IsShown)
                                    WindowManager.ToolBarMenu.MoveToTop();
                                break;
                            case CommanderAction.SetDark:
                                wi.OnSetDark(enabled);
                                break;
                            case CommanderAction.SetShrink:
                                wi.OnSetShrink(enabled);
                                break;
                            case CommanderAction.SetOpacity:
                                wi.OnSetOpacityEnabled(enabled);
                                //New code for level byte
                                if (commandInfo.Length >= 3)
                                {
                                    byte level;
                                    // A value outside 0-255 or not a number leaves level at 0,
                                    // which is then stored as the opacity level.
                                    byte.TryParse(commandInfo[2], out level);
                                    wi.OnSetOpacityLevelChanged(level);
                                }
                                break;
                            case CommanderAction.SetClickThrough:
                                wi.OnClickThroughEnabled(enabled);
                                break;
                            case CommanderAction.SetAero:
                                wi.OnGlassEnabled(enabled);
                                break;
                            case CommanderAction.GlassSetDarkBackground:
                                wi.OnGlassDarkBackgroundEnabled(enabled);
                                break;
                        }
                        break;
                    case CommanderAction.GlassSetBlurLevel:
                    case CommanderAction.GlassSetBrightnessLevel:
                    case CommanderAction.GlassSetBackgroundLevel:
                    case CommanderAction.GlassSetImagesLevel:
                    case CommanderAction.GlassSetTextsLevel:
                        switch ((CommanderAction)commandId)
                        {
                            // Based on the Index of the string arr
                            // Parse the values of that index.
                            // Pass them to the OnGlassValueChange Functions 
                            case CommanderAction.GlassSetBlurLevel:
                                // Failed parses leave 0, so a malformed value sets the level to 0
                                // rather than keeping the old one.
                                int blur;
                                int.TryParse(commandInfo[1], out blur);
                                wi.OnGlassBlurChange(blur);
                                break;

                            case CommanderAction.GlassSetBrightnessLevel:
                                // double.TryParse uses the current culture, so the decimal
                                // separator has to match what the sender writes.
                                double brightness;
                                double.TryParse(commandInfo[1], out brightness);
                                wi.OnGlassBrightnessChange(brightness);
                                break;

                            case CommanderAction.GlassSetBackgroundLevel:
                                double background;
                                double.TryParse(commandInfo[1], out background);
                                wi.OnGlassBackgroundChange(background);
                                break;

                            case CommanderAction.GlassSetImagesLevel:
                                double images;
                                double.TryParse(commandInfo[1], out images);
                                wi.OnGlassImageLevelChange(images);
                                break;

                            case CommanderAction.GlassSetTextsLevel:
                                double texts;
                                double.TryParse(commandInfo[1], out texts);
                                wi.OnGlassTextLevelChange(texts);
                                break;
                        }
                        break;
                }
            }

            return null;
        }

        // ========= Request A Job of AutoIt in C++ =========
        public void SendSetDarkCommand(IntPtr hwnd, bool enable)
        {
            // Outgoing data uses the same "hwnd in 16 hex digits|flag" layout the receiver above
            // parses.
            AppIPC.log.Debug("SendSetDarkCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.SetDark;
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        public void SendSetSetTopCommand(IntPtr hwnd, bool enable)
        {
            AppIPC.log.Debug("SendSetSetTopCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.SetTop;
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        public void SendShrinkCommand(IntPtr hwnd, bool enable)
        {
            AppIPC.log.Debug("SendShrinkCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.SetShrink;
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            this.pipeSender.SendCommand(cmdId, cmdData);
        }
        
        public void SendOpacityClickThroughCommand(IntPtr hwnd, bool enable) //For Opacity mode
        {
            AppIPC.log.Debug("SendOpacityClickThroughCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.SetClickThrough;
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            // The extra argument asks for a return value; only this click-through request passes
            // it.
            this.pipeSender.SendCommand(cmdId, cmdData, true); //Returns value
        }

        public void SendGlassClickThroughCommand(IntPtr hwnd, bool enable)//For Glass mode
        {
            AppIPC.log.Debug("SendGlassClickThroughCommand({0},{1})", hwnd, enable);
            int commandId = (int)CommanderAction.GlassSetSetClickThrough;
            String commandData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            this.pipeSender.SendCommand(commandId, commandData);
        }

        public void SendOpacityCommand(IntPtr hwnd, bool enable, byte level)
        {
            AppIPC.log.Debug("SendOpacityCommand({0},{1},{2})", hwnd, enable, level);
            int commandId = (int)CommanderAction.SetOpacity;
            String commandData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            if (enable)
                commandData += '|' + level.ToString();
            this.pipeSender.SendCommand(commandId, commandData);
        }

        // This is for enabling the glass and updating the values at the same time
        public void SendEnableGlassCommand(IntPtr hwnd, bool enable, double blur, double bkBrightness, double background, bool darkBackground, double images, double texts)
        {
            AppIPC.log.Debug("SendEnableGlassCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.SetAero;
            // Sends every glass level along with the enable flag so the companion can apply them
            // in one step. Doubles are formatted with the current culture.
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0') + "|" + blur + "|" + bkBrightness + "|"
                             + background + "|" + (darkBackground ? '1' : '0') + "|" + images + "|" + texts;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassBlurLevelCommand
        // Send Blur Level
        // Update Blur Level in GlassIsland DLL
        public void SendGlassBlurLevelCommand(IntPtr hwnd, int level)
        {
            AppIPC.log.Debug("SendGlassBlurLevelCommand({0},{1})", hwnd, level);
            int cmdId = (int)CommanderAction.GlassSetBlurLevel;
            string cmdData = hwnd.ToString("x16") + "|" + level;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassBrightnessLevelCommand
        // Send BlurOpacity Level
        // Update BlurOpacity Level in GlassIsland DLL
        public void SendGlassBrightnessLevelCommand(IntPtr hwnd, double level)
        {
            AppIPC.log.Debug("SendGlassBrightnessLevelCommand({0},{1})", hwnd, level);
            int cmdId = (int)CommanderAction.GlassSetBrightnessLevel;
            string cmdData = hwnd.ToString("x16") + "|" + level;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassBackgroundLevelCommand
        public void SendGlassBackgroundLevelCommand(IntPtr hwnd, double level)
        {
            AppIPC.log.Debug("SendGlassBackgroundLevelCommand({0},{1})", hwnd, level);
            int cmdId = (int)CommanderAction.GlassSetBackgroundLevel;
            string cmdData = hwnd.ToString("x16") + "|" + level;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassDarkBackgroundCommand
        // Toggel Dark Background On/Off
        public void SendEnableGlassDarkBackgroundCommand(IntPtr hwnd, bool enable)
        {
            AppIPC.log.Debug("SendEnableGlassDarkBackgroundCommand({0},{1})", hwnd, enable);
            int cmdId = (int)CommanderAction.GlassSetDarkBackground;
            string cmdData = hwnd.ToString("x16") + "|" + (enable ? '1' : '0');
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassImageLevelCommand
        public void SendGlassImageLevelCommand(IntPtr hwnd, double level)
        {
            AppIPC.log.Debug("SendGlassImageLevelCommand({0},{1})", hwnd, level);
            int cmdId = (int)CommanderAction.GlassSetImagesLevel;
            string cmdData = hwnd.ToString("x16") + "|" + level;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // SendGlassTextLevelCommand
        public void SendGlassTextLevelCommand(IntPtr hwnd, double level)
        {
            AppIPC.log.Debug("SendGlassTextLevelCommand({0},{1})", hwnd, level);
            int cmdId = (int)CommanderAction.GlassSetTextsLevel;
            string cmdData = hwnd.ToString("x16") + "|" + level;
            this.pipeSender.SendCommand(cmdId, cmdData);
        }

        // Save window configuration Command
        public void SendSaveWindowConfigurationCommand(IntPtr hwnd)
        {
            int cmdId = (int)CommanderAction.SaveWindowConfiguration;
            string cmdData = hwnd.ToString("x16");
            this.pipeSender.SendCommand(cmdId, cmdData);
        }


        // Change the position of the arrow when hovering under buttons
        public void SendArrowXposChangeCommand(IntPtr hwnd, double arrowXpos)
        {
            int commandId = (int)CommanderAction.ArrowXposChange;
            // Formatted with the current culture, like the other double values sent.
            String commandData = hwnd.ToString("x16") + "|" + arrowXpos.ToString();
            this.pipeSender.SendCommand(commandId, commandData);
        }
    }
}
