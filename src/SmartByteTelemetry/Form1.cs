using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;



namespace SmartByteTelemetry
{
    /// <summary>
    /// Hidden or visible window that receives the registered SmartByte window messages and turns
    /// each one into a telemetry event. It also owns the heartbeat timer.
    /// </summary>
    public class Form1 : Form
    {
        // registered window message id's
        private static uint _iMSG_SmartByte_SettingsChanged = 0;
        /// <summary>
        /// Stays 0 until the constructor registers the message. A 0 id would never match a real
        /// registered message.
        /// </summary>
        private static uint _iMSG_SmartByte_AppLaunched = 0;
        private static uint _iMSG_SmartByte_Enabled = 0;
        private static uint _iMSG_SmartByte_UserSpeedTestRun = 0;
        private static uint _iMSG_SmartByte_UserBWSet = 0;
        private static uint _iMSG_SmartByte_Uninstall = 0;

        private const string _strSmartByte_SettingsChanged = "SmartByte_SettingsChanged";
        private const string _strSmartByte_AppLaunched = "SmartByte_AppLaunched";
        private const string _strSmartByte_Enabled = "SmartByte_Enabled";
        private const string _strSmartByte_UserSpeedTestRun = "SmartByte_UserSpeedTestRun";
        private const string _strSmartByte_UserBWSet = "SmartByte_UserBWSet";
        /// <summary>
        /// Unlike the other names, this one does not match its telemetry event name "Uninstall".
        /// The sender must register exactly this string.
        /// </summary>
        private const string _strSmartByte_Uninstall = "SmartByte_Uninstall";

        /// <summary>
        /// enumeration for settings change from the application, number match the radio buttons in the UI
        /// </summary>
        enum eSettingsChanged
        {
            /// <summary>
            /// These values arrive in WParam of the SettingsChanged message. Any other value is
            /// silently ignored by WndProc.
            /// </summary>
            SmartByte_Profile_Default = 4,
            SmartByte_Profile_Video = 3,
            SmartByte_Profile_Browse = 5,
            SmartByte_Profile_Download = 6
        };


        // helper class for monitoring SmartByte activity
        private SmartbyteActivityMonitor _smartbyteActivityMonitor;


        public Form1(bool bFormVisible)
        {
            // Must be set before DumpEventsAndIDs runs, because LogString checks it to decide
            // whether to touch the list box.
            _bFormVisible = bFormVisible;
            // register messages pump's messages
            _iMSG_SmartByte_SettingsChanged = Win32API.RegisterWindowMessage(_strSmartByte_SettingsChanged);
            _iMSG_SmartByte_AppLaunched = Win32API.RegisterWindowMessage(_strSmartByte_AppLaunched);
            _iMSG_SmartByte_Enabled = Win32API.RegisterWindowMessage(_strSmartByte_Enabled);
            _iMSG_SmartByte_UserSpeedTestRun = Win32API.RegisterWindowMessage(_strSmartByte_UserSpeedTestRun);
            _iMSG_SmartByte_UserBWSet = Win32API.RegisterWindowMessage(_strSmartByte_UserBWSet);
            _iMSG_SmartByte_Uninstall = Win32API.RegisterWindowMessage(_strSmartByte_Uninstall);
            InitializeComponent();

            DumpEventsAndIDs();
        } // ctor

        /// <summary>
        /// 14 days in milliseconds is 1,209,600,000. That still fits in int, whose limit is
        /// 2,147,483,647, so up to about 24.8 days can be used.
        /// </summary>
        static int _iIntervalHeartBeat = 14 * 24 * 60 * 60 * 1000; // set period to two weeks

        
        /// <summary>
        /// Non-positive values are ignored and the current interval is kept. This takes effect only
        /// if called before InitializeMonitoring creates the timer.
        /// </summary>
        public static void SetHeartBeatInterval( int iIntervalHeartBeat)
        {
            if ( iIntervalHeartBeat > 0)
            {
                 _iIntervalHeartBeat = iIntervalHeartBeat;
            }
           
        }
        /// <summary>
        /// log eventID and Metadata
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="dictMettaData"></param>
        private void LogMessage(DellTelemetryWrapper.eEventID eventId, Dictionary<string, string> dictMettaData)
        {
            string strOut = DateTime.Now.ToString();
            strOut =strOut + "     " + DellTelemetryWrapper.GetEventIDAsString(eventId);
            int i = 0;
            
            if ( dictMettaData != null)
            {
                strOut += "   -   ";
                foreach (KeyValuePair<string, string> kvp in dictMettaData)
                {
                    // Joins with a comma, unlike the space-joined string that is actually sent.
                    // The visible log is therefore not byte-for-byte what was transmitted.
                    if (i++ > 0)
                        strOut += ",    ";
                    strOut = strOut + kvp.Key + " = " + kvp.Value;
                }
            }

            LogString(strOut);
        }  // end LogMessage

        /// <summary>
        /// Convenience function to convert the commandline arguments to a dictionary
        /// of name=value pairs delimited by = sign if an = sign exists
        /// </summary>
        internal static Dictionary<string, string> StringArrayToDictionary(string[] args)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (string strArg in args)
            {
                // Arguments with no '=' or with more than one '=' are dropped, for example "a=b=c"
                // is skipped. A repeated key keeps its last value.
                string[] splits = strArg.Split(new char[] { '=' });
                if (splits.Length == 2)
                    dictionary[splits[0]] = splits[1];
            }
            return dictionary;
        } // end StringArrayToDictionary


        /// <summary>
        /// dumps a list of all the event name
        /// </summary>
        private void DumpEventsAndIDs()
        {
            LogString("Log contains messagse prior to delivery.  Failures listed after entries.");
            LogString("      Messagse ID's are:");
        }

        /// <summary>
        /// check if the assembly version has been upgraded
        /// </summary>
        /// <returns></returns>
        private bool CheckForUpgrade()
        {
            bool bAssemblyUpdated = false;
            bool bNeedToSaveAssembly = false;
            // check for upgrade and save off the new version

            string strCurrentAssemblyVer = typeof(Form1).Assembly.GetName().Version.ToString();
            string strSavedAssemblyVer = Settings1.Default.PreviousAssemblyVersion;
            // check if empty
            if (strSavedAssemblyVer == string.Empty)
                bNeedToSaveAssembly = true;
            else if (strSavedAssemblyVer != strCurrentAssemblyVer)
            {
                // The saved version is updated only when the upgrade event is sent successfully.
                // After a failure, the next launch reports the same upgrade again.
                bNeedToSaveAssembly = LogAndSendMessage(DellTelemetryWrapper.eEventID.Upgrade, StringArrayToDictionary(new string[] { "OldVer=" + strSavedAssemblyVer, "NewVer=" + strCurrentAssemblyVer }));

                // tell the caller that an upgrade happened since the last run
                bAssemblyUpdated = true;
            }

            if (bNeedToSaveAssembly)
            {
                Settings1.Default.PreviousAssemblyVersion = strCurrentAssemblyVer;
                Settings1.Default.Save();
            }
            return bAssemblyUpdated;
        } // end CheckForUpgrade



        /// <summary>
        /// check if this is the first time running for the user
        /// </summary>
        private void CheckForFirstRun()
        {
            // FirstRun is cleared only after a successful send, so a failed send is retried on
            // every later launch.
            if (Settings1.Default.FirstRun)
            {
                // send event, but only mark it as done if it us successful, so we don't miss events
                if (LogAndSendFirstRunMessage())
                {
                    Settings1.Default.FirstRun = false;
                    Settings1.Default.Save();
                }
            }
        } // end Checkfirstrun



        /// <summary>
        /// create the first run message, log it to UI, then format a message, send it and log any error
        /// </summary>
        /// <returns></returns>
        internal bool LogAndSendFirstRunMessage()
        {
            LogMessage(DellTelemetryWrapper.eEventID.FirstRun, null);
            bool bResult = DellTelemetryWrapper.SendFirstRunEvent();
            if (!bResult)
            {
                string strMessage = DellTelemetryWrapper.GetLastError();
                LogString("     Error ->" + strMessage + "<-");
            }
            return bResult;
        }        //  LogAndSendFirstRunMessage


        /// <summary>
        /// create the heart beat message, log it to UI, then format a message, send it and log any error
        /// </summary>
        /// <returns></returns>
        internal bool LogAndSendHeartBeatMessage()
        {
            LogMessage(DellTelemetryWrapper.eEventID.HeartBeat, null);
            bool bResult = DellTelemetryWrapper.SendHeartBeatEvent();
            if (!bResult)
            {
                string strMessage = DellTelemetryWrapper.GetLastError();
                LogString("     Error ->" + strMessage + "<-");
            }
            return bResult;
        }        //  LogAndSendHeartBeatMessage



        /// <summary>
        /// create the message, log it to UI, then format a message, send it and log any error
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="dictMettaData"></param>
        internal bool LogAndSendMessage(DellTelemetryWrapper.eEventID eventId, Dictionary<string, string> dictMettaData)
        {
            LogMessage(eventId, dictMettaData);
            bool bResult = DellTelemetryWrapper.SendMessage(eventId, dictMettaData);
            if (!bResult)
            {
                string strMessage = DellTelemetryWrapper.GetLastError();
                LogString("     Error ->" + strMessage + "<-");
            }
            return bResult;
        }        //  LogAndSendMessage

        /// <summary>
        /// log string to UI listbox
        /// </summary>
        /// <param name="strToLog"></param>
        internal void LogString(string strToLog)
        {
            // don't bother if the form isn't visible - it takes a significant amount of CPU to
            // to do the UI updates and there isn't any reason to do it
            if (_bFormVisible || this.Visible)
            {
                //https://stackoverflow.com/questions/661561/how-do-i-update-the-gui-from-another-thread
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        // Running on the UI thread
                        listBox1.Items.Add(strToLog);
                    }));
                }
                else
                {
                    // Running on the UI thread
                    listBox1.Items.Add(strToLog);
                }

            }
        }        // LogString


        protected override void WndProc(ref Message m)
        {
            // SettingsChanged 
            if ( m.Msg == _iMSG_SmartByte_SettingsChanged)
            {
                // WParam carries the value of the profile radio button, matching eSettingsChanged.
                int iSettingsChanged = (int)m.WParam;
                Dictionary<string, string> dictMetaData = new Dictionary<string, string>();

                switch ( iSettingsChanged)
                {
                    case (int)eSettingsChanged.SmartByte_Profile_Browse:
                        // log message to log file
                        dictMetaData[DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Changed)] = DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Browse);

                        LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_SettingsChanged, dictMetaData);
                        break;
                    case (int)eSettingsChanged.SmartByte_Profile_Default:
                        // log message to log file
                        dictMetaData[DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Changed)] = DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Default);

                        LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_SettingsChanged, dictMetaData);
                        break;
                    case (int)eSettingsChanged.SmartByte_Profile_Download:
                        // log message to log file
                        dictMetaData[DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Changed)] = DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Download);

                        LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_SettingsChanged, dictMetaData);

                        break;
                    case (int)eSettingsChanged.SmartByte_Profile_Video:
                        // log message to log file
                        dictMetaData[DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Changed)] = DellTelemetryWrapper.GetEventIDAsString(DellTelemetryWrapper.eEventID.SmartByte_Profile_Video);

                        LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_SettingsChanged, dictMetaData);

                        break;
                }
            }
            // eapplaunched
            else if (m.Msg == _iMSG_SmartByte_AppLaunched)
            {
                // log message to log file
                LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_AppLaunched, null);
            }
            // enabled
            else if (m.Msg == _iMSG_SmartByte_Enabled)
            {
                int iEnabled = (int)m.WParam;
                // A WParam of 0 means disabled, and any other value means enabled.
                if (iEnabled == 0)
                    LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_Disabled, null);
                else
                    LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_Enabled, null);
            }
            // smart byte user run
            else if (m.Msg == _iMSG_SmartByte_UserSpeedTestRun)
            {

                // wparam is download bandwidht in mbps
                string strDownloadMbps = ((long)m.WParam).ToString();

                LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_UserSpeedTestRun, StringArrayToDictionary(new string[] { "Down=" + strDownloadMbps }));

            }
            // SmartByte user set
            else if (m.Msg == _iMSG_SmartByte_UserBWSet)
            {
                // wparam is download bandwidht in mbps
                string strDownloadMbps = ((long)m.WParam).ToString();

                LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_UserBWSet, StringArrayToDictionary(new string[] { "Down=" + strDownloadMbps }));

            }
            // uninstall
            else if (m.Msg == _iMSG_SmartByte_Uninstall)
            {
                LogAndSendMessage(DellTelemetryWrapper.eEventID.Uninstall, null);

            }

            else
                base.WndProc(ref m);
        }



        public void InitializeMonitoring()
        {

            LogString("------------------------------------------------------------------------------------------------------------------------------");

            // check if this is the first run, and if so, log and send it
            bool bUpgraded = CheckForUpgrade();
            // After an upgrade, the first-run check is skipped for this launch, so an upgrade
            // never also reports FirstRun.
            if (!bUpgraded)
                CheckForFirstRun();

            // One heartbeat is sent at startup. The timer then sends the rest at each interval.
            LogAndSendHeartBeatMessage();

            _smartbyteActivityMonitor = new SmartbyteActivityMonitor(this);
            // create a timer that sends a heartbeat event every heartbeat interval
            System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer() {Interval = _iIntervalHeartBeat };
            timer1.Tick += Timer_Tick;
            timer1.Start();

        }     // end InitializeMonitoring

            // called when EventTimer fires - it serves as a heartbeat, to know the app is running
        private void Timer_Tick(object sender, EventArgs e)
            {
                LogAndSendHeartBeatMessage();
            }


        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // close SmartbyteActivityMonitor
            _smartbyteActivityMonitor.Shutdown();


            // shutdown RNservice
            SmartbyteActivityMonitor._IKillerNetworkService.Shutdown();

            // shutdown Dell Telemetry wherapper (since we're logging metrics to the endpoint)
            DellTelemetryWrapper.Shutdown();

            // Application.Run is started without a main form, so the process would not end when
            // this form closes. Exit stops the loop explicitly.
            Application.Exit();
        }        // Form1_FormClosed        
        #region Designer Code


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            listBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            listBox1.FormattingEnabled = true;
            listBox1.Items.AddRange(new object[] {
            " "});
            listBox1.Location = new System.Drawing.Point(0, 0);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(812, 542);
            listBox1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(812, 542);
            this.Controls.Add(listBox1);
            this.Name = "Form1";
            this.Text = "SmartByteTelemetry";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ListBox listBox1;
        private bool _bFormVisible;
    }

}
