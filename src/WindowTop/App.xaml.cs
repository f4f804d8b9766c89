/*
 * Runs as a helper UI process that expects three arguments: the id of the launching process, a
 * language code and a config path. On startup it opens a handle to that process, sets the
 * language, initializes IPC, settings and the window manager, and then starts a polling loop on a
 * background thread. Without three arguments, or if the handle cannot be opened, it shuts down at
 * once. The loop refreshes the monitor list about every 10 s and the window list about every 2 s,
 * processes windows on each pass, and quits the application once the launching process has exited.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace WindowTop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created when the type initializes, but Init is called only in the three-argument startup
        /// path.
        /// </summary>
        public static WindowTopUI.Logic.AppIPC IPC { get; set; } = new WindowTopUI.Logic.AppIPC();

        /// <summary>
        /// This access right is enough for GetExitCodeProcess, which is the only use of the handle
        /// here.
        /// </summary>
        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        private Thread onRunningThread;
        private static Logger log = NLog.LogManager.GetCurrentClassLogger();

        private Stopwatch watch_UpdateWindowList;
        private Stopwatch watch_UpdateMonitorsList;
        private Stopwatch watch_CheckCommanderProcess;
        /// <summary>
        /// Stays zero unless startup receives three arguments and OpenProcess succeeds; zero makes
        /// startup shut the application down.
        /// </summary>
        private IntPtr serverProcessHandle = IntPtr.Zero;


        private void Application_Startup(object sender, StartupEventArgs e)
        {
            OnStartup(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Unclassified.TxLib.Tx.LoadFromEmbeddedResource("WindowTop.languages.txd");

            string configFilePath = null;

            // Initialize via CLI arguments, set by WindowTop Commander
            if (e.Args.Length == 3)
            {
                log.Debug("Setting IPC");
                // uint.Parse throws on a non-numeric id, whereas TryParse below leaves reqLangCode
                // at 0 on bad input, which SetLanguage ignores.
                var remoteProcessID = uint.Parse(e.Args[0]);
                int.TryParse(e.Args[1], out int reqLangCode);
                configFilePath = e.Args[2];

                serverProcessHandle = WindowTopUI.Helpers.Win32Native.OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, remoteProcessID);

                SetLanguage(reqLangCode);

                IPC.Init();
            }

            // Without a server process there is nothing to do
            if (serverProcessHandle == IntPtr.Zero)
            {
                Application.Current.Shutdown();
                return;
            }

            log.Debug("Load settings");
            // Reached only after the three-argument branch, so configFilePath here is always the
            // third argument.
            WindowTopUI.Logic.Settings.Init(configFilePath);

            log.Debug("Load Window Manager subsystem");
            WindowTopUI.Logic.WindowManager.Init();

            log.Debug("Start background thread loop");
            // All three watches start at zero, so the first window refresh comes after about 2 s
            // and the first monitor refresh after about 10 s, not immediately.
            watch_UpdateWindowList = Stopwatch.StartNew();
            watch_UpdateMonitorsList = Stopwatch.StartNew();
            watch_CheckCommanderProcess = Stopwatch.StartNew();
            // A background thread, so the loop ends with the process on any shutdown, not only
            // through the return in OnRunning.
            onRunningThread = new Thread(OnRunning) { IsBackground = true };
            onRunningThread.Start();
        }

        /// <summary>
        /// This is run in background in WT UI
        /// </summary>
        public void OnRunning()
        {
            while (true)
            {
                // Update monitors and windows list
                if (watch_UpdateMonitorsList.Elapsed.TotalSeconds >= 10d)
                {
                    WindowTopUI.Logic.WindowManager.UpdateMonitorsList();
                    watch_UpdateMonitorsList.Restart();
                }
                if (watch_UpdateWindowList.Elapsed.TotalSeconds >= 2d)
                {
                    WindowTopUI.Logic.WindowManager.UpdateWindowsList();
                    watch_UpdateWindowList.Restart();
                }

                // Handle windows
                WindowTopUI.Logic.WindowManager.ProcessWindows();

                // Check if the server process is killed
                if (watch_CheckCommanderProcess.Elapsed.TotalSeconds > 5d && serverProcessHandle != IntPtr.Zero)
                {
                    WindowTopUI.Helpers.Win32Native.GetExitCodeProcess(serverProcessHandle, out uint exitCode);
                    // Any exit code other than 259 counts as exited, so a process that ends with
                    // code 259 would be taken as still running.
                    if (exitCode != 259) // 259 == STILL_ACTIVE
                    {
                        log.Debug("Server process exited, closing this client process");
                        // if so, quit the UI
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Application.Current.Shutdown();
                        });
                        return;
                    }
                    else // if not, update time
                    {
                        watch_CheckCommanderProcess.Restart();
                    }
                }

                // The 10 ms sleep paces the loop, so ProcessWindows runs at most about 100 times a
                // second.
                Thread.Sleep(10);
            }
        }

        public static void ReloadSettings()
        {
            WindowTopUI.Logic.Settings.ReloadSettings();
            WindowTopUI.Logic.WindowManager.RefreshFromSettings();
        }

        #region Language handling
        public static void SetLanguage(int langCode = 0)
        {
            string tag;
            // Only code 1 maps to a culture; every other value returns early and leaves the
            // default language in place.
            switch (langCode)
            {
                case 1: tag = "zh-cn"; break;
                default: return;
            }

            Unclassified.TxLib.Tx.SetCulture(tag);

            var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(tag);
            // Only the calling thread's culture is changed here, besides the Tx culture set above.
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        #endregion Language handling
    }
}
