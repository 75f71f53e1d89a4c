// Stand-in for the Windows network service: the service's state, kept in one XML file whose path
// comes from the environment variable KILLER_SERVICE_STATE. Every client process reads it at each
// call and writes it at each change, so all of them see one service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace KillerNetworkServiceLib
{
    /// <summary>
    /// Holds the whole service state as one XML-serializable object: the top-level public fields
    /// become elements, the scalars of the nested classes are written as XML attributes, and the
    /// list fields nest as element lists. Load throws a COMException unless the environment
    /// variable names an existing file, reads the file through Open, and if TrafficSince is still 0
    /// it stamps the current UTC ticks and saves at once. Save serializes into a temporary file
    /// named after the current process ID, then moves or replaces it onto the target, so the target
    /// changes only after the new content is fully written. Open retries up to 20 times, 10 ms
    /// apart, while the file is empty or opening raises an IOException, and after that returns the
    /// stream even if it is empty. The static lock orders Load and Save only among threads of one
    /// process.
    /// </summary>
    [XmlRoot("ServiceState")]
    public class State
    {
        public const string EnvironmentVariable = "KILLER_SERVICE_STATE";

        public int VersionMajor = 1;
        public int VersionMinor = 0;
        /// <summary>Changes when the service restarts; objects of an older instance are disconnected.</summary>
        public int Instance = 0;
        public long TrafficSince = 0;

        public List<Attribute> Attributes = new List<Attribute>();
        public bool BandwidthControlEnabled = true;
        public int PollInterval = 1000;
        public string HelpBasePath = "";
        public bool RunDriver = true;
        public bool RunDynamicBandwidthService = true;
        public int RunSpeedTestOnNetworkConnect = 0;
        public long DefaultBandwidthUp = -1;
        public long DefaultBandwidthDown = -1;

        public List<Network> Networks = new List<Network>();
        public List<Adapter> Adapters = new List<Adapter>();
        public List<Traffic> Processes = new List<Traffic>();
        public List<Traffic> Domains = new List<Traffic>();
        public List<Rule> ProcessRules = new List<Rule>();
        public List<Rule> DomainRules = new List<Rule>();
        public List<Rule> Categories = new List<Rule>();
        public List<string> RecentDomains = new List<string>();
        public List<AccessPoint> AccessPoints = new List<AccessPoint>();
        public List<AccessPoint> ConnectedAccessPoints = new List<AccessPoint>();
        public List<Win32Service> Services = new List<Win32Service>();
        public int DriverState = 4;
        public List<SpeedTestServer> SpeedTestServers = new List<SpeedTestServer>();
        public int SpeedTestMilliseconds = 200;
        public bool SpeedTestRunning = false;
        public string CurrentProfile = "";
        public long DataFilesDownloaded = 0;

        public bool MultiInterfaceEnabled = false;
        public int RoutingManagerType = 2;
        public List<Priority> PriorityRouting = new List<Priority>();
        public List<int> TypeOrder = new List<int>();
        public int SignalStrengthMinimum = 0;

        public bool ActivityRulesEnabled = false;
        public List<ActivityRule> ActivityRules = new List<ActivityRule>();

        public int GroupBoostEnabledState = 0;
        public List<BoostGroup> BoostGroups = new List<BoostGroup>();
        public int BoostCPUUsage = 0;
        public long BoostMemoryUsage = 0;

        public class Attribute { [XmlAttribute] public string Name; [XmlAttribute] public string Type; [XmlAttribute] public string Value; }
        public class Network
        {
            [XmlAttribute] public string MACAddress; [XmlAttribute] public string Name = ""; [XmlAttribute] public int GatewayID = -1; [XmlAttribute] public bool Connected;
            [XmlAttribute] public string BSSID = ""; [XmlAttribute] public string GatewayIPAddress = ""; [XmlAttribute] public long BandwidthUp = -1; [XmlAttribute] public long BandwidthDown = -1;
            [XmlAttribute] public long TimeLastConnected; [XmlAttribute] public long LinkSpeedUp; [XmlAttribute] public long LinkSpeedDown;
        }
        public class Adapter
        {
            [XmlAttribute] public string MACAddress; [XmlAttribute] public string Description = ""; [XmlAttribute] public int DeviceID = -1; [XmlAttribute] public int GatewayID = -1;
            [XmlAttribute] public int Type; [XmlAttribute] public bool Connected; [XmlAttribute] public string SSID = ""; [XmlAttribute] public string LocalAddress = "";
            [XmlAttribute] public string GatewayIPAddress = ""; [XmlAttribute] public string GatewayHardwareAddress = ""; [XmlAttribute] public int Channel; [XmlAttribute] public int Band;
            [XmlAttribute] public int WirelessLinkMode; [XmlAttribute] public int WifiBandCapability; [XmlAttribute] public int Roaming;
        }
        public class Traffic
        {
            [XmlAttribute] public string Name; [XmlAttribute] public string Category = "Default"; [XmlAttribute] public int TrackingId = -1; [XmlAttribute] public int TrackingType;
            [XmlAttribute] public long RateUp; [XmlAttribute] public long RateDown;
        }
        public class Rule
        {
            [XmlAttribute] public string Name; [XmlAttribute] public string Regex = ""; [XmlAttribute] public string Category = ""; [XmlAttribute] public bool Hidden; [XmlAttribute] public bool Pinned;
            [XmlAttribute] public int Priority = -1; [XmlAttribute] public int BandwidthLimitUp = -1; [XmlAttribute] public int BandwidthLimitDown = -1;
        }
        public class AccessPoint
        {
            [XmlAttribute] public string ID = ""; [XmlAttribute] public string Name = ""; [XmlAttribute] public string MacAddress = ""; [XmlAttribute] public string BSSID = "";
            [XmlAttribute] public int AuthenticationMode; [XmlAttribute] public int Channel; [XmlAttribute] public int Band; [XmlAttribute] public int RSSI; [XmlAttribute] public int PhysicalType;
            [XmlAttribute] public int Encryption; [XmlAttribute] public bool TetheringCapable; [XmlAttribute] public int TxRate; [XmlAttribute] public int RxRate; [XmlAttribute] public int LinkQuality;
        }
        public class Win32Service
        {
            [XmlAttribute] public string Name; [XmlAttribute] public string Description = ""; [XmlAttribute] public int Type = 16; [XmlAttribute] public int State = 1;
        }
        public class SpeedTestServer
        {
            [XmlAttribute] public string HostName; [XmlAttribute] public string HostedBy = ""; [XmlAttribute] public string Location = ""; [XmlAttribute] public string Distance = ""; [XmlAttribute] public string Latency = "";
        }
        public class Priority { [XmlAttribute] public int Type; [XmlAttribute] public string MACAddress; }
        public class ServiceAction { [XmlAttribute] public string Name; [XmlAttribute] public int StartType; [XmlAttribute] public int State; [XmlAttribute] public bool Wait; }
        public class ActivityRule
        {
            [XmlAttribute] public int Priority; [XmlAttribute] public int CurrentPortCount; [XmlAttribute] public int PreviousPortCount;
            public List<ServiceAction> Actions = new List<ServiceAction>();
        }
        public class BoostGroup
        {
            [XmlAttribute] public int Priority = -1; [XmlAttribute] public string Category;
            public List<ServiceAction> Actions = new List<ServiceAction>();
        }

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(State));
        private static readonly object _lock = new object();

        internal static string Path
        {
            get { return Environment.GetEnvironmentVariable(EnvironmentVariable); }
        }

        internal static bool Exists()
        {
            return !string.IsNullOrEmpty(Path) && File.Exists(Path);
        }

        /// <summary>
        /// Reads the state; a missing file means the service is not running.
        /// </summary>
        internal static State Load()
        {
            if (!Exists())
            {
                throw new System.Runtime.InteropServices.COMException("The network service is not running.", unchecked((int)0x800706BA));
            }
            lock (_lock)
            {
                State state;
                using (FileStream stream = Open(FileMode.Open, FileAccess.Read))
                {
                    state = (State)_serializer.Deserialize(stream);
                }
                if (state.TrafficSince == 0)
                {
                    // Traffic is counted from the first time the service reads its state.
                    state.TrafficSince = DateTime.UtcNow.Ticks;
                    state.Save();
                }
                return state;
            }
        }

        internal void Save()
        {
            lock (_lock)
            {
                string strTemp = Path + "." + System.Diagnostics.Process.GetCurrentProcess().Id + ".tmp";
                using (FileStream stream = new FileStream(strTemp, FileMode.Create, FileAccess.Write))
                {
                    _serializer.Serialize(stream, this);
                }
                if (File.Exists(Path))
                    File.Replace(strTemp, Path, null);
                else
                    File.Move(strTemp, Path);
            }
        }

        /// <summary>
        /// Another process may be writing the file at the same moment; a few short retries cover that.
        /// </summary>
        private static FileStream Open(FileMode mode, FileAccess access)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    FileStream stream = new FileStream(Path, mode, access, FileShare.ReadWrite);
                    if (stream.Length > 0 || i >= 20) return stream;
                    stream.Dispose();
                }
                catch (IOException) when (i < 20) { }
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
