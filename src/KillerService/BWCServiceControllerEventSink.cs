/*
 * Adapts the COM event interface of the network service to .NET events. Each callback wraps the
 * adapter's MAC address in an event args object and raises it with the sink as sender.
 */
using System;
using KillerNetworkServiceLib;

namespace KillerService
{
    /// <summary>
    /// Receives the network manager's events through its connection point and raises them as
    /// .NET events.
    /// </summary>
    internal class BWCServiceControllerEventSink : _INetworkManagerEvents
    {
        internal event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnectedEventHandler;
        internal event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChangedEventHandler;

        public void NetworkInterfaceConnected(string strMACAddress)
        {
            // With no subscriber the callback does nothing and the notification is dropped.
            if (NetworkInterfaceConnectedEventHandler != null)
            {
                NetworkInterfaceConnectedEventHandler(this, new NetworkInterfaceConnectedEventArgs(strMACAddress));
            }
        }

        public void NetworkInfoChanged(string strMACAddress)
        {
            if (NetworkInfoChangedEventHandler != null)
            {
                NetworkInfoChangedEventHandler(this, new NetworkInfoChangedEventArgs(strMACAddress));
            }
        }
    }
}
