/*
 * Gives callers the network and adapter data of the service and its change notifications. The
 * constructor hooks two static events of BWCServiceController and re-raises them as this
 * instance's events, so each subscriber gets the MAC address of the adapter involved. Data reads
 * fall into two groups. The four list getters serve what the controller cached at its last
 * refresh, so RefreshCachedData comes first when current data is needed. The other calls go to the
 * controller directly, most with true as the trailing argument, and nearly all report success as a
 * bool with results in out parameters.
 */
using System;
using System.Collections.Generic;

namespace KillerService
{
    /// <summary>
    /// The events carry only a MAC address; a handler that needs more reads it through the getters
    /// below.
    /// </summary>
    public interface INetworkManager
    {
        event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

        bool RefreshCachedData();
        List<INetworkInfo> GetNetworkInfoList();
        List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList();
        List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList();
        List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList();
        bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed);
        bool SetNetworkInfoLimits(INetworkInfo networkInfo);
        bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown);
        bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, ref long lUploadLimit, ref long lDownloadLimit);
        bool GetGatewayIDFromDeviceID(int iDeviceID, out int iGatewayID);
        INetworkInfo GetNetworkInfoForDeviceID(int iDeviceID);
        bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo);
        bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected);
        bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo);
        string GetNetworkInterfaceTypeString(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType);
        KillerNetworkServiceLib.NetworkInterfaceType GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType);
    }

    /// <summary>
    /// Internal, so outside code sees it only as INetworkManager.
    /// </summary>
    internal class NetworkManager : INetworkManager
    {
        public event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        public event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

        /// <summary>
        /// Relays the controller's static events to this instance's subscribers, as
        /// KillerNetworkService relays the connection event.
        /// </summary>
        internal NetworkManager()
        {
            // Both handlers are attached at construction, so every NetworkManager created is
            // notified and relays to its own subscribers.
            BWCServiceController.NetworkInterfaceConnected += BWCServiceController_NetworkInterfaceConnected;
            BWCServiceController.NetworkInfoChanged += BWCServiceController_NetworkInfoChanged;
        }

        private void BWCServiceController_NetworkInterfaceConnected(object sender, NetworkInterfaceConnectedEventArgs networkInterfaceConnectedEventArgs)
        {
            if (NetworkInterfaceConnected != null)
            {
                // The sender is null, not the controller's sender or this manager, so handlers
                // must rely on the args alone.
                NetworkInterfaceConnected(null, networkInterfaceConnectedEventArgs);
            }
        }

        private void BWCServiceController_NetworkInfoChanged(object sender, NetworkInfoChangedEventArgs networkInfoChangedEventArgs)
        {
            if (NetworkInfoChanged != null)
            {
                // The same relay as above: with no subscriber the notification is dropped.
                NetworkInfoChanged(null, networkInfoChangedEventArgs);
            }
        }

        public bool RefreshCachedData()
        {
            // Refreshes the controller's cache that the list getters below read from.
            return BWCServiceController.RefreshCachedData(true);
        }

        /// <summary>
        /// The four list getters return copies of the lists cached by the last refresh.
        /// </summary>
        public List<INetworkInfo> GetNetworkInfoList()
        {
            return BWCServiceController.GetNetworkInfoList();
        }

        public List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList()
        {
            return BWCServiceController.GetNetworkInterfaceInfoList();
        }

        public List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList()
        {
            return BWCServiceController.GetCurrentlyConnectedNetworkInfoList();
        }

        public List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList()
        {
            return BWCServiceController.GetCurrentlyConnectedNetworkInterfaceInfoList();
        }

        public bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed)
        {
            return BWCServiceController.GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed, true);
        }

        public bool SetNetworkInfoLimits(INetworkInfo networkInfo)
        {
            return BWCServiceController.SetNetworkInfoLimits(networkInfo, true);
        }

        public bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown)
        {
            return BWCServiceController.GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown, true);
        }

        public bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, ref long lUploadLimit, ref long lDownloadLimit)
        {
            // The caller's ref values are handed on as out, so their incoming values are never
            // read and are always replaced. Like the gateway and device lookups below, this call
            // passes no trailing true argument.
            return BWCServiceController.GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit);
        }

        public bool GetGatewayIDFromDeviceID(int iDeviceID, out int iGatewayID)
        {
            return BWCServiceController.GetGatewayIDFromDeviceID(iDeviceID, out iGatewayID);
        }

        public INetworkInfo GetNetworkInfoForDeviceID(int iDeviceID)
        {
            // Returns the network object directly instead of a success flag; what comes back for
            // an unknown device ID depends on the controller.
            return BWCServiceController.GetNetworkInfoForDeviceID(iDeviceID);
        }

        public bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo)
        {
            return BWCServiceController.GetAvailableAccessPointList(out listAccessPointInfo, true);
        }

        /// <summary>
        /// Gives the details of the access point each adapter is joined to, as
        /// IAccessPointInfoConnected values.
        /// </summary>
        public bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected)
        {
            return BWCServiceController.GetConnectedAccessPointDetailsList(out listAccessPointInfoConnected, true);
        }

        public bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo)
        {
            return BWCServiceController.GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfo, true);
        }

        /// <summary>
        /// This conversion and the one below map between NetworkInterfaceType and its text form in
        /// opposite directions.
        /// </summary>
        public string GetNetworkInterfaceTypeString(KillerNetworkServiceLib.NetworkInterfaceType networkInterfaceType)
        {
            return BWCServiceController.GetNetworkInterfaceTypeString(networkInterfaceType);
        }

        public KillerNetworkServiceLib.NetworkInterfaceType GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType)
        {
            return BWCServiceController.GetNetworkInterfaceTypeFromString(strNetworkInterfaceType);
        }
    }
}
