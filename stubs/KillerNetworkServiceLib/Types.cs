// Stand-in for the Windows network service's COM type library (KillerNetworkServiceLib).
// The real service runs only on Windows; these are the shapes that the project's code calls,
// served by the stand-in service in Service.cs.
using System;
using System.Runtime.InteropServices;

namespace KillerNetworkServiceLib
{
    /// <summary>
    /// Declares only the enums and interfaces through which callers reach the network service, with
    /// no behaviour of their own. IBandwidthControlManager hands out a factory whose getters return
    /// each manager typed as object, and these interfaces are the shapes those objects take.
    /// NetworkInterfaceType is a flags enum, so wired and wireless combined give 3.
    /// _INetworkManagerEvents is the callback shape for notifications that carry a MAC address.
    /// </summary>
    [Flags]
    public enum NetworkInterfaceType
    {
        KN_NETWORK_INTERFACE_TYPE_UNKNOWN = 0x00000000,
        KN_NETWORK_INTERFACE_TYPE_WIRED = 0x00000001,
        KN_NETWORK_INTERFACE_TYPE_WIRELESS = 0x00000002
    }

    public enum WirelessLinkMode { WirelessLinkMode_Unknown = 0, WirelessLinkMode_11a = 1, WirelessLinkMode_11b = 2, WirelessLinkMode_11g = 3, WirelessLinkMode_11n = 4, WirelessLinkMode_11ac = 5, WirelessLinkMode_11ad = 6 }
    public enum APBand { APBand_Unknown = 0, APBand_2_4GHz = 1, APBand_5GHz = 2, APBand_Dual = 3, APBand_60GHz = 4 }
    public enum Dot11PhysicalType { Dot11PhysicalType_Unknown = 0, Dot11PhysicalType_OFDM = 4, Dot11PhysicalType_HRDSSS = 5, Dot11PhysicalType_ERP = 6, Dot11PhysicalType_HT = 7, Dot11PhysicalType_VHT = 8 }
    public enum WifiInterfaceState { WifiInterfaceState_NotReady = 0, WifiInterfaceState_Connected = 1, WifiInterfaceState_Disconnected = 4 }
    public enum RunSpeedTestOnNetworkConnectType { RunSpeedTestOnNetworkConnectType_None = 0, RunSpeedTestOnNetworkConnectType_NewNetwork = 1, RunSpeedTestOnNetworkConnectType_Always = 2 }
    public enum GroupBoostState { GroupBoostState_Disabled = 0, GroupBoostState_Enabled = 1, GroupBoostState_Active = 2 }
    public enum ServiceState { ServiceState_Unknown = 0, ServiceState_Stopped = 1, ServiceState_StartPending = 2, ServiceState_StopPending = 3, ServiceState_Running = 4 }
    public enum ServiceType { ServiceType_KernelDriver = 1, ServiceType_FileSystemDriver = 2, ServiceType_OwnProcess = 16, ServiceType_ShareProcess = 32 }
    public enum ServiceStart { ServiceStart_Boot = 0, ServiceStart_System = 1, ServiceStart_Auto = 2, ServiceStart_Demand = 3, ServiceStart_Disabled = 4 }
    public enum MultiInterfaceRoutingManagerType { MultiInterfaceRoutingManagerType_Unknown = 0, MultiInterfaceRoutingManagerType_1 = 1, MultiInterfaceRoutingManagerType_2 = 2 }
    public enum BWCInitializeType { BWCInitializeType_UISERVICE_NORMAL = 0 }

    public interface IBandwidthControlManager
    {
        void Initialize(Int32 iInitializeType, Int32 iParameter1, Int32 iParameter2, string strParameter3, string strParameter4);
        void GetVersion(out Int32 iVersionMajor, out Int32 iVersionMinor);
        object GetFactoryManager();
        bool Ping();
    }

    public interface IFactoryManager
    {
        object GetRulesManager();
        object GetCategoriesManager();
        object GetNetworkManager();
        object GetConfigurationManager();
        object GetSpeedTestManager();
        object GetServiceManager();
        object GetConfigurationFileManager();
        object GetMultiInterfaceManager();
        object GetActivityManager();
        object GetGroupBoostManager();
    }

    public interface IRulesManager
    {
        void GetProcessList(bool bActive, out string[] strArrayName, out string[] strArrayRegex, out string[] strArrayCategory, out bool[] bArrayHidden, out Int32[] iArrayPinned,
            out Int64[] llArrayLogicalRegex_Ptr, out Int64[] llArrayLogicalRegex_PtrHigh, out Int64[] llArrayPrimitiveRegex_Ptr, out Int64[] llArrayPrimitiveRegex_PtrHigh,
            out Int32[] iArrayTrackingType, out Int32[] iArrayTrackingId, out Int64[] llArrayBandwidth_Bytes, out Int64[] llArrayBandwidthHigh_Bytes,
            out Int64[] llArrayUpBandwidth_Bytes, out Int64[] llArrayUpBandwidthHigh_Bytes, out Int64[] llArrayDownBandwidth_Bytes, out Int64[] llArrayDownBandwidthHigh_Bytes);
        void GetDomainList(bool bActive, out string[] strArrayName, out string[] strArrayRegex, out string[] strArrayCategory, out bool[] bArrayHidden, out Int32[] iArrayPinned,
            out Int64[] llArrayLogicalRegex_Ptr, out Int64[] llArrayLogicalRegex_PtrHigh, out Int64[] llArrayPrimitiveRegex_Ptr, out Int64[] llArrayPrimitiveRegex_PtrHigh,
            out Int32[] iArrayTrackingType, out Int32[] iArrayTrackingId, out Int64[] llArrayBandwidth_Bytes, out Int64[] llArrayBandwidthHigh_Bytes,
            out Int64[] llArrayUpBandwidth_Bytes, out Int64[] llArrayUpBandwidthHigh_Bytes, out Int64[] llArrayDownBandwidth_Bytes, out Int64[] llArrayDownBandwidthHigh_Bytes);
        void GetProcessRule(string strName, out string strRegex, out bool bHidden, out bool bPinned, out Int32 iPriority, out Int32 iBandwidthLimitUp, out Int32 iBandwidthLimitDown);
        void GetDomainRule(string strName, out string strRegex, out bool bHidden, out bool bPinned, out Int32 iPriority, out Int32 iBandwidthLimitUp, out Int32 iBandwidthLimitDown);
        void SetProcessRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown);
        void SetDomainRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown);
        void GetRecentDomainList(out string[] strArrayName);
        void ClearProcessDomainRules();
    }

    public interface ICategoriesManager
    {
        void GetCategoryList(out string[] strArrayName);
        void GetCategoryRule(string strName, ref bool bHidden, ref bool bPinned, ref Int32 iPriority, ref Int32 iBandwidthLimitUp, ref Int32 iBandwidthLimitDown);
        void SetCategoryRule(string strName, bool bHidden, bool bPinned, Int32 iPriority, Int32 iBandwidthLimitUp, Int32 iBandwidthLimitDown);
        void ClearCategories();
    }

    public interface INetworkManager
    {
        void GetNetworkInfoList(out string[] strArrayMACAddress, out string[] strArrayName, out Int32[] iArrayGatewayID, out bool[] bArrayConnected, out string[] strArrayBSSID,
            out string[] strArrayGatewayIPAddress, out Int64[] llArrayBandwidthUp, out Int64[] llArrayBandwidthDown, out Int64[] llArrayTimeT_Date);
        void GetNetworkInterfaceList(out string[] strArrayMACAddress, out string[] strArrayDescription, out Int32[] iArrayDeviceID, out Int32[] iArrayGatewayID,
            out Int32[] iArrayNetworkInterfaceType, out Int32[] iArrayConnected);
        void GetNetworkInterfaceDetails(string strMACAddress, out string strDescription, out Int32 iDeviceID, out Int32 iGatewayID, out Int32 iNetworkInterfaceType, out Int32 iConnected,
            out string strSSID, out string strLocalAddress, out string strGatewayIPAddress, out string strGatewayHardwareAddress, out Int32 iChannel, out Int32 iBand,
            out Int32 iWirelessLinkMode, out Int32 iWifiBandCapability, out Int32 iRoaming);
        void SetNetworkLimits(string strMACAddress, Int64 llBandwidthUp, Int64 llBandwidthDown);
        void ClearNetworkInfoAndInterfaceLists();
        void GetAvailableAccessPointList(bool bRefresh, out string[] strArrayName, out string[] strArrayMacAddress, out Int32[] iArrayAuthenticationMode, out Int32[] iArrayChannel,
            out Int32[] iArrayBand, out Int32[] iArrayRSSI, out Int32[] iArrayDot11PhysicalType, out Int32[] iArrayEncryption, out string[] strArrayBSSID,
            out Int64[] llArrayDot11Control_Ssid_SsidLength, out Int64[] llArrayDot11Control_Ssid_SsidLengthHigh, out Int64[] llArrayDot11Control_BssidAddress_AddrLength,
            out Int64[] llArrayDot11Control_BssidAddress_AddrLengthHigh, out Int64[] llArrayDot11Control_Tlv_BufferLength, out Int64[] llArrayDot11Control_Tlv_BufferLengthHigh);
        void GetConnectedAccessPointDetailsList(out string[] strArrayConnectedAPID, out string[] strArrayConnectedAPName, out string[] strArrayConnectedAPMacAddress,
            out bool[] bArrayConnectedIsTetheringCapable, out Int32[] iArrayConnectedAPChannel, out Int32[] iArrayConnectedAPBand, out Int32[] iArrayConnectedAPRSSI,
            out Int32[] iArrayConnectedAPTxRate, out Int32[] iArrayConnectedAPRxRate, out Int32[] iArrayConnectedAPLinkQuality, out Int32[] iArrayConnectedDot11physicalType,
            out Int32[] iArrayConnectedAPEncryption, out Int32[] iArrayConnectedAuthenticationMode);
        void GetAvailableWifiNetworkInterfaceList(bool bRefresh, out string[] strArrayMacAddress, out Int32[] iArrayWifiState);
    }

    public interface IConfigurationManager
    {
        bool BandwidthControlEnabled { get; set; }
        Int32 PollInterval { get; }
        string HelpBasePath { get; }
        bool RunDriver { get; set; }
        bool RunDynamicBandwidthService { get; set; }
        Int32 RunSpeedTestOnNetworkConnect { get; set; }
        void ClearConfigurationData();
        object GetConfigurationAttribute(string strAttribute);
        void SetConfigurationAttribute(string strAttribute, object oValue);
        void GetNetworkBandwidthDefaults(out Int64 llBandwidthUp, out Int64 llBandwidthDown);
    }

    public interface ISpeedTestManager
    {
        void RunDownloadTest(Int32 iGatewayID, out Int64 llBandwidthDown);
        void RunUploadTest(Int32 iGatewayID, out Int64 llBandwidthUp);
        bool IsRunning { get; }
        void Cancel();
        void GetServerDetails(Int32 iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency);
    }

    public interface IServiceManager
    {
        Int32 DriverState { get; }
        void GetWin32ServiceList(bool bOnlyActive, out string[] strArrayName, out string[] strArrayDescription, out string[] strArrayStatus, out Int32[] iArrayServiceType, out Int32[] iArrayServiceState);
        void Diagnostics(Int32 iAction, Int32 iParameter1, Int32 iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults);
    }

    public interface IConfigurationFileManager
    {
        string CurrentProfile { get; set; }
        void DownloadDataFiles();
    }

    public interface IMultiInterfaceManager
    {
        bool MultiInterfaceEnabled { get; set; }
        Int32 MultiInterfaceRoutingManagerType { get; }
        object GetMultiInterfaceRoutingManager(Int32 iMultiInterfaceRoutingManagerType);
    }

    public interface IMultiInterfaceRoutingManagerType1
    {
        void GetPriorityRouting(out Int32[] iArrayNetworkInterfaceType, out string[] strArrayMACAddress);
        void SetPriorityRouting(Int32[] iArrayNetworkInterfaceType, string[] strArrayMACAddress);
        void Clear();
    }

    public interface IMultiInterfaceRoutingManagerType2 : IMultiInterfaceRoutingManagerType1
    {
        void GetTypeOrder(out Int32[] iArrayNetworkInterfaceType);
        void SetTypeOrder(Int32[] iArrayNetworkInterfaceType);
        Int32 SignalStrengthMinimum { get; set; }
    }

    public interface IActivityManager
    {
        bool ActivityRulesEnabled { get; set; }
        void GetPriorityConnectionCountTriggeredRuleList(out Int32[] iArrayPriority, out Int32[] iArrayCurrentPortCount, out Int32[] iArrayPreviousPortCount);
        void GetPriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount, out string[] strArrayName, out Int32[] iArrayServiceState, out bool[] bArrayWait);
        void SetPriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount, string[] strArrayName, Int32[] iArrayServiceState, bool[] bArrayWait);
        void RemovePriorityConnectionCountTriggeredRule(Int32 iPriority, Int32 iCurrentPortCount, Int32 iPreviousPortCount);
        void ClearPriorityConnectionCountTriggeredRules();
    }

    public interface IGroupBoostManager
    {
        Int32 GroupBoostEnabledState { get; set; }
        void ClearBoostedGroups();
        void GetBoostedGroupPriorityList(out Int32[] iArrayPriority);
        void GetBoostedGroupPriorityActionList(Int32 iPriority, out string[] strArrayServiceName, out Int32[] iArrayServiceStartType, out Int32[] iArrayServiceState, out bool[] bArrayWait);
        void SetBoostedGroupPriorityActionList(Int32 iPriority, string[] strArrayServiceName, Int32[] iArrayServiceStartType, Int32[] iArrayServiceState, bool[] bArrayWait);
        void GetBoostedGroupCategoryList(out string[] strArrayCategory);
        void GetBoostedGroupCategoryActionList(string strCategory, out string[] strArrayServiceName, out Int32[] iArrayServiceStartType, out Int32[] iArrayServiceState, out bool[] bArrayWait);
        void SetBoostedGroupCategoryActionList(string strCategory, string[] strArrayServiceName, Int32[] iArrayServiceStartType, Int32[] iArrayServiceState, bool[] bArrayWait);
        void GetBoostedGroupActiveStastics(out Int32 iCPUUsage, out Int64 llMemoryUsage, out Int32 iBoostedServiceCount, out Int32 iStoppedServiceCount);
    }

    /// <summary>
    /// Event interface of the network manager's connection point.
    /// </summary>
    [Guid("6C1E2E6A-3F0B-4C61-9C1B-7D2F5B1A9E40")]
    public interface _INetworkManagerEvents
    {
        void NetworkInterfaceConnected(string strMACAddress);
        void NetworkInfoChanged(string strMACAddress);
    }
}
