using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;


using System.Configuration;

namespace SmartByteTelemetry
{
    static class Program
    {

        private static Dictionary<string, string> _dictCmdline = new Dictionary<string, string>();

        /// <summary>
        /// Keys and values are lower-cased, so "Visible=True" and "visible=true" are the same. A
        /// repeated key keeps its last value.
        /// </summary>
        private static void ParseCommandLine(string[] args)
        {

            foreach (string strToken in args)
            {
                string[] tokens = strToken.Split(new char[] {'='});
                if (tokens.Length == 2)
                    _dictCmdline[tokens[0].ToLower()] = tokens[1].ToLower();
            }

        } // end ParseCommandLine





        /// <summary>
        /// Checks that the user settings can be loaded, and repairs them if they cannot.
        /// </summary>
        /// 
        public static bool CheckSettings()
        {
            bool bSuccess = false;
            try
            {
                // Opening the per-user configuration forces the settings file to load, so a
                // corrupt file throws here instead of later.
                System.Configuration.Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
                // Upgrade copies settings from a previous application version once. The flag then
                // stops it from running again on later launches.
                if (Settings1.Default.UpgradeAttempted == false)
                {
                    Settings1.Default.Upgrade();
                    Settings1.Default.UpgradeAttempted = true;
                    Settings1.Default.Save();
                }

                // try to access a setting - it should always be true on the first run
                bool b = Settings1.Default.FirstRun;

                 bSuccess = true;
            } // end try
            catch (ConfigurationErrorsException configurationException)
            {
                // settings file should be regenerated from defaults and it will run fine,
                // but we can't seem to get to that point - so we just delete the offending file
                // and restart our self

                // If the error occurs when executing the configuration file creation code,
                // set its path manually using ConfigurationErrorsException.Filename, which
                // contains the path to the original file:

                // The deleted configuration file is created in the new path.
                string strFilespec = String.Empty;
                if (!string.IsNullOrEmpty(configurationException.Filename))
                    strFilespec = configurationException.Filename;
                else if (configurationException.InnerException is ConfigurationErrorsException configErrorsEx && !string.IsNullOrEmpty(configErrorsEx.Filename))
                    strFilespec = configErrorsEx.Filename;

                if (!String.IsNullOrEmpty(strFilespec))
                {
                    if (File.Exists(strFilespec))
                    {
                        FileInfo fileInfo = new FileInfo(strFilespec);
                        // The watcher is created before the delete so that a delete the file
                        // system completes late can still be waited for.
                        var watcher = new FileSystemWatcher(fileInfo.Directory.FullName, fileInfo.Name);

                        File.Delete(strFilespec);
                        // The wait is bounded and the file checked again, since a delete that
                        // completes just before the wait starts raises no event to wait for.
                        while (File.Exists(strFilespec))
                            watcher.WaitForChanged(WatcherChangeTypes.Deleted, 1000);

                        // Restart starts a fresh process, which rebuilds the settings from their
                        // defaults. Exit ends this process immediately.
                        Application.Restart();
                        Environment.Exit(0);

                    }
                }
            } // end catch

            // False is returned only when the error names no file or the file does not exist. In
            // that case Main does nothing and the program ends.
            return bSuccess;


        } // end CheckSettings

        [STAThread]
        static void Main(string[] args)
        {
            if (CheckSettings())
            { 
                ParseCommandLine(args);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                bool bFormVisible = false;
                string strTemp;
                if (_dictCmdline.TryGetValue("visible", out strTemp))
                {
                    // A value that does not parse leaves the flag false.
                    Boolean.TryParse(strTemp, out bFormVisible);
                }
                // reset settings per the user spec
                bool bResetSettings = false;
                if (_dictCmdline.TryGetValue("resetsettings", out strTemp))
                {
                    Boolean.TryParse(strTemp, out bResetSettings);
                    if (bResetSettings)
                    {
                        Settings1.Default.Reset();
                        Settings1.Default.Save();
                    }
                }

                // set seconds polling frequency per the user spec
                int iSecondsReportingFrequency;
                if (_dictCmdline.TryGetValue("secondsreportingfrequency", out strTemp))
                {
                    if ( int.TryParse(strTemp, out iSecondsReportingFrequency))
                        SmartbyteActivityMonitor.SetSecondsReportingFrequency(iSecondsReportingFrequency);
                }

                
                // SetServer must run before the first telemetry send creates the client, and the
                // constructor and InitializeMonitoring calls below come after it.
                bool bUseTestServer = false;
                if (_dictCmdline.TryGetValue("testserver", out strTemp))
                {
                    Boolean.TryParse(strTemp, out bUseTestServer);
                    if (bUseTestServer)
                    {
                        DellTelemetryWrapper.SetServer(bUseTestServer);
                    }
                }


                // set heart bearn interval
                if (_dictCmdline.TryGetValue("heartbeatinterval", out strTemp))
                {
                    // The heartbeat interval is in milliseconds, and non-positive values are
                    // ignored.
                    if (int.TryParse(strTemp, out int iIntervalHeartBeat))
                        Form1.SetHeartBeatInterval(iIntervalHeartBeat);
                }

               
                
                
                Form1 form = new Form1(bFormVisible);
                if (bResetSettings)
                {
                    form.LogString("Settings have been Cleared");
                }
                if (bUseTestServer)
                    form.LogString("Using Test Server");
                else
                    form.LogString("Using Production Server");


                form.InitializeMonitoring();
                // Show creates the window handle so registered messages can be received. When the
                // form is not meant to be visible, it is hidden immediately afterwards.
                form.Show();
                if (!bFormVisible)
                {
                    form.Hide();
                }
                else
                {
                    form.WindowState = FormWindowState.Normal;
                }
                // Runs without a main form. The process ends through Application.Exit in
                // Form1_FormClosed.
                Application.Run();
            } // end if checksettigs
        } // end Main


    } 
}
