/*
 * Holds the program's INI settings in static state. Init stores the file path and parser, then
 * LoadSettings reads the file, or starts from an empty IniData when the file is absent, and fills
 * the blacklist set from it. The nested ToolBar and ProFeatures properties read SettingData on
 * every access, so they always reflect the data currently loaded, while Windows caches one
 * WindowSettings per process name. ReloadSettings clears both caches before reading again, and
 * ReWriteSettings saves the whole in-memory data back to the same path. Init must run before any
 * reader or ReWriteSettings, because SettingData and IniDataParser start as null.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using WindowTop.UI;
using WindowTopUI.Helpers;

namespace WindowTopUI.Logic
{
    public class Settings
    {
        public static String SettingsFilePath { get; private set; } = null;
        public static IniData SettingData { get; private set; } = null;
        public static FileIniDataParser IniDataParser { get; private set; } = null;
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        // Load settings from the file you need to define path of the file before.
        public static void Init(string settingFile)
        {
            log.Debug("Init()");
            IniDataParser = new FileIniDataParser();
            SettingsFilePath = settingFile;
            LoadSettings(); // First Load of settings
        }

        public static void LoadSettings()
        {
            log.Debug("Reading settings");
            // A missing file is not an error: the program continues with empty data, so every
            // value read later comes from the fallbacks in the getters or from the code's null
            // checks.
            if (File.Exists(SettingsFilePath))
                SettingData = IniDataParser.ReadFile(SettingsFilePath); // Read form s file
            else
            {
                log.Warn("Failed to read settings. Maybe the setting file does not existsUsing empty settings objects instead");
                SettingData = new IniData(); //Empty settins not file cash here
            }

            //Config
            SettingData.Configuration.AssigmentSpacer = ""; // I dont like spacing of "=" sing on save

            // The blacklist load only adds to the existing set, so calling LoadSettings again
            // without UnloadSettings would merge old and new entries.
            BlacklistSettings.LoadSettings();
        }

        /// <summary>
        /// Order matters: the per-process cache and the blacklist are cleared first, so later
        /// GetWindowSettings calls build fresh WindowSettings from the new data and the list does
        /// not keep stale entries.
        /// </summary>
        public static void ReloadSettings()
        {
            Settings.Windows.UnloadSettings();
            Settings.BlacklistSettings.UnloadSettings();
            LoadSettings();
        }
        
        /// <summary>
        /// Writes the entire in-memory data, including edits made through the indexer, to the
        /// original path as UTF-16 (Encoding.Unicode).
        /// </summary>
        public static void ReWriteSettings()
        {
            IniDataParser.WriteFile(SettingsFilePath, SettingData, Encoding.Unicode);
        }

        public class ToolBar
        {
            public static int BkColor => Utils.GetAsInt(SettingData["ToolBar"]["BkColor"], 0); // The Red/Green/Blue/Opacity of toolbar main frame rgb

            public static bool DynamicBkColor => Utils.GetAsBool(SettingData["ToolBar"]["DynamicBkColor"], false);

            public static int MaxItems => Utils.GetAsInt(SettingData["ToolBar"]["MaxItems"], 0);

            /// <summary>
            /// Parses a comma-separated list: for example "shrink,set_top,shrink,foo" gives
            /// [Shrink, SetTop], because unknown names are skipped and duplicates are kept once, in
            /// first-seen order. Names must match exactly, so " shrink" with a leading space is
            /// dropped. If no valid name remains, the default order SetDark, Shrink, SetTop,
            /// Opacity, Glass is returned.
            /// </summary>
            public static List<ToolbarMenuButtons> MenuButtons
            {
                get
                {
                    Dictionary<String, ToolbarMenuButtons> buttonMapping = new Dictionary<string, ToolbarMenuButtons>() {
                        {"aero",ToolbarMenuButtons.Glass },
                        {"opacity",ToolbarMenuButtons.Opacity },
                        {"set_top",ToolbarMenuButtons.SetTop },
                        {"shrink",ToolbarMenuButtons.Shrink },
                        {"set_dark",ToolbarMenuButtons.SetDark }
                    };

                    List<ToolbarMenuButtons> ret = new List<ToolbarMenuButtons>();
                    String buttonsStr = SettingData["ToolBar"]["MenuButtons"];
                    if (buttonsStr != null)
                    {
                        foreach (String buttonName in buttonsStr.Split(','))
                        {
                            ToolbarMenuButtons btn;
                            if (buttonMapping.TryGetValue(buttonName, out btn))
                            {
                                if (ret.Contains(btn) == false)
                                    ret.Add(btn);
                            }
                        }
                    }
                    if (ret.Count == 0)
                    {
                        ret.Add(ToolbarMenuButtons.SetDark);
                        ret.Add(ToolbarMenuButtons.Shrink);
                        ret.Add(ToolbarMenuButtons.SetTop);
                        ret.Add(ToolbarMenuButtons.Opacity);
                        ret.Add(ToolbarMenuButtons.Glass);
                    }
                    return ret;
                }
            }

            public static ToolbarArrowPosMode ArrowPosMode
            {
                get
                {
                    // Read from the Arrow section, not ToolBar; an integer that is not a defined
                    // ToolbarArrowPosMode value falls back to Center.
                    int getValue = Utils.GetAsInt(SettingData["Arrow"]["PosMode"], 1);
                    if (Enum.IsDefined(typeof(ToolbarArrowPosMode), getValue))
                        return (ToolbarArrowPosMode)getValue;
                    return ToolbarArrowPosMode.Center;
                }
            }
        }

        public class ProFeatures
        {
            public static bool DarkModePro => Utils.GetAsBool(SettingData["ProFeatures"]["DarkMode"], false);
            public static bool Glass => Utils.GetAsBool(SettingData["ProFeatures"]["SmartAero"], false);
            public static bool ShrinkPro => Utils.GetAsBool(SettingData["ProFeatures"]["Shrink"], false);
            public static bool ShrinkPro_ExtraLivePreview => Utils.GetAsBool(SettingData["ProFeatures"]["Shrink_ExtraLivePreview"], false);
            public static bool ShrinkPro_KeepResizeRatio => Utils.GetAsBool(SettingData["ProFeatures"]["Shrink_KeepResizeRatio"], false);  
            public static bool SetTop => Utils.GetAsBool(SettingData["ProFeatures"]["SetTop"], false); // Set top pro or not
        }

        public class Windows
        {
            /// <summary>
            /// Keyed by process name, so every window of one process shares the same WindowSettings
            /// instance until UnloadSettings clears the cache.
            /// </summary>
            static Dictionary<String, WindowSettings> loadedSettings = new Dictionary<string, WindowSettings>();

            /// <summary>
            /// On first request, creates the entry and stores it; its constructor parses that
            /// process's saved value.
            /// </summary>
            public static WindowSettings GetWindowSettings(String processName)
            {
                if (loadedSettings.ContainsKey(processName))
                    return loadedSettings[processName];
                WindowSettings settings = new WindowSettings(processName);
                loadedSettings.Add(processName, settings);
                return settings;
            }

            public static void UnloadSettings()
            {
                loadedSettings.Clear();
            }
        }

        public class BlacklistSettings
        {
            /// <summary>
            /// The same set serves as blacklist or whitelist depending on BlackListMode.
            /// </summary>
            static HashSet<string> blackWhiteList = new HashSet<string>();
            public static WindowBlacklistMode BlackListMode { get; private set; } = WindowBlacklistMode.BlackList;
            public static bool IsListed(String processName)
            {
                return blackWhiteList.Contains(processName);
            }

            /// <summary>
            /// In BlackList mode, a listed name is ignored; in WhiteList mode, every unlisted name
            /// is ignored. For example, with the list {"a.exe"} in WhiteList mode, "b.exe" returns
            /// true. IsListed, by contrast, ignores the mode.
            /// </summary>
            public static bool ShouldBeIgnored(String processName)
            {
                bool listContains = blackWhiteList.Contains(processName);
                if (BlackListMode == WindowBlacklistMode.BlackList)
                    return listContains;
                return !listContains;
            }

            public static void LoadSettings()
            {
                // The local variable shadows the static set, which is why the Add below goes
                // through the class name. Entries are split on '|', as in "a.exe|b.exe".
                String blackWhiteList = SettingData["Other"]["WhiteBlackList"];
                if (blackWhiteList != null)
                {
                    foreach (String item in blackWhiteList.Split('|'))
                    {
                        BlacklistSettings.blackWhiteList.Add(item);
                    }
                }

                // A flag of 1, or no value at all (fallback 1), selects blacklist mode; any other
                // integer selects whitelist mode.
                if (Utils.GetAsInt(SettingData["Other"]["BlackListFlag"], 1) == 1)
                    BlackListMode = WindowBlacklistMode.BlackList;
                else
                    BlackListMode = WindowBlacklistMode.WhiteList;
            }

            /// <summary>
            /// Restores the default mode as well as emptying the set, so a reload starts from the
            /// same state as a first load.
            /// </summary>
            public static void UnloadSettings()
            {
                BlacklistSettings.blackWhiteList.Clear();
                BlackListMode = WindowBlacklistMode.BlackList;
            }
        }
    }
}
