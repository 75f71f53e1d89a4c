using System;

namespace KillerService
{
    /// <summary>
    /// Owns the connection to the service: every (re)connection goes through here, and each one
    /// tells ServiceConnectionChangedState whether the service is now connected.
    /// </summary>
    internal static class ServiceConnection
    {
        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        /// <summary>
        /// BWCServiceController also holds it while it rebuilds, clears or copies the cached network
        /// and adapter lists, which its refresh replaces, so a refresh and a reconnect never interleave.
        /// </summary>
        internal static readonly object _lock = new object();

        /// <summary>
        /// Releases any old connection first, so a reconnect always starts from fresh interfaces.
        /// </summary>
        internal static bool ReConnectToService()
        {
            bool bConnected;
            lock (_lock)
            {
                BWCServiceController.ReleaseServiceConnection();
                bConnected = BWCServiceController.ConnectToService();
            }
            if (ServiceConnectionChangedState != null)
            {
                ServiceConnectionChangedState(null, new ServiceConnectionStateEventArgs(bConnected));
            }
            return bConnected;
        }

        internal static void Shutdown()
        {
            lock (_lock)
            {
                BWCServiceController.ReleaseServiceConnection();
            }
        }
    }
}
