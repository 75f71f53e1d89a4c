/*
 * Defines the entry point of the client library: one object that owns a manager per feature area.
 * It reports whether it is connected to the service and whether versions match, and raises an
 * event when the connection state changes. The three event args classes each carry a single value;
 * their constructors are internal, so only this assembly creates them.
 */
using System;

namespace KillerService
{
    //
    // The service as its users see it; created by KillerNetworkServiceFactory.CreateService().
    //
    public interface IKillerNetworkService
    {
        /// <summary>
        /// The Connected flag of the args gives the new state.
        /// </summary>
        event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        ICategoriesManager CategoriesManager { get; }
        IConfigurationFileManager ConfigurationFileManager { get; }
        IConfigurationManager ConfigurationManager { get; }
        INetworkManager NetworkManager { get; }
        IRulesManager RulesManager { get; }
        IServiceManager ServiceManager { get; }
        ISpeedTestManager SpeedTestManager { get; }
        ISettingsManager SettingsManager { get; }
        IMultiInterfaceManager MultiInterfaceManager { get; }
        IActivityManager ActivityManager { get; }
        IGroupBoostManager GroupBoostManager { get; }

        /// <summary>
        /// Version numbers come back through out parameters, with the bool telling whether they
        /// could be read.
        /// </summary>
        bool GetVersion(out int iVersionMajor, out int iVersionMinor);
        bool Initialize();
        void Shutdown();
        bool ServiceConnected();
        bool ServiceVersionMismatch();
    }

    public class ServiceConnectionStateEventArgs : EventArgs
    {
        public bool Connected
        {
            get;
            private set;
        }

        internal ServiceConnectionStateEventArgs(bool bConnected)
        {
            Connected = bConnected;
        }
    }

    public class NetworkInterfaceConnectedEventArgs : EventArgs
    {
        public string MACAddress
        {
            get;
            private set;
        }

        internal NetworkInterfaceConnectedEventArgs(string strMACAddress)
        {
            MACAddress = strMACAddress;
        }
    }

    public class NetworkInfoChangedEventArgs : EventArgs
    {
        public string MACAddress
        {
            get;
            private set;
        }

        internal NetworkInfoChangedEventArgs(string strMACAddress)
        {
            MACAddress = strMACAddress;
        }
    }
}
