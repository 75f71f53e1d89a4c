/*
 * Sends telemetry events through a queued message client that is created lazily on the first send
 * and then shared by every send method and by Shutdown. Callers pick test or production settings
 * with SetServer, and then call SendFirstRunEvent, SendHeartBeatEvent or SendMessage. Each send
 * method first calls CheckInitialize, which builds the client from the current key and endpoint
 * fields and starts its scheduled broadcasting. The send methods return a bool and never throw. An
 * exception is caught and its text is kept for GetLastError.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Dell.Pla.P1.MessageClient;

namespace SmartByteTelemetry
{
    internal class DellTelemetryWrapper
    {
        // dictionary to map enumeration to string
        private static Dictionary<eEventID, string> _dictEventIDToEventName = new Dictionary<eEventID, string>()
        {
            {eEventID.SmartByte_Profile_Changed, "SmartByte_Profile_Changed"},
            {eEventID.SmartByte_Profile_Default, "SmartByte_Profile_Default"},
            {eEventID.SmartByte_Profile_Video,  "SmartByte_Profile_Video"},
            {eEventID.SmartByte_Profile_Browse, "SmartByte_Profile_Browse"},
            {eEventID.SmartByte_Profile_Download, "SmartByte_Profile_Download"},
            {eEventID.SmartByte_Enabled, "SmartByte_Enabled"},
            {eEventID.SmartByte_Disabled, "SmartByte_Disabled"},
            {eEventID.SmartByte_UserSpeedTestRun, "SmartByte_UserSpeedTestRun"},
            {eEventID.SmartByte_UserBWSet, "SmartByte_UserBWSet"},
            {eEventID.HeartBeat, "HeartBeat"},
            {eEventID.Upgrade,"Upgrade"},
            {eEventID.FirstRun, "FirstRun" },
            {eEventID.Uninstall, "Uninstall"},
            {eEventID.SmartByte_AppLaunched,"SmartByte_AppLaunched"},
            {eEventID.SmartByte_SettingsChanged,"SmartByte_SettingsChanged"},
            {eEventID.Over90BandwidthPercentUsage, "Over90BandwidthPercentUsage"}
        };

        /// <summary>
        /// Stays null until Initialize gets an instance, so its null check doubles as the
        /// "initialized" flag for CheckInitialize and Shutdown.
        /// </summary>
        private static QueueMessageClient _client = null;

        // production
        private static string _strPROD_ApiKey = "<PROD_API_KEY>";
        private static string _strPROD_SecretKey = "<PROD_SECRET_KEY>";
        private static string _strPROD_WebSvcEndPoint = "https://telemetry.example";
        // test
        private static string _strTEST_ApiKey = "<TEST_API_KEY>";
        private static string _strTEST_SecretKey = "<TEST_SECRET_KEY>";
        private static string _strTEST_WebSvcEndPoint = "https://qa-telemetry.example/";
        // current
        private static string _strApiKey = _strPROD_ApiKey;
        /// <summary>
        /// These current values are read only inside Initialize, so changing them after the client
        /// exists has no effect on it.
        /// </summary>
        private static string _strSecretKey = _strPROD_SecretKey;
        private static string _strWebSvcEndPoint = _strPROD_WebSvcEndPoint;

        /// <summary>
        /// Overwritten by each caught exception and never cleared on success, so it may describe an
        /// earlier failure rather than the latest call.
        /// </summary>
        private static string _strLastError;


        /// <summary>
        /// Must run before the first send, because Initialize copies the selected key and endpoint
        /// only while _client is still null.
        /// </summary>
        public static void SetServer( bool bTestServer)
        {
            if ( bTestServer)
            {
                _strApiKey = _strTEST_ApiKey;
                _strSecretKey = _strTEST_SecretKey;
                _strWebSvcEndPoint = _strTEST_WebSvcEndPoint;

            }
            else
            {
                _strApiKey = _strPROD_ApiKey;
                _strSecretKey = _strPROD_SecretKey;
                _strWebSvcEndPoint = _strPROD_WebSvcEndPoint;
            }
        }



        /// <summary>
        /// enumerations for callers to use to send in telemetry events
        /// </summary>
        public enum eEventID
        {
            //SmartByte_Profile
            SmartByte_Profile_Default = 101,
            SmartByte_Profile_Video = 102,
            SmartByte_Profile_Browse = 103,
            SmartByte_Profile_Download = 104,
            SmartByte_Enabled = 105,
            SmartByte_Disabled = 106,

            SmartByte_UserSpeedTestRun = 107,
            SmartByte_UserBWSet = 108,

            SmartByte_Profile_Changed = 109,
            HeartBeat = 110,
            /// <summary>
            /// Values do not form one range, and names come from the dictionary rather than
            /// Enum.ToString. A new member therefore needs a dictionary entry too, or SendMessage
            /// returns false for it.
            /// </summary>
            Upgrade = 24,
            FirstRun = 25,
            Uninstall = 37,
            SmartByte_AppLaunched = 8,
            SmartByte_SettingsChanged = 40,
            Over90BandwidthPercentUsage = 38
        };

        /// <summary>
        /// initialize client,
        /// configure the API endpoint and customer information
        /// </summary>
        private static void Initialize()
        {
            // configure message client
            _client = QueueMessageClient.GetInstance(new MessageClientConfiguration()
            {
                ApiKey = _strApiKey,
                SecretKey = _strSecretKey,
                WebSvcEndPoint = _strWebSvcEndPoint,
                ApplicationVersion = typeof(DellTelemetryWrapper).Assembly.GetName().Version.ToString()
            });


            // If no instance is returned, nothing is scheduled and _client stays null, so the next
            // send calls Initialize again.
            if (_client != null)
            {
                // use the temp directory the system uses to store temporary files - it doesn't get backed up, so users won't have IT departments complaining about the Client using up bandwidth
                _client.Configuration.FolderPath = Path.GetTempPath();

                // start scheduled broadcasting to endpoint
                _client.ScheduleStart();
            }
        }

        /// <summary>
        /// Stops broadcasting but keeps the instance. Does nothing if no send ever created the
        /// client.
        /// </summary>
        public static void Shutdown()
        {
            if (_client != null)
                _client.ScheduleStop();
        }

        /// <summary>
        /// Returns whether a client exists after at most one initialization attempt. Each send
        /// method relies on this to skip work rather than dereference a null client.
        /// </summary>
        private static bool CheckInitialize()
        {
            if (_client == null)
                Initialize();
            return (_client != null);
        }        // initialize

        /// <summary>
        /// returns text string name for enumerations defined above
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public static string GetEventIDAsString(eEventID eventId)
        {
            // An eEventID cast from an unlisted integer gets "", which SendMessage uses as its
            // signal to send nothing and return false.
            string strReturn = "";

            if (_dictEventIDToEventName.ContainsKey(eventId))
                strReturn = _dictEventIDToEventName[eventId];

            return strReturn;
        }

        /// <summary>
        /// send first run
        /// </summary>
        public static bool SendFirstRunEvent()
        {
            bool bSuccess = false;
            try
            {
                // Without a client nothing is sent and false is returned. The send is async, so
                // true only means no exception was thrown synchronously, not that the event was
                // delivered.
                if (CheckInitialize())
                {
                    _client.OneTimePingAsync();
                    bSuccess = true;
                }
            }
            catch(Exception eX)
            {
                _strLastError = eX.ToString();
                
            }

            return bSuccess;
        }  // FirstRunEvent


        /// <summary>
        /// called to send hear beat event
        /// </summary>
        public static bool SendHeartBeatEvent()
        {
            bool bSuccess = false;
            try
            {
                // Same contract as SendFirstRunEvent: true only means the async heartbeat call
                // started without a synchronous exception.
                if (CheckInitialize())
                {
                    _client.HeartbeatAsync();
                    bSuccess = true;
                }
            }
            catch (Exception eX)
            {
                _strLastError = eX.ToString();

            }
            return bSuccess;
        }  // HeartbeatEvent

        /// <summary>
        /// Send a message given the eventID, and metadata in the form nn1=val1 nn2=val2
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="dictMettaData"></param>
        public static bool SendMessage(eEventID eventId, Dictionary<string, string> dictMettaData)
        {
            bool bSuccess = false;
            try
            {
                if (CheckInitialize())
                {
                    string strEventID = GetEventIDAsString(eventId);
                    if (strEventID != "")
                    {

                        // Pairs are joined as key=value with single spaces, in dictionary
                        // enumeration order, e.g. {OldVer:1.0, NewVer:1.1} becomes "OldVer=1.0
                        // NewVer=1.1".
                        string strMetaData = "";
                        if (dictMettaData != null)
                        {
                            foreach (KeyValuePair<string, string> kvp in dictMettaData)
                            {
                                if (strMetaData.Length > 0)
                                    strMetaData += " ";
                                strMetaData += kvp.Key + "=" + kvp.Value;
                            }
                        }

                        // A null or empty dictionary leaves the string empty, so the overload
                        // without metadata is used instead of sending an empty metadata string.
                        if (strMetaData != "")
                            _client.LogEventAsync(strEventID, strMetaData);
                        else
                            _client.LogEventAsync(strEventID);

                        // Reached only for a mapped event ID with an existing client. Delivery
                        // itself is asynchronous and not confirmed here.
                        bSuccess = true;
                    }                   
                }
            }
            catch (Exception eX)
            {
                _strLastError = eX.ToString();

            }
            return bSuccess;
        }  // end SendMessage

        /// <summary>
        /// Returns null until some send method has caught an exception.
        /// </summary>
        public static string  GetLastError()
        {
            return _strLastError;
        }
    }
}
