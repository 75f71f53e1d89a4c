/*
 * Describes a network adapter by MAC address, name, device and gateway ids, interface type and
 * connection state. The interface type is tested as bit flags: a type matches a mask when the two
 * share any set bit. The short constructor leaves the type as unknown and the connection as false.
 * DisplayNetworkInterfaceType starts empty in both constructors and can be set by callers.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    internal class NetworkInterfaceInfo : INetworkInterfaceInfo
    {
        public string MACAddress
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public int DeviceID
        {
            get;
            set;
        }

        public int GatewayID
        {
            get;
            set;
        }

        public KillerNetworkServiceLib.NetworkInterfaceType NetworkInterfaceType
        {
            get;
            private set;
        }

        public string DisplayNetworkInterfaceType
        {
            get;
            set;
        }

        public bool Connected
        {
            get;
            private set;
        }

        internal NetworkInterfaceInfo(string strMACAddress, string strName, int iDeviceID, int iGatewayID, KillerNetworkServiceLib.NetworkInterfaceType eNetworkInterfaceType, bool bConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            DeviceID = iDeviceID;
            GatewayID = iGatewayID;
            NetworkInterfaceType = eNetworkInterfaceType;
            Connected = bConnected;
            DisplayNetworkInterfaceType = "";
        }

        /// <summary>
        /// Used when only identity and ids are known. The type and connection state are fixed at
        /// these values because their setters are private.
        /// </summary>
        internal NetworkInterfaceInfo(string strMACAddress, string strName, int iDeviceID, int iGatewayID)
        {
            MACAddress = strMACAddress;
            Name = strName;
            DeviceID = iDeviceID;
            GatewayID = iGatewayID;
            NetworkInterfaceType = KillerNetworkServiceLib.NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_UNKNOWN;
            Connected = false;
            DisplayNetworkInterfaceType = "";
        }

        /// <summary>
        /// IsWireless and IsWired are shortcuts that test against one fixed flag each, through the
        /// static IsType.
        /// </summary>
        public static bool IsWireless(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType)
        {
            return IsType(networkInterfaceType, KillerNetworkServiceLib.NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS);
        }

        public static bool IsWired(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType)
        {
            return IsType(networkInterfaceType, KillerNetworkServiceLib.NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED);
        }

        public bool IsWireless()
        {
            return IsWireless(NetworkInterfaceType);
        }

        public bool IsWired()
        {
            return IsWired(NetworkInterfaceType);
        }

        public bool IsType(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType)
        {
            // True when any bit of the given mask is also set in this interface's type, so a
            // combined mask matches an interface of either kind. A zero mask never matches.
            return (NetworkInterfaceType & networkInterfaceType) != 0;
        }

        public static bool IsType(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType, KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceTypeMask)
        {
            return (networkInterfaceType & networkInterfaceTypeMask) != 0;
        }

        public virtual string Dump()
        {
            // The type is written as its enum name. DeviceID and GatewayID are padded to width 4.
            string str = string.Format("MACAddress:{0,40:S}\t\tName:{1,40:S}\t\tDeviceID:{2,4:D}\t\tGatewayID:{3,4:D}\t\tNetworkInterfaceType:{4,20:S}\t\tConnected:{5,20:B}", MACAddress, Name, DeviceID, GatewayID, NetworkInterfaceType.ToString(), Connected);
            return str;
        }
    }
}
