// Stand-in for the Windows network service behind the COM type library KillerNetworkServiceLib.
// It serves the interfaces of Types.cs from the XML state of State.cs; it commands no driver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace KillerNetworkServiceLib
{
    /// <summary>
    /// The service object a client creates. Creating it fails, as for an unregistered COM class,
    /// when the service is not there.
    /// </summary>
    public class BandwidthControlManagerClass : IBandwidthControlManager, IFactoryManager
    {
        /// <summary>The major version of the service this interop assembly was made for.</summary>
        public const int InteropVersionMajor = 1;

        private const int RPC_E_VERSION_MISMATCH = -2147417840;
        private const int RPC_E_DISCONNECTED = unchecked((int)0x80010108);
        private const int E_INVALIDARG = unchecked((int)0x80070057);

        private readonly int _iInstance;
        private HashSet<string> _setConnectedAdapters;
        internal readonly NetworkManager _networkManager;

        public BandwidthControlManagerClass()
        {
            if (!State.Exists())
            {
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            }
            _networkManager = new NetworkManager(this);
            _iInstance = State.Load().Instance;
        }

        /// <summary>
        /// Reads the state for a call. An object of a service instance that has since restarted is
        /// disconnected. Adapters that connected since the last read are announced to the sinks.
        /// </summary>
        internal State Read()
        {
            State state = State.Load();
            if (state.Instance != _iInstance)
            {
                throw new COMException("The object invoked has disconnected from its clients.", RPC_E_DISCONNECTED);
            }
            HashSet<string> setConnected = new HashSet<string>(state.Adapters.Where(a => a.Connected).Select(a => a.MACAddress));
            lock (_networkManager)
            {
                if (_setConnectedAdapters != null)
                {
                    foreach (string strMACAddress in setConnected.Except(_setConnectedAdapters))
                    {
                        _networkManager.Raise(sink => sink.NetworkInterfaceConnected(strMACAddress));
                    }
                }
                _setConnectedAdapters = setConnected;
            }
            return state;
        }

        internal void Change(Action<State> action)
        {
            State state = Read();
            action(state);
            state.Save();
        }

        internal static COMException InvalidArgument(string strWhat)
        {
            return new COMException("Unknown " + strWhat, E_INVALIDARG);
        }

        public void Initialize(Int32 iInitializeType, Int32 iParameter1, Int32 iParameter2, string strParameter3, string strParameter4)
        {
            if (Read().VersionMajor != InteropVersionMajor)
            {
                throw new COMException("Service version mismatch", RPC_E_VERSION_MISMATCH);
            }
        }

        public void GetVersion(out Int32 iVersionMajor, out Int32 iVersionMinor)
        {
            State state = Read();
            iVersionMajor = state.VersionMajor;
            iVersionMinor = state.VersionMinor;
        }

        public object GetFactoryManager() { Read(); return this; }

        public bool Ping()
        {
            try
            {
                return State.Load().Instance == _iInstance;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object GetRulesManager() { return new RulesManager(this); }
        public object GetCategoriesManager() { return new CategoriesManager(this); }
        public object GetNetworkManager() { return _networkManager; }
        public object GetConfigurationManager() { return new ConfigurationManager(this); }
        public object GetSpeedTestManager() { return new SpeedTestManager(this); }
        public object GetServiceManager() { return new ServiceManager(this); }
        public object GetConfigurationFileManager() { return new ConfigurationFileManager(this); }
        public object GetMultiInterfaceManager() { return new MultiInterfaceManager(this); }
        public object GetActivityManager() { return new ActivityManager(this); }
        public object GetGroupBoostManager() { return new GroupBoostManager(this); }
    }

    internal abstract class Manager
    {
        protected readonly BandwidthControlManagerClass _service;
        protected Manager(BandwidthControlManagerClass service) { _service = service; }
        protected State Read() { return _service.Read(); }
        protected void Change(Action<State> action) { _service.Change(action); }
    }

    internal class RulesManager : Manager, IRulesManager
    {
        internal RulesManager(BandwidthControlManagerClass service) : base(service) { }

        /// <summary>
        /// Byte counters grow by each entry's rate times the time since the service began counting.
        /// </summary>
        private static void GetList(State state, List<State.Traffic> listTraffic, List<State.Rule> listRule, bool bActive, out string[] strArrayName, out string[] strArrayRegex,
            out string[] strArrayCategory, out bool[] bArrayHidden, out Int32[] iArrayPinned, out Int64[] llArrayLogicalRegex_Ptr, out Int64[] llArrayLogicalRegex_PtrHigh,
            out Int64[] llArrayPrimitiveRegex_Ptr, out Int64[] llArrayPrimitiveRegex_PtrHigh, out Int32[] iArrayTrackingType, out Int32[] iArrayTrackingId,
            out Int64[] llArrayBandwidth_Bytes, out Int64[] llArrayBandwidthHigh_Bytes, out Int64[] llArrayUpBandwidth_Bytes, out Int64[] llArrayUpBandwidthHigh_Bytes,
            out Int64[] llArrayDownBandwidth_Bytes, out Int64[] llArrayDownBandwidthHigh_Bytes)
        {
            double dSeconds = TimeSpan.FromTicks(DateTime.UtcNow.Ticks - state.TrafficSince).TotalSeconds;
            State.Traffic[] entries = listTraffic.Where(t => !bActive || t.RateUp > 0 || t.RateDown > 0).ToArray();
            State.Rule[] rules = entries.Select(t => listRule.Find(r => r.Name == t.Name)).ToArray();
            int n = entries.Length;
            strArrayName = entries.Select(t => t.Name).ToArray();
            strArrayRegex = rules.Select(r => r != null ? r.Regex : "").ToArray();
            strArrayCategory = entries.Select((t, i) => rules[i] != null && rules[i].Category != "" ? rules[i].Category : t.Category).ToArray();
            bArrayHidden = rules.Select(r => r != null && r.Hidden).ToArray();
            iArrayPinned = rules.Select(r => r != null && r.Pinned ? 1 : 0).ToArray();
            llArrayLogicalRegex_Ptr = new Int64[n];
            llArrayLogicalRegex_PtrHigh = new Int64[n];
            llArrayPrimitiveRegex_Ptr = new Int64[n];
            llArrayPrimitiveRegex_PtrHigh = new Int64[n];
            iArrayTrackingType = entries.Select(t => t.TrackingType).ToArray();
            iArrayTrackingId = entries.Select(t => t.TrackingId).ToArray();
            llArrayUpBandwidth_Bytes = entries.Select(t => (long)(t.RateUp * dSeconds)).ToArray();
            llArrayDownBandwidth_Bytes = entries.Select(t => (long)(t.RateDown * dSeconds)).ToArray();
            long[] llUp = llArrayUpBandwidth_Bytes, llDown = llArrayDownBandwidth_Bytes;
            llArrayBandwidth_Bytes = llUp.Select((l, i) => l + llDown[i]).ToArray();
            llArrayBandwidthHigh_Bytes = new Int64[n];
            llArrayUpBandwidthHigh_Bytes = new Int64[n];
            llArrayDownBandwidthHigh_Bytes = new Int64[n];
        }

        public void GetProcessList(bool bActive, out string[] strArrayName, out string[] strArrayRegex, out string[] strArrayCategory, out bool[] bArrayHidden, out Int32[] iArrayPinned,
            out Int64[] llArrayLogicalRegex_Ptr, out Int64[] llArrayLogicalRegex_PtrHigh, out Int64[] llArrayPrimitiveRegex_Ptr, out Int64[] llArrayPrimitiveRegex_PtrHigh,
            out Int32[] iArrayTrackingType, out Int32[] iArrayTrackingId, out Int64[] llArrayBandwidth_Bytes, out Int64[] llArrayBandwidthHigh_Bytes,
            out Int64[] llArrayUpBandwidth_Bytes, out Int64[] llArrayUpBandwidthHigh_Bytes, out Int64[] llArrayDownBandwidth_Bytes, out Int64[] llArrayDownBandwidthHigh_Bytes)
        {
            State state = Read();
            GetList(state, state.Processes, state.ProcessRules, bActive, out strArrayName, out strArrayRegex, out strArrayCategory, out bArrayHidden, out iArrayPinned,
                out llArrayLogicalRegex_Ptr, out llArrayLogicalRegex_PtrHigh, out llArrayPrimitiveRegex_Ptr, out llArrayPrimitiveRegex_PtrHigh, out iArrayTrackingType, out iArrayTrackingId,
                out llArrayBandwidth_Bytes, out llArrayBandwidthHigh_Bytes, out llArrayUpBandwidth_Bytes, out llArrayUpBandwidthHigh_Bytes, out llArrayDownBandwidth_Bytes, out llArrayDownBandwidthHigh_Bytes);
        }

        public void GetDomainList(bool bActive, out string[] strArrayName, out string[] strArrayRegex, out string[] strArrayCategory, out bool[] bArrayHidden, out Int32[] iArrayPinned,
            out Int64[] llArrayLogicalRegex_Ptr, out Int64[] llArrayLogicalRegex_PtrHigh, out Int64[] llArrayPrimitiveRegex_Ptr, out Int64[] llArrayPrimitiveRegex_PtrHigh,
            out Int32[] iArrayTrackingType, out Int32[] iArrayTrackingId, out Int64[] llArrayBandwidth_Bytes, out Int64[] llArrayBandwidthHigh_Bytes,
            out Int64[] llArrayUpBandwidth_Bytes, out Int64[] llArrayUpBandwidthHigh_Bytes, out Int64[] llArrayDownBandwidth_Bytes, out Int64[] llArrayDownBandwidthHigh_Bytes)
        {
            State state = Read();
            GetList(state, state.Domains, state.DomainRules, bActive, out strArrayName, out strArrayRegex, out strArrayCategory, out bArrayHidden, out iArrayPinned,
                out llArrayLogicalRegex_Ptr, out llArrayLogicalRegex_PtrHigh, out llArrayPrimitiveRegex_Ptr, out llArrayPrimitiveRegex_PtrHigh, out iArrayTrackingType, out iArrayTrackingId,
                out llArrayBandwidth_Bytes, out llArrayBandwidthHigh_Bytes, out llArrayUpBandwidth_Bytes, out llArrayUpBandwidthHigh_Bytes, out llArrayDownBandwidth_Bytes, out llArrayDownBandwidthHigh_Bytes);
        }

        private static void GetRule(List<State.Rule> listRule, string strName, out string strRegex, out bool bHidden, out bool bPinned, out Int32 iPriority, out Int32 iBandwidthLimitUp, out Int32 iBandwidthLimitDown)
        {
            State.Rule rule = listRule.Find(r => r.Name == strName) ?? new State.Rule();
            strRegex = rule.Regex;
            bHidden = rule.Hidden;
            bPinned = rule.Pinned;
            iPriority = rule.Priority;
            iBandwidthLimitUp = rule.BandwidthLimitUp;
            iBandwidthLimitDown = rule.BandwidthLimitDown;
        }

        public void GetProcessRule(string strName, out string strRegex, out bool bHidden, out bool bPinned, out Int32 iPriority, out Int32 iBandwidthLimitUp, out Int32 iBandwidthLimitDown)
        {
            GetRule(Read().ProcessRules, strName, out strRegex, out bHidden, out bPinned, out iPriority, out iBandwidthLimitUp, out iBandwidthLimitDown);
        }

        public void GetDomainRule(string strName, out string strRegex, out bool bHidden, out bool bPinned, out Int32 iPriority, out Int32 iBandwidthLimitUp, out Int32 iBandwidthLimitDown)
        {
            GetRule(Read().DomainRules, strName, out strRegex, out bHidden, out bPinned, out iPriority, out iBandwidthLimitUp, out iBandwidthLimitDown);
        }

        private static void SetRule(List<State.Rule> listRule, string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown)
        {
            listRule.RemoveAll(r => r.Name == strName);
            listRule.Add(new State.Rule { Name = strName, Regex = strRegex, Category = strCategory ?? "", Hidden = bHidden, Pinned = bPinned, Priority = iPriority, BandwidthLimitUp = iBandwidthLimitUp, BandwidthLimitDown = iBandwidthLimitDown });
        }

        public void SetProcessRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown)
        {
            Change(s => SetRule(s.ProcessRules, strName, strRegex, strCategory, bHidden, bPinned, iPriority, iBandwidthLimitUp, iBandwidthLimitDown));
        }

        public void SetDomainRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown)
        {
            Change(s => SetRule(s.DomainRules, strName, strRegex, strCategory, bHidden, bPinned, iPriority, iBandwidthLimitUp, iBandwidthLimitDown));
        }

        public void GetRecentDomainList(out string[] strArrayName) { strArrayName = Read().RecentDomains.ToArray(); }

        public void ClearProcessDomainRules() { Change(s => { s.ProcessRules.Clear(); s.DomainRules.Clear(); }); }
    }

    internal class CategoriesManager : Manager, ICategoriesManager
    {
        internal CategoriesManager(BandwidthControlManagerClass service) : base(service) { }

        public void GetCategoryList(out string[] strArrayName) { strArrayName = Read().Categories.Select(c => c.Name).ToArray(); }

        public void GetCategoryRule(string strName, ref bool bHidden, ref bool bPinned, ref Int32 iPriority, ref Int32 iBandwidthLimitUp, ref Int32 iBandwidthLimitDown)
        {
            State.Rule rule = Read().Categories.Find(c => c.Name == strName);
            if (rule == null)
            {
                throw BandwidthControlManagerClass.InvalidArgument("category");
            }
            bHidden = rule.Hidden;
            bPinned = rule.Pinned;
            iPriority = rule.Priority;
            iBandwidthLimitUp = rule.BandwidthLimitUp;
            iBandwidthLimitDown = rule.BandwidthLimitDown;
        }

        public void SetCategoryRule(string strName, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown)
        {
            Change(s =>
            {
                State.Rule rule = s.Categories.Find(c => c.Name == strName);
                if (rule == null)
                {
                    rule = new State.Rule { Name = strName };
                    s.Categories.Add(rule);
                }
                rule.Hidden = bHidden;
                rule.Pinned = bPinned;
                rule.Priority = iPriority;
                rule.BandwidthLimitUp = iBandwidthLimitUp;
                rule.BandwidthLimitDown = iBandwidthLimitDown;
            });
        }

        public void ClearCategories() { Change(s => s.Categories.Clear()); }
    }

    /// <summary>
    /// The network manager is also the connection point container for _INetworkManagerEvents.
    /// </summary>
    internal class NetworkManager : Manager, INetworkManager, IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<int, _INetworkManagerEvents> _dictionarySinks = new Dictionary<int, _INetworkManagerEvents>();
        private int _iNextCookie = 1;

        internal NetworkManager(BandwidthControlManagerClass service) : base(service) { }

        /// <summary>
        /// Calls every advised sink from a thread of the service's own, as a COM server does.
        /// </summary>
        internal void Raise(Action<_INetworkManagerEvents> call)
        {
            _INetworkManagerEvents[] sinks;
            lock (_dictionarySinks)
            {
                sinks = _dictionarySinks.Values.ToArray();
            }
            if (sinks.Length > 0)
            {
                new Thread(() => { foreach (_INetworkManagerEvents sink in sinks) call(sink); }) { IsBackground = true }.Start();
            }
        }

        public void GetNetworkInfoList(out string[] strArrayMACAddress, out string[] strArrayName, out Int32[] iArrayGatewayID, out bool[] bArrayConnected, out string[] strArrayBSSID,
            out string[] strArrayGatewayIPAddress, out Int64[] llArrayBandwidthUp, out Int64[] llArrayBandwidthDown, out Int64[] llArrayTimeT_Date)
        {
            List<State.Network> networks = Read().Networks;
            strArrayMACAddress = networks.Select(n => n.MACAddress).ToArray();
            strArrayName = networks.Select(n => n.Name).ToArray();
            iArrayGatewayID = networks.Select(n => n.GatewayID).ToArray();
            bArrayConnected = networks.Select(n => n.Connected).ToArray();
            strArrayBSSID = networks.Select(n => n.BSSID).ToArray();
            strArrayGatewayIPAddress = networks.Select(n => n.GatewayIPAddress).ToArray();
            llArrayBandwidthUp = networks.Select(n => n.BandwidthUp).ToArray();
            llArrayBandwidthDown = networks.Select(n => n.BandwidthDown).ToArray();
            llArrayTimeT_Date = networks.Select(n => n.TimeLastConnected).ToArray();
        }

        public void GetNetworkInterfaceList(out string[] strArrayMACAddress, out string[] strArrayDescription, out Int32[] iArrayDeviceID, out Int32[] iArrayGatewayID,
            out Int32[] iArrayNetworkInterfaceType, out Int32[] iArrayConnected)
        {
            List<State.Adapter> adapters = Read().Adapters;
            strArrayMACAddress = adapters.Select(a => a.MACAddress).ToArray();
            strArrayDescription = adapters.Select(a => a.Description).ToArray();
            iArrayDeviceID = adapters.Select(a => a.DeviceID).ToArray();
            iArrayGatewayID = adapters.Select(a => a.GatewayID).ToArray();
            iArrayNetworkInterfaceType = adapters.Select(a => a.Type).ToArray();
            iArrayConnected = adapters.Select(a => a.Connected ? 1 : 0).ToArray();
        }

        public void GetNetworkInterfaceDetails(string strMACAddress, out string strDescription, out Int32 iDeviceID, out Int32 iGatewayID, out Int32 iNetworkInterfaceType, out Int32 iConnected,
            out string strSSID, out string strLocalAddress, out string strGatewayIPAddress, out string strGatewayHardwareAddress, out Int32 iChannel, out Int32 iBand,
            out Int32 iWirelessLinkMode, out Int32 iWifiBandCapability, out Int32 iRoaming)
        {
            State.Adapter adapter = Read().Adapters.Find(a => a.MACAddress == strMACAddress);
            if (adapter == null)
            {
                throw BandwidthControlManagerClass.InvalidArgument("adapter " + strMACAddress);
            }
            strDescription = adapter.Description;
            iDeviceID = adapter.DeviceID;
            iGatewayID = adapter.GatewayID;
            iNetworkInterfaceType = adapter.Type;
            iConnected = adapter.Connected ? 1 : 0;
            strSSID = adapter.SSID;
            strLocalAddress = adapter.LocalAddress;
            strGatewayIPAddress = adapter.GatewayIPAddress;
            strGatewayHardwareAddress = adapter.GatewayHardwareAddress;
            iChannel = adapter.Channel;
            iBand = adapter.Band;
            iWirelessLinkMode = adapter.WirelessLinkMode;
            iWifiBandCapability = adapter.WifiBandCapability;
            iRoaming = adapter.Roaming;
        }

        public void SetNetworkLimits(string strMACAddress, Int64 llBandwidthUp, Int64 llBandwidthDown)
        {
            bool bChanged = false;
            Change(s =>
            {
                State.Network network = s.Networks.Find(n => n.MACAddress == strMACAddress);
                if (network == null)
                {
                    throw BandwidthControlManagerClass.InvalidArgument("network " + strMACAddress);
                }
                bChanged = network.BandwidthUp != llBandwidthUp || network.BandwidthDown != llBandwidthDown;
                network.BandwidthUp = llBandwidthUp;
                network.BandwidthDown = llBandwidthDown;
            });
            if (bChanged)
            {
                Raise(sink => sink.NetworkInfoChanged(strMACAddress));
            }
        }

        public void ClearNetworkInfoAndInterfaceLists() { Change(s => { s.Networks.Clear(); s.Adapters.Clear(); }); }

        public void GetAvailableAccessPointList(bool bRefresh, out string[] strArrayName, out string[] strArrayMacAddress, out Int32[] iArrayAuthenticationMode, out Int32[] iArrayChannel,
            out Int32[] iArrayBand, out Int32[] iArrayRSSI, out Int32[] iArrayDot11PhysicalType, out Int32[] iArrayEncryption, out string[] strArrayBSSID,
            out Int64[] llArrayDot11Control_Ssid_SsidLength, out Int64[] llArrayDot11Control_Ssid_SsidLengthHigh, out Int64[] llArrayDot11Control_BssidAddress_AddrLength,
            out Int64[] llArrayDot11Control_BssidAddress_AddrLengthHigh, out Int64[] llArrayDot11Control_Tlv_BufferLength, out Int64[] llArrayDot11Control_Tlv_BufferLengthHigh)
        {
            List<State.AccessPoint> aps = Read().AccessPoints;
            strArrayName = aps.Select(a => a.Name).ToArray();
            strArrayMacAddress = aps.Select(a => a.MacAddress).ToArray();
            iArrayAuthenticationMode = aps.Select(a => a.AuthenticationMode).ToArray();
            iArrayChannel = aps.Select(a => a.Channel).ToArray();
            iArrayBand = aps.Select(a => a.Band).ToArray();
            iArrayRSSI = aps.Select(a => a.RSSI).ToArray();
            iArrayDot11PhysicalType = aps.Select(a => a.PhysicalType).ToArray();
            iArrayEncryption = aps.Select(a => a.Encryption).ToArray();
            strArrayBSSID = aps.Select(a => a.BSSID).ToArray();
            // The control block sizes follow from the entries: the SSID's length, and a BSSID of
            // six bytes once it is known.
            llArrayDot11Control_Ssid_SsidLength = aps.Select(a => (long)a.Name.Length).ToArray();
            llArrayDot11Control_BssidAddress_AddrLength = aps.Select(a => a.BSSID == "" ? 0L : 6L).ToArray();
            llArrayDot11Control_Tlv_BufferLength = new Int64[aps.Count];
            llArrayDot11Control_Ssid_SsidLengthHigh = new Int64[aps.Count];
            llArrayDot11Control_BssidAddress_AddrLengthHigh = new Int64[aps.Count];
            llArrayDot11Control_Tlv_BufferLengthHigh = new Int64[aps.Count];
        }

        public void GetConnectedAccessPointDetailsList(out string[] strArrayConnectedAPID, out string[] strArrayConnectedAPName, out string[] strArrayConnectedAPMacAddress,
            out bool[] bArrayConnectedIsTetheringCapable, out Int32[] iArrayConnectedAPChannel, out Int32[] iArrayConnectedAPBand, out Int32[] iArrayConnectedAPRSSI,
            out Int32[] iArrayConnectedAPTxRate, out Int32[] iArrayConnectedAPRxRate, out Int32[] iArrayConnectedAPLinkQuality, out Int32[] iArrayConnectedDot11physicalType,
            out Int32[] iArrayConnectedAPEncryption, out Int32[] iArrayConnectedAuthenticationMode)
        {
            List<State.AccessPoint> aps = Read().ConnectedAccessPoints;
            strArrayConnectedAPID = aps.Select(a => a.ID).ToArray();
            strArrayConnectedAPName = aps.Select(a => a.Name).ToArray();
            strArrayConnectedAPMacAddress = aps.Select(a => a.MacAddress).ToArray();
            bArrayConnectedIsTetheringCapable = aps.Select(a => a.TetheringCapable).ToArray();
            iArrayConnectedAPChannel = aps.Select(a => a.Channel).ToArray();
            iArrayConnectedAPBand = aps.Select(a => a.Band).ToArray();
            iArrayConnectedAPRSSI = aps.Select(a => a.RSSI).ToArray();
            iArrayConnectedAPTxRate = aps.Select(a => a.TxRate).ToArray();
            iArrayConnectedAPRxRate = aps.Select(a => a.RxRate).ToArray();
            iArrayConnectedAPLinkQuality = aps.Select(a => a.LinkQuality).ToArray();
            iArrayConnectedDot11physicalType = aps.Select(a => a.PhysicalType).ToArray();
            iArrayConnectedAPEncryption = aps.Select(a => a.Encryption).ToArray();
            iArrayConnectedAuthenticationMode = aps.Select(a => a.AuthenticationMode).ToArray();
        }

        /// <summary>
        /// The Wi-Fi adapters are the adapters with the wireless bit, connected or not.
        /// </summary>
        public void GetAvailableWifiNetworkInterfaceList(bool bRefresh, out string[] strArrayMacAddress, out Int32[] iArrayWifiState)
        {
            List<State.Adapter> adapters = Read().Adapters.FindAll(a => (a.Type & (int)NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS) != 0);
            strArrayMacAddress = adapters.Select(a => a.MACAddress).ToArray();
            iArrayWifiState = adapters.Select(a => (int)(a.Connected ? WifiInterfaceState.WifiInterfaceState_Connected : WifiInterfaceState.WifiInterfaceState_Disconnected)).ToArray();
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            // For an interface it does not offer, this stub hands back null with no error. A COM
            // connection point container instead fails the call with CONNECT_E_NOCONNECTION.
            ppCP = riid == typeof(_INetworkManagerEvents).GUID ? this : null;
        }

        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_INetworkManagerEvents).GUID; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (_dictionarySinks)
            {
                pdwCookie = _iNextCookie++;
                // A sink that lacks _INetworkManagerEvents makes this cast throw
                // InvalidCastException. A COM connection point instead reports
                // CONNECT_E_CANNOTCONNECT for such a sink.
                _dictionarySinks[pdwCookie] = (_INetworkManagerEvents)pUnkSink;
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (_dictionarySinks)
            {
                // This stub silently ignores an unknown cookie. A COM connection point rejects it
                // with CONNECT_E_NOCONNECTION.
                _dictionarySinks.Remove(dwCookie);
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }

    internal class ConfigurationManager : Manager, IConfigurationManager
    {
        internal ConfigurationManager(BandwidthControlManagerClass service) : base(service) { }

        public bool BandwidthControlEnabled { get { return Read().BandwidthControlEnabled; } set { Change(s => s.BandwidthControlEnabled = value); } }
        public Int32 PollInterval { get { return Read().PollInterval; } }
        public string HelpBasePath { get { return Read().HelpBasePath; } }
        public bool RunDriver { get { return Read().RunDriver; } set { Change(s => s.RunDriver = value); } }
        public bool RunDynamicBandwidthService { get { return Read().RunDynamicBandwidthService; } set { Change(s => s.RunDynamicBandwidthService = value); } }
        public Int32 RunSpeedTestOnNetworkConnect { get { return Read().RunSpeedTestOnNetworkConnect; } set { Change(s => s.RunSpeedTestOnNetworkConnect = value); } }

        public void ClearConfigurationData() { Change(s => s.Attributes.Clear()); }

        /// <summary>
        /// A value keeps the type it was set with; an unknown attribute reads as null.
        /// </summary>
        public object GetConfigurationAttribute(string strAttribute)
        {
            State.Attribute attribute = Read().Attributes.Find(a => a.Name == strAttribute);
            if (attribute == null)
            {
                return null;
            }
            return Convert.ChangeType(attribute.Value, Type.GetType("System." + attribute.Type), System.Globalization.CultureInfo.InvariantCulture);
        }

        public void SetConfigurationAttribute(string strAttribute, object oValue)
        {
            Change(s =>
            {
                s.Attributes.RemoveAll(a => a.Name == strAttribute);
                if (oValue != null)
                {
                    s.Attributes.Add(new State.Attribute { Name = strAttribute, Type = oValue.GetType().Name, Value = Convert.ToString(oValue, System.Globalization.CultureInfo.InvariantCulture) });
                }
            });
        }

        public void GetNetworkBandwidthDefaults(out Int64 llBandwidthUp, out Int64 llBandwidthDown)
        {
            State state = Read();
            llBandwidthUp = state.DefaultBandwidthUp;
            llBandwidthDown = state.DefaultBandwidthDown;
        }
    }

    internal class SpeedTestManager : Manager, ISpeedTestManager
    {
        internal SpeedTestManager(BandwidthControlManagerClass service) : base(service) { }

        /// <summary>
        /// A test measures the link speed of the network with that gateway. It runs for the state's
        /// test time; Cancel, from any client, ends it early with E_ABORT.
        /// </summary>
        private long RunTest(Int32 iGatewayID, Func<State.Network, long> speed)
        {
            State.Network network = Read().Networks.Find(n => n.GatewayID == iGatewayID);
            if (network == null)
            {
                throw BandwidthControlManagerClass.InvalidArgument("gateway " + iGatewayID);
            }
            int iMilliseconds = 0;
            Change(s => { s.SpeedTestRunning = true; iMilliseconds = s.SpeedTestMilliseconds; });
            DateTime dtEnd = DateTime.UtcNow.AddMilliseconds(iMilliseconds);
            while (DateTime.UtcNow < dtEnd)
            {
                Thread.Sleep(20);
                if (!Read().SpeedTestRunning)
                {
                    throw new COMException("Speed test cancelled", unchecked((int)0x80004004));
                }
            }
            Change(s => s.SpeedTestRunning = false);
            return speed(network);
        }

        public void RunDownloadTest(Int32 iGatewayID, out Int64 llBandwidthDown) { llBandwidthDown = RunTest(iGatewayID, n => n.LinkSpeedDown); }
        public void RunUploadTest(Int32 iGatewayID, out Int64 llBandwidthUp) { llBandwidthUp = RunTest(iGatewayID, n => n.LinkSpeedUp); }
        public bool IsRunning { get { return Read().SpeedTestRunning; } }
        public void Cancel() { Change(s => s.SpeedTestRunning = false); }

        public void GetServerDetails(Int32 iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency)
        {
            List<State.SpeedTestServer> servers = Read().SpeedTestServers;
            if (iServerIndex < 0 || iServerIndex >= servers.Count)
            {
                throw BandwidthControlManagerClass.InvalidArgument("server " + iServerIndex);
            }
            State.SpeedTestServer server = servers[iServerIndex];
            strTargetHostName = server.HostName;
            strHostedBy = server.HostedBy;
            strServerLocation = server.Location;
            strDistance = server.Distance;
            strLatency = server.Latency;
        }
    }

    internal class ServiceManager : Manager, IServiceManager
    {
        internal ServiceManager(BandwidthControlManagerClass service) : base(service) { }

        public Int32 DriverState { get { return Read().DriverState; } }

        public void GetWin32ServiceList(bool bOnlyActive, out string[] strArrayName, out string[] strArrayDescription, out string[] strArrayStatus, out Int32[] iArrayServiceType, out Int32[] iArrayServiceState)
        {
            List<State.Win32Service> services = Read().Services.FindAll(s => !bOnlyActive || s.State == (int)ServiceState.ServiceState_Running);
            strArrayName = services.Select(s => s.Name).ToArray();
            strArrayDescription = services.Select(s => s.Description).ToArray();
            strArrayStatus = services.Select(s => ((ServiceState)s.State).ToString().Replace("ServiceState_", "")).ToArray();
            iArrayServiceType = services.Select(s => s.Type).ToArray();
            iArrayServiceState = services.Select(s => s.State).ToArray();
        }

        /// <summary>
        /// Reports the driver and each adapter as the service sees them, one line each.
        /// </summary>
        public void Diagnostics(Int32 iAction, Int32 iParameter1, Int32 iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults)
        {
            State state = Read();
            List<string> listLines = new List<string>();
            listLines.Add(string.Format("Action {0} ({1}, {2}, {3})", iAction, iParameter1, iParameter2, strParameter3));
            listLines.Add("Driver " + (ServiceState)state.DriverState);
            listLines.AddRange(state.Adapters.Select(a => string.Format("{0} {1} device {2} gateway {3} {4}", a.MACAddress, a.Description, a.DeviceID, a.GatewayID, a.Connected ? "connected" : "disconnected")));
            strArrayDiagnosticsResults = listLines.ToArray();
        }
    }

    internal class ConfigurationFileManager : Manager, IConfigurationFileManager
    {
        internal ConfigurationFileManager(BandwidthControlManagerClass service) : base(service) { }

        public string CurrentProfile { get { return Read().CurrentProfile; } set { Change(s => s.CurrentProfile = value); } }

        /// <summary>
        /// There is no download server here; the service records when the data files were renewed.
        /// </summary>
        public void DownloadDataFiles() { Change(s => s.DataFilesDownloaded = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds); }
    }

    internal class MultiInterfaceManager : Manager, IMultiInterfaceManager, IMultiInterfaceRoutingManagerType2
    {
        internal MultiInterfaceManager(BandwidthControlManagerClass service) : base(service) { }

        public bool MultiInterfaceEnabled { get { return Read().MultiInterfaceEnabled; } set { Change(s => s.MultiInterfaceEnabled = value); } }
        public Int32 MultiInterfaceRoutingManagerType { get { return Read().RoutingManagerType; } }

        /// <summary>
        /// Type 2 is type 1 with a type order and a signal-strength minimum, so one object serves both.
        /// </summary>
        public object GetMultiInterfaceRoutingManager(Int32 iMultiInterfaceRoutingManagerType)
        {
            if (iMultiInterfaceRoutingManagerType != 1 && iMultiInterfaceRoutingManagerType != 2)
            {
                throw BandwidthControlManagerClass.InvalidArgument("routing manager type " + iMultiInterfaceRoutingManagerType);
            }
            return this;
        }

        public void GetPriorityRouting(out Int32[] iArrayNetworkInterfaceType, out string[] strArrayMACAddress)
        {
            List<State.Priority> priorities = Read().PriorityRouting;
            iArrayNetworkInterfaceType = priorities.Select(p => p.Type).ToArray();
            strArrayMACAddress = priorities.Select(p => p.MACAddress).ToArray();
        }

        public void SetPriorityRouting(Int32[] iArrayNetworkInterfaceType, string[] strArrayMACAddress)
        {
            Change(s => s.PriorityRouting = iArrayNetworkInterfaceType.Select((t, i) => new State.Priority { Type = t, MACAddress = strArrayMACAddress[i] }).ToList());
        }

        public void Clear() { Change(s => { s.PriorityRouting.Clear(); s.TypeOrder.Clear(); }); }
        public void GetTypeOrder(out Int32[] iArrayNetworkInterfaceType) { iArrayNetworkInterfaceType = Read().TypeOrder.ToArray(); }
        public void SetTypeOrder(Int32[] iArrayNetworkInterfaceType) { Change(s => s.TypeOrder = iArrayNetworkInterfaceType.ToList()); }
        public Int32 SignalStrengthMinimum { get { return Read().SignalStrengthMinimum; } set { Change(s => s.SignalStrengthMinimum = value); } }
    }

    internal class ActivityManager : Manager, IActivityManager
    {
        internal ActivityManager(BandwidthControlManagerClass service) : base(service) { }

        public bool ActivityRulesEnabled { get { return Read().ActivityRulesEnabled; } set { Change(s => s.ActivityRulesEnabled = value); } }

        private static Predicate<State.ActivityRule> Match(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount)
        {
            return r => r.Priority == iPriority && r.CurrentPortCount == iCurrentPortCount && r.PreviousPortCount == iPreviousPortCount;
        }

        public void GetPriorityConnectionCountTriggeredRuleList(out Int32[] iArrayPriority, out Int32[] iArrayCurrentPortCount, out Int32[] iArrayPreviousPortCount)
        {
            List<State.ActivityRule> rules = Read().ActivityRules;
            iArrayPriority = rules.Select(r => r.Priority).ToArray();
            iArrayCurrentPortCount = rules.Select(r => r.CurrentPortCount).ToArray();
            iArrayPreviousPortCount = rules.Select(r => r.PreviousPortCount).ToArray();
        }

        public void GetPriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount, out string[] strArrayName, out Int32[] iArrayServiceState, out bool[] bArrayWait)
        {
            State.ActivityRule rule = Read().ActivityRules.Find(Match(iPriority, iCurrentPortCount, iPreviousPortCount));
            if (rule == null)
            {
                throw BandwidthControlManagerClass.InvalidArgument("activity rule");
            }
            strArrayName = rule.Actions.Select(a => a.Name).ToArray();
            iArrayServiceState = rule.Actions.Select(a => a.State).ToArray();
            bArrayWait = rule.Actions.Select(a => a.Wait).ToArray();
        }

        public void SetPriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount, string[] strArrayName, Int32[] iArrayServiceState, bool[] bArrayWait)
        {
            Change(s =>
            {
                s.ActivityRules.RemoveAll(Match(iPriority, iCurrentPortCount, iPreviousPortCount));
                s.ActivityRules.Add(new State.ActivityRule
                {
                    Priority = iPriority, CurrentPortCount = iCurrentPortCount, PreviousPortCount = iPreviousPortCount,
                    Actions = strArrayName.Select((n, i) => new State.ServiceAction { Name = n, State = iArrayServiceState[i], Wait = bArrayWait[i] }).ToList()
                });
            });
        }

        public void RemovePriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount)
        {
            Change(s => s.ActivityRules.RemoveAll(Match(iPriority, iCurrentPortCount, iPreviousPortCount)));
        }

        public void ClearPriorityConnectionCountTriggeredRules() { Change(s => s.ActivityRules.Clear()); }
    }

    internal class GroupBoostManager : Manager, IGroupBoostManager
    {
        internal GroupBoostManager(BandwidthControlManagerClass service) : base(service) { }

        public Int32 GroupBoostEnabledState { get { return Read().GroupBoostEnabledState; } set { Change(s => s.GroupBoostEnabledState = value); } }
        public void ClearBoostedGroups() { Change(s => s.BoostGroups.Clear()); }

        private static void GetActions(State.BoostGroup group, out string[] strArrayServiceName, out Int32[] iArrayServiceStartType, out Int32[] iArrayServiceState, out bool[] bArrayWait)
        {
            List<State.ServiceAction> actions = group != null ? group.Actions : new List<State.ServiceAction>();
            strArrayServiceName = actions.Select(a => a.Name).ToArray();
            iArrayServiceStartType = actions.Select(a => a.StartType).ToArray();
            iArrayServiceState = actions.Select(a => a.State).ToArray();
            bArrayWait = actions.Select(a => a.Wait).ToArray();
        }

        /// <summary>
        /// Slots without a service name carry no action and are not kept.
        /// </summary>
        private void SetActions(Predicate<State.BoostGroup> match, Func<State.BoostGroup> create, string[] strArrayServiceName, Int32[] iArrayServiceStartType, Int32[] iArrayServiceState, bool[] bArrayWait)
        {
            Change(s =>
            {
                s.BoostGroups.RemoveAll(match);
                State.BoostGroup group = create();
                group.Actions = strArrayServiceName.Select((n, i) => new State.ServiceAction { Name = n, StartType = iArrayServiceStartType[i], State = iArrayServiceState[i], Wait = bArrayWait[i] })
                    .Where(a => a.Name != null).ToList();
                s.BoostGroups.Add(group);
            });
        }

        public void GetBoostedGroupPriorityList(out Int32[] iArrayPriority) { iArrayPriority = Read().BoostGroups.Where(g => g.Category == null).Select(g => g.Priority).ToArray(); }

        public void GetBoostedGroupPriorityActionList(Int32 iPriority, out string[] strArrayServiceName, out Int32[] iArrayServiceStartType, out Int32[] iArrayServiceState, out bool[] bArrayWait)
        {
            GetActions(Read().BoostGroups.Find(g => g.Category == null && g.Priority == iPriority), out strArrayServiceName, out iArrayServiceStartType, out iArrayServiceState, out bArrayWait);
        }

        public void SetBoostedGroupPriorityActionList(Int32 iPriority, string[] strArrayServiceName, Int32[] iArrayServiceStartType, Int32[] iArrayServiceState, bool[] bArrayWait)
        {
            SetActions(g => g.Category == null && g.Priority == iPriority, () => new State.BoostGroup { Priority = iPriority }, strArrayServiceName, iArrayServiceStartType, iArrayServiceState, bArrayWait);
        }

        public void GetBoostedGroupCategoryList(out string[] strArrayCategory) { strArrayCategory = Read().BoostGroups.Where(g => g.Category != null).Select(g => g.Category).ToArray(); }

        public void GetBoostedGroupCategoryActionList(string strCategory, out string[] strArrayServiceName, out Int32[] iArrayServiceStartType, out Int32[] iArrayServiceState, out bool[] bArrayWait)
        {
            GetActions(Read().BoostGroups.Find(g => g.Category == strCategory), out strArrayServiceName, out iArrayServiceStartType, out iArrayServiceState, out bArrayWait);
        }

        public void SetBoostedGroupCategoryActionList(string strCategory, string[] strArrayServiceName, Int32[] iArrayServiceStartType, Int32[] iArrayServiceState, bool[] bArrayWait)
        {
            SetActions(g => g.Category == strCategory, () => new State.BoostGroup { Category = strCategory }, strArrayServiceName, iArrayServiceStartType, iArrayServiceState, bArrayWait);
        }

        /// <summary>
        /// The boosted services are those named in any group; the stopped ones are those among them
        /// that the service list shows stopped.
        /// </summary>
        public void GetBoostedGroupActiveStastics(out Int32 iCPUUsage, out Int64 llMemoryUsage, out Int32 iBoostedServiceCount, out Int32 iStoppedServiceCount)
        {
            State state = Read();
            HashSet<string> setNames = new HashSet<string>(state.BoostGroups.SelectMany(g => g.Actions).Select(a => a.Name));
            iCPUUsage = state.BoostCPUUsage;
            llMemoryUsage = state.BoostMemoryUsage;
            iBoostedServiceCount = setNames.Count;
            iStoppedServiceCount = state.Services.Count(s => setNames.Contains(s.Name) && s.State == (int)ServiceState.ServiceState_Stopped);
        }
    }
}
