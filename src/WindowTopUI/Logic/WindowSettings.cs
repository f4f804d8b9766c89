/*
 * Keeps per-process window settings stored as one INI value under the WindowsSettings section,
 * keyed by process name, as key=value pairs joined by "|@|". The constructor parses that value,
 * and only ArrowXPos is recognised. Setting ArrowXPos always updates memory, but it rewrites the
 * entry and saves the whole settings file only when UpdateFileMode is true.
 */
using System;
using System.Linq;
using System.Windows;

namespace WindowTopUI.Logic
{
    public class WindowSettings
    {
        double arrowXpos;
        public bool HaveArrowXpos { get; private set; }
        public bool UpdateFileMode { get; set; } = false;
        String processName;

        public double ArrowXPos { get => arrowXpos; set { arrowXpos = value; WriteSettings("ArrowXPos", arrowXpos.ToString());  HaveArrowXpos = true; } }

        /// <summary>
        /// Replaces the first matching key in place or appends a new pair. For example,
        /// "ArrowXPos=10|@|Other=x" with value 12 becomes "ArrowXPos=12|@|Other=x", and an empty
        /// entry becomes "ArrowXPos=12".
        /// </summary>
        private void WriteSettings(String keyName, String value)
        {
            if (UpdateFileMode == false)
                return;
            String settingsStr = Settings.SettingData["WindowsSettings"][processName];
            if (settingsStr == null)
                settingsStr = "";
            String[] data = settingsStr.Split(new String[] { "|@|" }, StringSplitOptions.None);
            bool alreadyHave = false;
            for (int i = 0; i < data.Length; ++i)
            {
                String[] keyValue = data[i].Split(new Char[] { '=' });
                if (keyValue.Length >= 2 && keyValue[0] == keyName)
                {
                    data[i] = keyValue[0] + "=" + value;
                    alreadyHave = true;
                    break;
                }
            }
            if (alreadyHave)
                settingsStr = String.Join("|@|", data);
            else if (settingsStr.Length == 0)
                settingsStr = keyName + "=" + value;
            else
                settingsStr += "|@|" + keyName + "=" + value;
            Settings.SettingData["WindowsSettings"][processName] = settingsStr;
            Settings.ReWriteSettings();
        }

        private void LoadSettings()
        {
            String settingsStr = Settings.SettingData["WindowsSettings"][processName];
            if (settingsStr == null)
                return;
            String[] data = settingsStr.Split(new String[] { "|@|" }, StringSplitOptions.None);
            foreach (String v in data)
            {
                String[] keyValue = v.Split(new Char[] { '=' });
                if (keyValue.Length >= 2)
                {
                    string keyName = keyValue[0];
                    // Replace strips every occurrence of "key=", so a value containing '='
                    // survives: "k=a=b" gives "a=b".
                    string newValueStr = v.Replace(keyName+"=", "");
                    switch (keyName)
                    {
                        case "ArrowXPos":
                            {
                                // On a failed parse, TryParse writes 0 into arrowXpos and
                                // HaveArrowXpos stays unchanged.
                                if (double.TryParse(newValueStr, out this.arrowXpos))
                                {
                                    HaveArrowXpos = true;
                                }
                            }
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// The global file is reloaded first so this object reads the new entry; keys missing from
        /// the new entry keep their previous values.
        /// </summary>
        public void ReloadSettings()
        {
            Settings.LoadSettings();
            LoadSettings();
        }

        public WindowSettings(string processName)
        {
            this.processName = processName;
            LoadSettings();
        }
    }
}
