/*
 * Declares the shapes of network, adapter, category and multi-interface priority data. Get-and-set
 * members can be changed by callers, while get-only members cannot. INetworkInfo is also the type
 * that SetNetworkInfoLimits takes back, and each network type offers Dump for a text form.
 */
namespace KillerService
{
    //
    // The data types that the managers hand out; their classes are internal.
    //
    public interface ICategoryInfo
    {
        string Name { get; set; }
        bool Hidden { get; set; }
        bool Pinned { get; set; }
        int Priority { get; set; }
    }

    public interface INetworkInfo
    {
        string MACAddress { get; }
        string Name { get; }
        string DisplayName { get; set; }
        int GatewayID { get; set; }
        bool Connected { get; }
        string IPV4Address { get; }
        string IPV6Address { get; }
        System.DateTime TimeLastConnected { get; }
        bool Dirty { get; set; }
        long BandwidthUp { get; set; }
        long BandwidthDown { get; set; }
        string Dump();
    }

    public interface INetworkInterfaceInfo
    {
        string MACAddress { get; }
        string Name { get; }
        int DeviceID { get; set; }
        int GatewayID { get; set; }
        KillerNetworkServiceLib.NetworkInterfaceType NetworkInterfaceType { get; }
        string DisplayNetworkInterfaceType { get; set; }
        bool Connected { get; }
        bool IsWireless();
        bool IsWired();
        bool IsType(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType);
        string Dump();
    }

    /// <summary>
    /// Extends the basic adapter data with addresses, link speeds and wireless link details, as
    /// returned by GetNetworkInterfaceDetails for one MAC address.
    /// </summary>
    public interface INetworkInterfaceInfoDetailed : INetworkInterfaceInfo
    {
        string IPV4Address { get; }
        string IPV6Address { get; }
        string DefaultGateway { get; }
        string SubnetMask { get; }
        int LinkSpeedUp { get; }
        int LinkSpeedDown { get; }
        KillerNetworkServiceLib.WirelessLinkMode WirelessLinkMode { get; }
        KillerNetworkServiceLib.APBand WirelessAPBand { get; }
        int WirelessSignalstrength { get; }
    }

    /// <summary>
    /// One entry of the list that GetMultiInterfacePriorityRouting returns and
    /// SetMultiInterfacePriorityRouting takes.
    /// </summary>
    public interface IMultiInterfacePriority
    {
        int PriorityNumber { get; }
        KillerNetworkServiceLib.NetworkInterfaceType NetworkInterfaceType { get; }
        string MACAddress { get; }
        string Dump();
    }
}
