/*
 * Holds read-only snapshots of Wi-Fi data reported by the network service: access points in range,
 * details of the access point currently joined, and the state of each Wi-Fi adapter. Each public
 * interface is paired with an internal class, and that class's constructor is the only place
 * values are set. Callers outside the assembly can therefore read the data but cannot build or
 * change it. The scan snapshot also rebuilds three 64-bit lengths from the split halves the
 * service delivers.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    /// <summary>
    /// Describes one access point found in a scan; Band here is the typed APBand value.
    /// </summary>
    public interface IAccessPointInfo
    {
        string Name { get; }
        string MacAddress { get; }
        int AuthenticationMode { get; }
        int Channel { get; }
        APBand Band { get; }
        int RSSI { get; }
        Dot11PhysicalType Dot11PhysicalType { get; }
        int Encryption { get; }
        string BSSID { get; }
        long SsidLength { get; }
        long BssidAddressLength { get; }
        long TlvBufferLength { get; }
    }

    /// <summary>
    /// Every setter is private and only the constructor assigns, so an instance never changes after
    /// it is built.
    /// </summary>
    internal class AccessPointInfo : IAccessPointInfo
    {
        public string Name { get; private set; }
        public string MacAddress { get; private set; }
        public int AuthenticationMode { get; private set; }
        public int Channel { get; private set; }
        public APBand Band { get; private set; }
        public int RSSI { get; private set; }
        public Dot11PhysicalType Dot11PhysicalType { get; private set; }
        public int Encryption { get; private set; }
        public string BSSID { get; private set; }
        public long SsidLength { get; private set; }
        public long BssidAddressLength { get; private set; }
        public long TlvBufferLength { get; private set; }

        /// <summary>
        /// The service sends each 64-bit length as a low and a high half; they are joined here.
        /// </summary>
        internal AccessPointInfo(string strName, string strMacAddress, int iAuthenticationMode, int iChannel, APBand eBand, int iRSSI, Dot11PhysicalType eDot11PhysicalType,
                                 int iEncryption, string strBSSID, long lSsidLength, long lSsidLengthHigh, long lBssidAddressLength, long lBssidAddressLengthHigh,
                                 long lTlvBufferLength, long lTlvBufferLengthHigh)
        {
            Name = strName;
            MacAddress = strMacAddress;
            AuthenticationMode = iAuthenticationMode;
            Channel = iChannel;
            Band = eBand;
            RSSI = iRSSI;
            Dot11PhysicalType = eDot11PhysicalType;
            Encryption = iEncryption;
            BSSID = strBSSID;
            // The cast to uint keeps only the low 32 bits and zero-extends them, so a low half
            // that arrives negative does not fill the high word with ones. For example, high 1 and
            // low 5 give 4294967296 + 5 = 4294967301, and in the default unchecked context high 0
            // with low -1 gives 4294967295 rather than -1. Bits of the high half above 32 are
            // shifted out.
            SsidLength = (lSsidLengthHigh << 32) | (uint)lSsidLength;
            BssidAddressLength = (lBssidAddressLengthHigh << 32) | (uint)lBssidAddressLength;
            TlvBufferLength = (lTlvBufferLengthHigh << 32) | (uint)lTlvBufferLength;
        }
    }

    /// <summary>
    /// Describes the access point an adapter is joined to; unlike IAccessPointInfo, Band is a plain
    /// int, and link rates and quality are included.
    /// </summary>
    public interface IAccessPointInfoConnected
    {
        string ID { get; }
        string Name { get; }
        string MacAddress { get; }
        bool IsTetheringCapable { get; }
        Dot11PhysicalType Dot11PhysicalType { get; }
        int Channel { get; }
        int Band { get; }
        int RSSI { get; }
        int TxRate { get; }
        int RxRate { get; }
        int LinkQuality { get; }
        int Encryption { get; }
        int AuthenticationMode { get; }
    }

    /// <summary>
    /// Built with all values at once, like AccessPointInfo, and unchanged afterwards.
    /// </summary>
    internal class AccessPointInfoConnected : IAccessPointInfoConnected
    {
        public string ID { get; private set; }
        public string Name { get; private set; }
        public string MacAddress { get; private set; }
        public bool IsTetheringCapable { get; private set; }
        public Dot11PhysicalType Dot11PhysicalType { get; private set; }
        public int Channel { get; private set; }
        public int Band { get; private set; }
        public int RSSI { get; private set; }
        public int TxRate { get; private set; }
        public int RxRate { get; private set; }
        public int LinkQuality { get; private set; }
        public int Encryption { get; private set; }
        public int AuthenticationMode { get; private set; }

        internal AccessPointInfoConnected(string strID, string strName, string strMacAddress, bool bIsTetheringCapable, Dot11PhysicalType eDot11PhysicalType, int iChannel, int iBand,
                                          int iRSSI, int iTxRate, int iRxRate, int iLinkQuality, int iEncryption, int iAuthenticationMode)
        {
            ID = strID;
            Name = strName;
            MacAddress = strMacAddress;
            IsTetheringCapable = bIsTetheringCapable;
            Dot11PhysicalType = eDot11PhysicalType;
            Channel = iChannel;
            Band = iBand;
            RSSI = iRSSI;
            TxRate = iTxRate;
            RxRate = iRxRate;
            LinkQuality = iLinkQuality;
            Encryption = iEncryption;
            AuthenticationMode = iAuthenticationMode;
        }
    }

    /// <summary>
    /// Pairs a Wi-Fi adapter's MAC address with its current interface state.
    /// </summary>
    public interface IWifiNetworkInterfaceInfo
    {
        string MacAddress { get; }
        WifiInterfaceState WifiInterfaceState { get; }
    }

    internal class WifiNetworkInterfaceInfo : IWifiNetworkInterfaceInfo
    {
        public string MacAddress { get; private set; }
        public WifiInterfaceState WifiInterfaceState { get; private set; }

        internal WifiNetworkInterfaceInfo(string strMacAddress, WifiInterfaceState eWifiInterfaceState)
        {
            MacAddress = strMacAddress;
            WifiInterfaceState = eWifiInterfaceState;
        }
    }
}
