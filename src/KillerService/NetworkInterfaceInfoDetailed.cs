/*
 * Extends the basic interface record with IP configuration, link speeds and wireless details, all
 * fixed at construction. The base class still stores identity, type and connection state. Dump
 * prints the base line first and then the extra fields.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    /// <summary>
    /// Inherits the flag tests and the settable DeviceID, GatewayID and DisplayNetworkInterfaceType
    /// from the base class. Every property added here has a private setter.
    /// </summary>
    internal class NetworkInterfaceInfoDetailed : NetworkInterfaceInfo, INetworkInterfaceInfoDetailed
    {
        public string IPV4Address
        {
            get;
            private set;
        }

        public string IPV6Address
        {
            get;
            private set;
        }

        public string DefaultGateway
        {
            get;
            private set;
        }

        public string SubnetMask
        {
            get;
            private set;
        }

        public int LinkSpeedUp
        {
            get;
            private set;
        }

        public int LinkSpeedDown
        {
            get;
            private set;
        }

        public KillerNetworkServiceLib.WirelessLinkMode WirelessLinkMode
        {
            get;
            private set;
        }

        public KillerNetworkServiceLib.APBand WirelessAPBand
        {
            get;
            private set;
        }

        public int WirelessSignalstrength
        {
            get;
            private set;
        }

        /// <summary>
        /// The base constructor runs first with the six identity arguments, then the remaining nine
        /// are stored here. The wireless values are stored as given, whatever the interface type.
        /// </summary>
        internal NetworkInterfaceInfoDetailed(string strMACAddress, string strName, int iDeviceID, int iGatewayID, KillerNetworkServiceLib.NetworkInterfaceType eNetworkInterfaceType, bool bConnected, 
                                              string strIPV4Address, string strIPV6Address, string strDefaultGateway, string strSubnetMask, int iLinkSpeedUp, int iLinkSpeedDown, KillerNetworkServiceLib.WirelessLinkMode knWirelessLinkMode, KillerNetworkServiceLib.APBand knWirelessAPBand, int iWirelessSignalstrength) : base(strMACAddress, strName, iDeviceID, iGatewayID, eNetworkInterfaceType, bConnected)
        {
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            DefaultGateway = strDefaultGateway;
            SubnetMask = strSubnetMask;
            LinkSpeedUp = iLinkSpeedUp;
            LinkSpeedDown = iLinkSpeedDown;
            WirelessLinkMode = knWirelessLinkMode;
            WirelessAPBand = knWirelessAPBand;
            WirelessSignalstrength = iWirelessSignalstrength;
        }

        public override string Dump()
        {
            // Reuses the base output and appends the extra fields after a single space, so the
            // result stays on one line and begins with the same text as the base Dump.
            string str = base.Dump();
            str += " ";

            // The enum values are converted to their names first. Link speeds and signal strength
            // are padded to width 4.
            str += string.Format("IPV4Address:{0,20:S}\t\tIPV6Address:{1,20:S}\t\tDefaultGateway:{2,20:S}\t\tSubnetMask:{3,20:S}\t\tLinkSpeedUp:{4,4:D}\t\tLinkSpeedDown:{5,4:D}\t\tWirelessLinkMode:{6,20:S}\t\tWirelessAPBand:{7,20:S}\t\tWirelessSignalstrength:{8,4:D}", IPV4Address, IPV6Address, DefaultGateway, SubnetMask, LinkSpeedUp, LinkSpeedDown, WirelessLinkMode.ToString(), WirelessAPBand.ToString(), WirelessSignalstrength);

            return str;
        }
    }
}
