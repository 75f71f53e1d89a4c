/*
 * Wraps a COM bandwidth-control service behind static methods that hold one reference per service
 * manager, cached network and adapter lists, and forwarded events. ConnectToService creates the
 * root manager, gets the other managers from its factory, attaches an event sink and fills the
 * caches. ReleaseServiceConnection detaches the sink and drops the references again. Private shims
 * turn the parallel arrays returned by the service into info objects, and most of them return
 * false when their manager reference is null. Same-named internal wrappers catch exceptions, ping
 * the service and retry once after a reconnect. Network events refresh the caches before they are
 * re-raised, and cache readers copy lists under the same locks the refresh takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using KillerNetworkServiceLib;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using RNUtils;
using Utils = KillerUtils.Utils;

namespace KillerService
{
    /// <summary>
    /// Static bridge to the bandwidth-management COM service. It holds one reference per service
    /// manager interface and caches network and adapter lists. Each internal wrapper calls a
    /// private shim of the same name inside a try block. When a call throws, the wrapper reconnects
    /// and retries once.
    /// </summary>
    class BWCServiceController
    {
        /// <summary>
        /// A cookie of 0 means the sink is not currently advised. Both listener methods rely on
        /// this.
        /// </summary>
        private static int _cookie_BWCServiceControllerEventSink = 0;
        /// <summary>
        /// SetServiceEventListener sets this sink together with the cookie, and
        /// ReleaseServiceEventListener clears both. The advise guard requires the sink to be null
        /// and the cookie to be 0 before it attaches a new one.
        /// </summary>
        private static BWCServiceControllerEventSink _pBWCServiceControllerEventSink = null;

        // Event Declarations

        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;
        /// <summary>
        /// Raised from NetworkInterfaceConnectedCallback with a null sender, after the cached lists
        /// and the device map have been rebuilt.
        /// </summary>
        internal static event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        /// <summary>
        /// Raised from NetworkInfoChangedCallback, after the same cache refresh as the interface
        /// event, so subscribers can read the new lists at once.
        /// </summary>
        internal static event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

        /// <summary>
        /// These are bit flags. An adapter type can carry several at once, so membership is tested
        /// with a bitwise AND.
        /// </summary>
        private const NetworkInterfaceType _eNetworkInterfaceTypeWired = (NetworkInterfaceType)0x00000001;
        private const NetworkInterfaceType _eNetworkInterfaceTypeWireless = (NetworkInterfaceType)0x00000002;
        /// <summary>
        /// Two separate bits count as multi-gig. UpdateNetworkInterfaceList_DisplayType tests for
        /// either of them before it checks for wired or wireless.
        /// </summary>
        private const NetworkInterfaceType _eNetworkInterfaceTypeMultiGig1 = (NetworkInterfaceType)0x00001000;
        private const NetworkInterfaceType _eNetworkInterfaceTypeMultiGig2 = (NetworkInterfaceType)0x00000200;
        /// <summary>
        /// LTE, 11AD and 11AC are tested before the generic wireless bit in
        /// GetNetworkInterfaceTypeString, so they take priority when they are set alongside it.
        /// </summary>
        private const NetworkInterfaceType _eNetworkInterfaceTypeLTE = (NetworkInterfaceType)0x00080000;
        private const NetworkInterfaceType _eNetworkInterfaceType11AD = (NetworkInterfaceType)0x00100000;
        private const NetworkInterfaceType _eNetworkInterfaceType11AC = (NetworkInterfaceType)0x00200000;

        /// <summary>
        /// The root COM object created in ConnectToService. PingService and UpdateServiceVersion
        /// call into it, and its factory supplies the managers below, apart from the two routing
        /// managers.
        /// </summary>
        private static IBandwidthControlManager _pIBandwidthControlManager = null;
        /// <summary>
        /// Obtained from the root manager after Initialize. If it is null, the connection check in
        /// ConnectToService fails and no other manager is fetched.
        /// </summary>
        private static IFactoryManager _pIFactoryManager = null;
        private static KillerNetworkServiceLib.IRulesManager _pIRulesManager = null;
        private static KillerNetworkServiceLib.ICategoriesManager _pICategoriesManager = null;
        /// <summary>
        /// Besides the network list calls, this object is cast to IConnectionPointContainer to
        /// advise and unadvise the event sink, so it has to stay set until the listener is
        /// released.
        /// </summary>
        private static KillerNetworkServiceLib.INetworkManager _pINetworkManager = null;
        private static KillerNetworkServiceLib.IConfigurationManager _pIConfigurationManager = null;
        private static KillerNetworkServiceLib.ISpeedTestManager _pISpeedTestManager = null;
        private static KillerNetworkServiceLib.IServiceManager _pIServiceManager = null;
        private static KillerNetworkServiceLib.IConfigurationFileManager _pIConfigurationFileManager = null;
        private static KillerNetworkServiceLib.IMultiInterfaceManager _pIMultiInterfaceManager = null;
        /// <summary>
        /// ConnectToService sets one of these two routing fields, according to the routing type
        /// reported by the multi-interface manager. The shims below choose between them with the
        /// same type value.
        /// </summary>
        private static IMultiInterfaceRoutingManagerType1 _pIMultiInterfaceRoutingManagerType1 = null;
        private static IMultiInterfaceRoutingManagerType2 _pIMultiInterfaceRoutingManagerType2 = null;
        private static KillerNetworkServiceLib.IActivityManager _pIActivityManager = null;
        private static KillerNetworkServiceLib.IGroupBoostManager _pIGroupBoostManager = null;
        /// <summary>
        /// The full adapter list from the last refresh, already sorted and labelled. The refresh
        /// replaces it as a whole through an out argument, and ClearCachedData empties it. Readers
        /// lock ServiceConnection._lock.
        /// </summary>
        private static List<INetworkInterfaceInfo> _listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();
        /// <summary>
        /// Holds the adapters whose DeviceID is not -1. The list object is never replaced, which
        /// lets it serve as its own lock for the refresh and for readers.
        /// </summary>
        private static List<INetworkInterfaceInfo> _listNetworkInterfaceInfoCurrentlyConnected = new List<INetworkInterfaceInfo>();
        /// <summary>
        /// The full network list from the last refresh, with display names assigned. It is guarded
        /// by ServiceConnection._lock like the full adapter list.
        /// </summary>
        private static List<INetworkInfo> _listNetworkInfo = new List<INetworkInfo>();
        /// <summary>
        /// Holds the networks whose Connected flag is true. The list is rebuilt in place and locked
        /// on itself.
        /// </summary>
        private static List<INetworkInfo> _listNetworkInfoCurrentlyConnected = new List<INetworkInfo>();
        /// <summary>
        /// Maps an adapter's DeviceID to the network whose GatewayID matches that adapter's
        /// GatewayID. It is rebuilt on every refresh and locked on itself.
        /// </summary>
        private static Dictionary<int, INetworkInfo> _dictionaryDeviceIDToNetworkInfo = new Dictionary<int, INetworkInfo>();
        /// <summary>
        /// The default up and down limits read from the configuration manager during refresh.
        /// GetCurrentUploadDownloadLimits uses them when a network's own limit is -1.
        /// </summary>
        private static long _lDefaultBandwidthUpLimit;
        private static long _lDefaultBandwidthDownLimit;
        /// <summary>
        /// Set by ConnectToService from its null checks and cleared by ReleaseServiceConnection. It
        /// says nothing about whether later calls succeed.
        /// </summary>
        private static bool _bServiceConnected = false;
        /// <summary>
        /// Set to true when a connection attempt throws the mismatch HResult. Nothing in this class
        /// sets it back to false.
        /// </summary>
        private static bool _bServiceVersionMismatch = false;
        /// <summary>
        /// Written through out arguments by UpdateServiceVersion and read back by GetVersion.
        /// </summary>
        private static int _iServerCOMAPIVersionMajor = 0;
        private static int _iServerCOMAPIVersionMinor = 0;
        /// <summary>
        /// This tracker post-processes every process and domain list returned through the public
        /// GetProcessDomainlist.
        /// </summary>
        private static IProcessDomainRateTracking _processDomainRateTracking = new ProcessDomainRateTracking();


        /// <summary>
        /// Connects without subscribing to ServiceConnectionChangedState, unlike Initialize, and
        /// returns whatever ReConnectToService reports.
        /// </summary>
        internal static bool InitializeConnection()
        {
            return ServiceConnection.ReConnectToService();
        }

        /// <summary>
        /// Drops the listener and the interface references only. The state-event subscription and
        /// ServiceConnection.Shutdown are left to Shutdown.
        /// </summary>
        internal static void CleanupConnection()
        {
            ReleaseServiceConnection();
        }

        /// <summary>
        /// The event listener is released first, while _pINetworkManager is still set. Unadvise
        /// needs that reference to find the connection point.
        /// </summary>
        internal static void ReleaseServiceConnection()
        {
            ReleaseServiceEventListener();
            // The references are dropped by assigning null, with no explicit COM release call, so
            // the runtime wrappers are left to the garbage collector.
            _pIBandwidthControlManager = null;
            _pIFactoryManager = null;
            _pIRulesManager = null;
            _pICategoriesManager = null;
            _pINetworkManager = null;
            _pIConfigurationManager = null;
            _pISpeedTestManager = null;
            _pIServiceManager = null;
            _pIConfigurationFileManager = null;
            _pIMultiInterfaceManager = null;
            // Both routing fields are cleared. A reconnect that reports the other routing type
            // then does not find a leftover manager of the previous type.
            _pIMultiInterfaceRoutingManagerType1 = null;
            _pIMultiInterfaceRoutingManagerType2 = null;
            _pIActivityManager = null;
            _pIGroupBoostManager = null;
            // Cleared last, so every interface is already null once callers see the service as
            // disconnected.
            _bServiceConnected = false;
        }

        /// <summary>
        /// The cache is refreshed before subscribers are notified, so handlers read the updated
        /// lists. The event is forwarded with a null sender.
        /// </summary>
        private static void NetworkInterfaceConnectedCallback(object sender, NetworkInterfaceConnectedEventArgs networkInterfaceConnectedEventArgs)
        {
            // This refresh goes through the retrying wrapper, so a failure inside it can trigger a
            // reconnect before subscribers are notified.
            RefreshCachedData(true);
            if (NetworkInterfaceConnected != null)
            {
                NetworkInterfaceConnected(null, networkInterfaceConnectedEventArgs);
            }
        }

        /// <summary>
        /// This follows the same order as the interface callback: refresh first, then forward with
        /// a null sender.
        /// </summary>
        private static void NetworkInfoChangedCallback(object sender, NetworkInfoChangedEventArgs networkInfoChangedEventArgs)
        {
            RefreshCachedData(true);
            if (NetworkInfoChanged != null)
            {
                NetworkInfoChanged(null, networkInfoChangedEventArgs);
            }
        }

        /// <summary>
        /// The handler is subscribed before connecting, so state changes raised during the first
        /// connection are already forwarded.
        /// </summary>
        private static bool InitializeService()
        {
            ServiceConnection.ServiceConnectionChangedState += ServiceConnectionChangedStateCallback;// EVENT: ServiceConnectionChangedState
            return ServiceConnection.ReConnectToService();
        }

        /// <summary>
        /// Default limits start at -1, meaning unknown, until the first cache refresh reads them
        /// from the service.
        /// </summary>
        internal static bool Initialize()
        {
            _lDefaultBandwidthUpLimit = -1;
            _lDefaultBandwidthDownLimit = -1;
            return InitializeService();
        }

        /// <summary>
        /// The handler is removed before shutdown, so no state changes raised during teardown are
        /// forwarded.
        /// </summary>
        internal static void Shutdown()
        {
            ServiceConnection.ServiceConnectionChangedState -= ServiceConnectionChangedStateCallback;// EVENT: ServiceConnectionChangedState
            ServiceConnection.Shutdown();
        }

        /// <summary>
        /// Reports the result of the last connection check. It is false while ConnectToService is
        /// running and after ReleaseServiceConnection.
        /// </summary>
        internal static bool ServiceConnected()
        {
            return _bServiceConnected;
        }

        /// <summary>
        /// Once a connection attempt has failed with the mismatch HResult, this stays true for the
        /// rest of the process.
        /// </summary>
        internal static bool ServiceVersionMismatch()
        {
            return _bServiceVersionMismatch;
        }

        /// <summary>
        /// This always returns true. Both values stay 0 until UpdateServiceVersion has succeeded at
        /// least once.
        /// </summary>
        internal static bool GetVersion(out int iVersionMajor, out int iVersionMinor)
        {
            iVersionMajor = _iServerCOMAPIVersionMajor;
            iVersionMinor = _iServerCOMAPIVersionMinor;
            return true;
        }

        #region _COM_Shim_Methods

        /// <summary>
        /// Any exception from Ping is swallowed and reported as false. The wrappers treat a false
        /// ping as a dead connection.
        /// </summary>
        internal static bool PingService()
        {
            bool bSuccess = false;

            // With no root manager there is nothing to ping, so false is returned. The wrappers
            // then go on to try a reconnect.
            if (_pIBandwidthControlManager != null)
            {
                try
                {
                    bSuccess = _pIBandwidthControlManager.Ping();
                }
                catch (Exception e)
                {
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Unadvise runs only when a sink was actually advised, shown by a non-zero cookie. The
        /// cookie and sink are reset anyway, so a later SetServiceEventListener can advise again.
        /// </summary>
        internal static void ReleaseServiceEventListener()
        {
            if (_pINetworkManager != null && _pBWCServiceControllerEventSink != null && _cookie_BWCServiceControllerEventSink != 0)
            {
                // The cast is a COM interface query. If it yields null, Unadvise is skipped, but
                // the cookie and the sink are still reset below.
                IConnectionPointContainer icpc = _pINetworkManager as IConnectionPointContainer;
                if (icpc != null)
                {
                    // The connection point is looked up by the event interface's GUID. It has to
                    // match the one used in SetServiceEventListener.
                    Guid riid = typeof(_INetworkManagerEvents).GUID;
                    IConnectionPoint pIConnectionPoint = null;
                    try
                    {
                        // FindConnectionPoint or Unadvise can throw when the service is gone. The
                        // empty catch lets teardown carry on to the reset that follows.
                        icpc.FindConnectionPoint(ref riid, out pIConnectionPoint);
                        if (pIConnectionPoint != null)
                        {
                            pIConnectionPoint.Unadvise(_cookie_BWCServiceControllerEventSink);
                        }
                    }
                    catch (Exception e)
                    { }
                }
            }
            // Reset outside the guarded block, so a failed Unadvise still leaves the fields ready
            // for a new advise.
            _cookie_BWCServiceControllerEventSink = 0;
            try
            {
                // The handlers are removed before the sink reference is dropped, so the sink
                // object no longer holds delegates pointing at this class's callbacks.
                if (_pBWCServiceControllerEventSink != null)
                {
                    _pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler -= NetworkInterfaceConnectedCallback;
                    _pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler -= NetworkInfoChangedCallback;
                    _pBWCServiceControllerEventSink = null;
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// The guard allows only one advise at a time. It runs only when no sink exists and the
        /// cookie is 0, so calling it twice does not attach a second sink.
        /// </summary>
        internal static void SetServiceEventListener()
        {
            if (_pINetworkManager != null && _pBWCServiceControllerEventSink == null && _cookie_BWCServiceControllerEventSink == 0)
            {
                // If the network manager exposes no connection-point container, nothing is advised
                // and the cookie stays 0.
                IConnectionPointContainer icpc = _pINetworkManager as IConnectionPointContainer;
                if (icpc != null)
                {
                    IConnectionPoint pIConnectionPoint;
                    Guid riid = typeof(_INetworkManagerEvents).GUID;
                    // Unlike the release path, the lookup and Advise here are not inside a try.
                    // Their exceptions reach the catch in ConnectToService, which leaves the
                    // connection marked down.
                    icpc.FindConnectionPoint(ref riid, out pIConnectionPoint);
                    if (pIConnectionPoint != null)
                    {
                        // The sink is created only after a connection point was found, so no
                        // unused sink is left behind.
                        _pBWCServiceControllerEventSink = new BWCServiceControllerEventSink();
                        // The handlers are attached before Advise, so an event the service raises
                        // as soon as the connection is made already reaches the callbacks.
                        _pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler += NetworkInterfaceConnectedCallback;
                        _pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler += NetworkInfoChangedCallback;
                        // Advise writes the cookie that ReleaseServiceEventListener later needs
                        // for Unadvise.
                        pIConnectionPoint.Advise(_pBWCServiceControllerEventSink, out _cookie_BWCServiceControllerEventSink);
                    }
                }
            }
        }
        #endregion


        #region _Service_Shim_Methods
        /// <summary>
        /// The steps run in this order for a reason. Network infos come first because the gateway
        /// map built from them is needed to map device IDs. Adapters are then fetched twice: once
        /// to build the device map and once to fill the cached adapter list. The return value
        /// reflects only the last step, so earlier failures are not reported.
        /// </summary>
        private static bool RefreshCachedData()
        {
            // Each of the three steps below assigns bSuccess, and only the last step's value is
            // returned.
            bool bSuccess = false;
            // Defaults are refreshed first. GetCurrentUploadDownloadLimits falls back to them
            // whenever a network's own limit is -1.
            GetDefaultNetworkInterfaceLimits(out _lDefaultBandwidthUpLimit, out _lDefaultBandwidthDownLimit);
            // This map is local on purpose. It lives only long enough to link adapters to networks
            // through their shared gateway ID.
            Dictionary<Int32, INetworkInfo> dictionaryGatewayIDToNetworkInfo = new Dictionary<Int32, INetworkInfo>();
            // Readers of the full network list take this same lock. They therefore copy either the
            // old list or the fully built new one, never a list being filled.
            lock (ServiceConnection._lock)
            {
                // The cached field is replaced by the freshly built list from the service, not
                // updated in place, so the lock is the connection's and not the list's.
                bSuccess = GetNetworkInfoList(out _listNetworkInfo, true);
                // If the fetch fails, the connected subset is not rebuilt and keeps what the
                // previous refresh put into it. The gateway map stays empty in that case.
                if (bSuccess && _listNetworkInfo != null)
                {
                    // The connected list is cleared and refilled under its own lock.
                    // GetCurrentlyConnectedNetworkInfoList takes the same lock, so it never copies
                    // a half-built list.
                    lock (_listNetworkInfoCurrentlyConnected)
                    {
                        _listNetworkInfoCurrentlyConnected.Clear();
                        foreach (INetworkInfo networkInfo in _listNetworkInfo)
                        {
                            // A GatewayID of -1 means the network has no gateway to key on, so it
                            // is left out of the map. If two networks share a gateway ID, the
                            // later one wins.
                            if (networkInfo.GatewayID != -1)
                            {
                                dictionaryGatewayIDToNetworkInfo[networkInfo.GatewayID] = networkInfo;
                            }
                            // The connected subset is rebuilt from scratch on every refresh, so
                            // entries for networks that have since disconnected are dropped.
                            if (networkInfo.Connected)
                            {
                                _listNetworkInfoCurrentlyConnected.Add(networkInfo);
                            }
                        }
                    }
                }
            }
            // The whole device-map rebuild, including the adapter fetch, runs under this lock.
            // GetNetworkInfoForDeviceID waits for it rather than seeing a partly filled map.
            lock (_dictionaryDeviceIDToNetworkInfo)
            {
                // The map is cleared before the fetch. If the fetch fails, or no network has a
                // gateway, lookups return null until the next good refresh.
                _dictionaryDeviceIDToNetworkInfo.Clear();
                List<INetworkInterfaceInfo> listNetworkInterfaceInfo;
                // This first adapter fetch goes into a local list, so the cached adapter list is
                // left unchanged until the step under the connection lock below.
                bSuccess = GetNetworkInterfaceList(out listNetworkInterfaceInfo, true);
                // If no network had a gateway ID, nothing can be matched, so the adapter loop is
                // skipped.
                if (bSuccess && listNetworkInterfaceInfo != null && dictionaryGatewayIDToNetworkInfo.Count > 0)
                {
                    // Example: a network with GatewayID 7 and an adapter with DeviceID 3 and
                    // GatewayID 7 give the entry 3 → that network. Two adapters on gateway 7 would
                    // both map to the same network.
                    foreach (INetworkInterfaceInfo networkInterfaceInfo in listNetworkInterfaceInfo)
                    {
                        // Adapters whose gateway matches no known network get no device entry.
                        // GetNetworkInfoForDeviceID then returns null for them.
                        if (dictionaryGatewayIDToNetworkInfo.ContainsKey(networkInterfaceInfo.GatewayID))
                        {
                            _dictionaryDeviceIDToNetworkInfo[networkInterfaceInfo.DeviceID] = dictionaryGatewayIDToNetworkInfo[networkInterfaceInfo.GatewayID];
                        }
                    }
                }
            }
            // The out argument on the next line writes straight into the cached field, so the full
            // adapter list is replaced while this lock is held.
            lock (ServiceConnection._lock)
            {
                // This call has no retry flag, so it binds to the private shim rather than to the
                // wrapper. An exception here escapes to the catch in the RefreshCachedData
                // wrapper.
                bSuccess = GetNetworkInterfaceList(out _listNetworkInterfaceInfo);
                if (bSuccess && _listNetworkInterfaceInfo != null)
                {
                    lock (_listNetworkInterfaceInfoCurrentlyConnected)
                    {
                        _listNetworkInterfaceInfoCurrentlyConnected.Clear();
                        foreach (INetworkInterfaceInfo networkInterfaceInfo in _listNetworkInterfaceInfo)
                        {
                            // The connected-interface list is filtered on DeviceID, not on the
                            // Connected flag. Only adapters with a DeviceID other than -1 count as
                            // currently connected.
                            if (networkInterfaceInfo.DeviceID != -1)
                            {
                                _listNetworkInterfaceInfoCurrentlyConnected.Add(networkInterfaceInfo);
                            }
                        }
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Used when a connection attempt fails, so callers never read lists left over from an
        /// earlier connection. Each collection is cleared under the lock that its refresh takes.
        /// </summary>
        private static void ClearCachedData()
        {
            // Clearing in place keeps the same list objects. This matters for the two connected
            // lists and the device map, because those objects also serve as locks.
            lock (ServiceConnection._lock)
            {
                _listNetworkInfo.Clear();
            }
            lock (_listNetworkInfoCurrentlyConnected)
            {
                _listNetworkInfoCurrentlyConnected.Clear();
            }
            lock (ServiceConnection._lock)
            {
                _listNetworkInterfaceInfo.Clear();
            }
            lock (_listNetworkInterfaceInfoCurrentlyConnected)
            {
                _listNetworkInterfaceInfoCurrentlyConnected.Clear();
            }
            lock (_dictionaryDeviceIDToNetworkInfo)
            {
                _dictionaryDeviceIDToNetworkInfo.Clear();
            }
        }

        /// <summary>
        /// Builds a fresh set of COM interfaces from a new BandwidthControlManager. The service
        /// counts as connected only when every required manager was obtained. On success the event
        /// sink is attached and the caches are filled. On failure the caches are emptied.
        /// </summary>
        internal static bool ConnectToService()
        {
            bool bSuccess = false;
            // The flag is lowered before the attempt, so readers see false during reconnection and
            // after any exception.
            _bServiceConnected = false;
            try
            {
                // Creating the class activates the COM server. If activation fails, the exception
                // goes to the catch below, where its HResult is checked.
                _pIBandwidthControlManager = new BandwidthControlManagerClass();
                if (_pIBandwidthControlManager != null)
                {
                    // Initialize must run before the factory manager is requested. Every other
                    // manager comes from that factory.
                    _pIBandwidthControlManager.Initialize((Int32)BWCInitializeType.BWCInitializeType_UISERVICE_NORMAL, 0, 0, "", "");
                    // The version is read right after Initialize, so GetVersion reports the
                    // server's numbers even when later steps fail.
                    UpdateServiceVersion();
                    // If the factory call returns null, no other manager is requested, and the
                    // connection check below fails because the factory field is null.
                    _pIFactoryManager = (IFactoryManager)_pIBandwidthControlManager.GetFactoryManager();
                    if (_pIFactoryManager != null)
                    {
                        // Each cast is a COM interface query. If the returned object lacks the
                        // interface, the cast throws InvalidCastException and the catch leaves the
                        // connection down.
                        _pIRulesManager = (KillerNetworkServiceLib.IRulesManager)_pIFactoryManager.GetRulesManager();
                        _pICategoriesManager = (KillerNetworkServiceLib.ICategoriesManager)_pIFactoryManager.GetCategoriesManager();
                        _pINetworkManager = (KillerNetworkServiceLib.INetworkManager)_pIFactoryManager.GetNetworkManager();
                        _pIConfigurationManager = (KillerNetworkServiceLib.IConfigurationManager)_pIFactoryManager.GetConfigurationManager();
                        _pISpeedTestManager = (KillerNetworkServiceLib.ISpeedTestManager)_pIFactoryManager.GetSpeedTestManager();
                        _pIServiceManager = (KillerNetworkServiceLib.IServiceManager)_pIFactoryManager.GetServiceManager();
                        _pIConfigurationFileManager = (KillerNetworkServiceLib.IConfigurationFileManager)_pIFactoryManager.GetConfigurationFileManager();
                        _pIMultiInterfaceManager = (KillerNetworkServiceLib.IMultiInterfaceManager)_pIFactoryManager.GetMultiInterfaceManager();
                        _pIActivityManager = (KillerNetworkServiceLib.IActivityManager)_pIFactoryManager.GetActivityManager();
                        _pIGroupBoostManager = (KillerNetworkServiceLib.IGroupBoostManager)_pIFactoryManager.GetGroupBoostManager();
                        if (_pIMultiInterfaceManager != null)
                        {
                            // Only the routing manager matching the service's reported type is
                            // fetched. The other routing field stays as it was, which is null
                            // after ReleaseServiceConnection.
                            Int32 iRoutingManagerType = _pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;
                            // A type other than 1 or 2, such as Unknown, fetches no routing
                            // manager. With both routing fields null, the connection check below
                            // fails.
                            switch (iRoutingManagerType)
                            {
                                case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                                    _pIMultiInterfaceRoutingManagerType1 = (IMultiInterfaceRoutingManagerType1)_pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iRoutingManagerType);
                                    break;
                                case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                                    _pIMultiInterfaceRoutingManagerType2 = (IMultiInterfaceRoutingManagerType2)_pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iRoutingManagerType);
                                    break;
                            }
                        }
                    }

                    // Either routing manager type satisfies the check. The service is not
                    // considered connected unless every other manager is non-null.
                    _bServiceConnected = (
                        _pIBandwidthControlManager != null && 
                        _pIFactoryManager != null && 
                        _pIRulesManager != null && 
                        _pICategoriesManager != null && 
                        _pINetworkManager != null && 
                        _pIConfigurationManager != null && 
                        _pISpeedTestManager != null && 
                        _pIServiceManager != null && 
                        _pIConfigurationFileManager != null && 
                        _pIMultiInterfaceManager != null && 
                        (_pIMultiInterfaceRoutingManagerType1 != null || _pIMultiInterfaceRoutingManagerType2 != null) && 
                        _pIActivityManager != null && 
                        _pIGroupBoostManager != null);
                    bSuccess = _bServiceConnected;
                    if (bSuccess)
                    {
                        // The event sink is attached only after the connection check passes.
                        // SetServiceEventListener needs the network manager and does nothing
                        // without it.
                        SetServiceEventListener();
                    }
                }
            }
            catch (Exception e)
            {
                // Only this specific HResult marks a version mismatch. Any other exception just
                // leaves the connection down without setting the flag.
                if (e.HResult == -2147417840)
                {
                    _bServiceVersionMismatch = true;
                    // The version is read again here so the mismatched server's version numbers
                    // can still be reported.
                    UpdateServiceVersion();
                }
            }
            if (bSuccess)
            {
                // RefreshCachedData(true) can reconnect on failure, which calls back into this
                // connect logic. The bounded retry keeps that from looping.
                RefreshCachedData(true);
            }
            else
            {
                ClearCachedData();
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the server's API version into the static fields and reports whether the read
        /// worked. Exceptions are swallowed, so it can also run safely from inside the catch in
        /// ConnectToService.
        /// </summary>
        private static bool UpdateServiceVersion()
        {
            bool bSuccess = false;
            // Without a root manager, the version fields keep their earlier values, which are 0
            // before any successful read.
            if (_pIBandwidthControlManager != null)
            {
                try
                {
                    _pIBandwidthControlManager.GetVersion(out _iServerCOMAPIVersionMajor, out _iServerCOMAPIVersionMinor);
                    bSuccess = true;
                }
                catch (Exception e)
                {
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// This shim follows the rule shared by all shims below. It returns false only when the
        /// needed interface is null. COM exceptions are not caught here; they reach the internal
        /// wrapper, which decides whether to reconnect.
        /// </summary>
        private static bool GetDriverState(out ServiceState eDriverState)
        {
            bool bSuccess = false;
            eDriverState = default(ServiceState);
            if (_pIServiceManager != null)
            {
                // The raw integer is cast to ServiceState without a range check, so a value
                // outside the enum passes through as an unnamed enum value.
                eDriverState = (ServiceState)_pIServiceManager.DriverState;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Turns the service's parallel arrays into Win32ServiceInfo objects. The list is created
        /// before the null check, so the caller gets an empty list rather than null when the
        /// service manager is missing.
        /// </summary>
        private static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo)
        {
            bool bSuccess = false;
            List<IWin32ServiceInfo> listWin32ServiceInfoTemp = new List<IWin32ServiceInfo>();
            if (_pIServiceManager != null)
            {
                string[] strArrayName;
                string[] strArrayDescription;
                string[] strArrayStatus;
                Int32[] iArrayServiceType;
                Int32[] iArrayServiceState;
                // bOnlyActive is only forwarded to the service call. No filtering is done in this
                // method.
                _pIServiceManager.GetWin32ServiceList(bOnlyActive, out strArrayName, out strArrayDescription, out strArrayStatus, out iArrayServiceType, out iArrayServiceState);
                // The service returns parallel arrays. All of them are indexed by the length of
                // the name array, so they are expected to be the same length.
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    // Service type and state arrive as integers and are cast to their enums
                    // without validation.
                    IWin32ServiceInfo win32ServiceInfo = new Win32ServiceInfo(
                        strArrayName[i],
                        strArrayDescription[i],
                        strArrayStatus[i],
                        (ServiceType)iArrayServiceType[i],
                        (ServiceState)iArrayServiceState[i]);
                    listWin32ServiceInfoTemp.Add(win32ServiceInfo);
                }
                bSuccess = true;
            }
            listWin32ServiceInfo = listWin32ServiceInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Builds one AccessPointInfo per entry from fifteen parallel arrays, counted by the length
        /// of the name array.
        /// </summary>
        private static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo)
        {
            bool bSuccess = false;
            List<IAccessPointInfo> listAccessPointInfoTemp = new List<IAccessPointInfo>();
            if (_pINetworkManager != null)
            {
                string[] strArrayName;
                string[] strArrayMacAddress;
                Int32[] iArrayAuthenticationMode;
                Int32[] iArrayChannel;
                Int32[] iArrayBand;
                Int32[] iArrayRSSI;
                Int32[] iArrayDot11PhysicalType;
                Int32[] iArrayEncryption;
                string[] strArrayBSSID;
                Int64[] llArrayDot11Control_Ssid_SsidLength;
                Int64[] llArrayDot11Control_Ssid_SsidLengthHigh;
                Int64[] llArrayDot11Control_BssidAddress_AddrLength;
                Int64[] llArrayDot11Control_BssidAddress_AddrLengthHigh;
                Int64[] llArrayDot11Control_Tlv_BufferLength;
                Int64[] llArrayDot11Control_Tlv_BufferLengthHigh;

                // The leading true is a fixed input to the service call. The same value is passed
                // for the Wi-Fi adapter list below.
                _pINetworkManager.GetAvailableAccessPointList(true,
                    out strArrayName,
                    out strArrayMacAddress,
                    out iArrayAuthenticationMode,
                    out iArrayChannel,
                    out iArrayBand,
                    out iArrayRSSI,
                    out iArrayDot11PhysicalType,
                    out iArrayEncryption,
                    out strArrayBSSID,
                    out llArrayDot11Control_Ssid_SsidLength,
                    out llArrayDot11Control_Ssid_SsidLengthHigh,
                    out llArrayDot11Control_BssidAddress_AddrLength,
                    out llArrayDot11Control_BssidAddress_AddrLengthHigh,
                    out llArrayDot11Control_Tlv_BufferLength,
                    out llArrayDot11Control_Tlv_BufferLengthHigh
                    ); 
                // Each access point is built from position i of every returned array. The arrays
                // must stay in step.
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    // Band and physical type are cast to enums. Authentication mode, channel, RSSI
                    // and encryption stay raw integers. The Dot11 length values are passed on as
                    // low and high pairs, exactly as received.
                    IAccessPointInfo accessPointInfo = new AccessPointInfo(
                        strArrayName[i], 
                        strArrayMacAddress[i],
                        iArrayAuthenticationMode[i],
                        iArrayChannel[i],
                        (KillerNetworkServiceLib.APBand)iArrayBand[i],
                        iArrayRSSI[i],
                        (Dot11PhysicalType)iArrayDot11PhysicalType[i],
                        iArrayEncryption[i],
                        strArrayBSSID[i],
                        llArrayDot11Control_Ssid_SsidLength[i],
                        llArrayDot11Control_Ssid_SsidLengthHigh[i],
                        llArrayDot11Control_BssidAddress_AddrLength[i],
                        llArrayDot11Control_BssidAddress_AddrLengthHigh[i],
                        llArrayDot11Control_Tlv_BufferLength[i],
                        llArrayDot11Control_Tlv_BufferLengthHigh[i]
                        );
                    listAccessPointInfoTemp.Add(accessPointInfo);
                }
                bSuccess = true;
            }
            listAccessPointInfo = listAccessPointInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Has the same shape as the available-access-point shim, with thirteen parallel arrays
        /// describing connected access points.
        /// </summary>
        private static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected)
        {
            bool bSuccess = false;
            List<IAccessPointInfoConnected> listAccessPointInfoConnectedTemp = new List<IAccessPointInfoConnected>();
            if (_pINetworkManager != null)
            {
                string[] strArrayConnectedAPID;
                string[] strArrayConnectedAPName;
                string[] strArrayConnectedAPMacAddress;
                bool[] bArrayConnectedIsTetheringCapable;
                Int32[] iArrayConnectedAPChannel;
                Int32[] iArrayConnectedAPBand;
                Int32[] iArrayConnectedAPRSSI;
                Int32[] iArrayConnectedAPTxRate;
                Int32[] iArrayConnectedAPRxRate;
                Int32[] iArrayConnectedAPLinkQuality;
                Int32[] iArrayConnectedDot11physicalType;
                Int32[] iArrayConnectedAPEncryption;
                Int32[] iArrayConnectedAuthenticationMode;
                _pINetworkManager.GetConnectedAccessPointDetailsList(
                    out strArrayConnectedAPID,
                    out strArrayConnectedAPName,
                    out strArrayConnectedAPMacAddress,
                    out bArrayConnectedIsTetheringCapable,
                    out iArrayConnectedAPChannel,
                    out iArrayConnectedAPBand,
                    out iArrayConnectedAPRSSI,
                    out iArrayConnectedAPTxRate,
                    out iArrayConnectedAPRxRate,
                    out iArrayConnectedAPLinkQuality,
                    out iArrayConnectedDot11physicalType,
                    out iArrayConnectedAPEncryption,
                    out iArrayConnectedAuthenticationMode
                    );
                // The connected-AP arrays are parallel too, and are indexed by the length of the
                // ID array.
                for (int i = 0; i < strArrayConnectedAPID.Length; i++)
                {
                    // The constructor takes the physical type before the channel, which differs
                    // from the order of the service's out parameters. Keep the two argument lists
                    // aligned by name, not by position.
                    IAccessPointInfoConnected accessPointInfo = new AccessPointInfoConnected(
                        strArrayConnectedAPID[i],
                        strArrayConnectedAPName[i],
                        strArrayConnectedAPMacAddress[i],
                        bArrayConnectedIsTetheringCapable[i],
                        (Dot11PhysicalType)iArrayConnectedDot11physicalType[i],
                        iArrayConnectedAPChannel[i],
                        iArrayConnectedAPBand[i],
                        iArrayConnectedAPRSSI[i],
                        iArrayConnectedAPTxRate[i],
                        iArrayConnectedAPRxRate[i],
                        iArrayConnectedAPLinkQuality[i],
                        iArrayConnectedAPEncryption[i],
                        iArrayConnectedAuthenticationMode[i]
                        );
                    listAccessPointInfoConnectedTemp.Add(accessPointInfo);
                }
                bSuccess = true;
            }
            listAccessPointInfoConnected = listAccessPointInfoConnectedTemp;
            return bSuccess;
        }

        /// <summary>
        /// Pairs each Wi-Fi adapter's MAC address with its state. An unavailable network manager
        /// yields an empty list and false.
        /// </summary>
        private static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo)
        {
            bool bSuccess = false;
            List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfoTemp = new List<IWifiNetworkInterfaceInfo>();
            if (_pINetworkManager != null)
            {
                string[] strArrayMacAddress;
                Int32[] iArrayWifiState;
                _pINetworkManager.GetAvailableWifiNetworkInterfaceList(true,
                    out strArrayMacAddress,
                    out iArrayWifiState
                    );
                // The state integer is cast to WifiInterfaceState without validation. The state
                // array must be at least as long as the MAC array.
                for (int i = 0; i < strArrayMacAddress.Length; i++)
                {
                    IWifiNetworkInterfaceInfo wifiNetworkInterfaceInfo = new WifiNetworkInterfaceInfo(
                        strArrayMacAddress[i],
                        (WifiInterfaceState)iArrayWifiState[i]
                        );
                    listWifiNetworkInterfaceInfoTemp.Add(wifiNetworkInterfaceInfo);
                }
                bSuccess = true;
            }
            listWifiNetworkInterfaceInfo = listWifiNetworkInterfaceInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Lists category names, then reads each category's rule. The ref variables declared below
        /// carry no meaning between iterations beyond being overwritten.
        /// </summary>
        private static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo)
        {
            bool bSuccess = false;
            List<ICategoryInfo> listCategoryInfoTemp = new List<ICategoryInfo>();
            string[] strArrayName;
            // These variables are shared across iterations as ref parameters. Each GetCategoryRule
            // call overwrites them.
            bool bHidden = false;
            bool bPinned = false;
            Int32 iPriority = 0;
            Int32 iBandwidthLimitUp = 0;
            Int32 iBandwidthLimitDown = 0;
            if (_pICategoriesManager != null)
            {
                // The name list comes first, and each name then costs a separate GetCategoryRule
                // call. Example: five categories mean six service calls.
                _pICategoriesManager.GetCategoryList(out strArrayName);
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    _pICategoriesManager.GetCategoryRule(
                        strArrayName[i],
                        ref bHidden,
                        ref bPinned,
                        ref iPriority,
                        ref iBandwidthLimitUp,
                        ref iBandwidthLimitDown);
                    // Only hidden, pinned and priority are carried into CategoryInfo. The
                    // bandwidth limits read above are not used.
                    ICategoryInfo categoryInfo = new CategoryInfo(
                        strArrayName[i],
                        bHidden,
                        bPinned,
                        iPriority);
                    listCategoryInfoTemp.Add(categoryInfo);
                }
                bSuccess = true;
            }
            // The out list is assigned only here, at the end. If a call above throws, the
            // wrapper's own empty list is what the caller receives, unless the retry succeeds.
            listCategoryInfo = listCategoryInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Writes a category's name, hidden flag, pinned flag and priority back to the service. A
        /// null argument throws here, and the wrapper catches it.
        /// </summary>
        private static bool UpdateCategory(ICategoryInfo categoryInfo)
        {
            bool bSuccess = false;
            if (_pICategoriesManager != null)
            {
                // Categories are always written with -1 for both bandwidth limits.
                _pICategoriesManager.SetCategoryRule(categoryInfo.Name, categoryInfo.Hidden, categoryInfo.Pinned, categoryInfo.Priority, -1, -1);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns true only to show that the manager existed and that the call did not throw. It
        /// says nothing of what the service cleared.
        /// </summary>
        private static bool ClearCategories()
        {
            bool bSuccess = false;
            if (_pICategoriesManager != null)
            {
                _pICategoriesManager.ClearCategories();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns processes first, then domains, in one list. Each entry merges the list-call
        /// arrays with a per-name rule lookup. The rule priority is passed both as a RuleState and
        /// as a raw integer.
        /// </summary>
        private static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // The list and rule calls below are sequential, so one call that throws discards the
            // whole combined list.
            bool bSuccess = false;
            List<IProcessDomainInfo> listProcessDomainInfoTemp = new List<IProcessDomainInfo>();
            if (_pIRulesManager != null)
            {
                string[] strArrayName;
                string[] strArrayRegex;
                string[] strArrayCategory;
                bool[] bArrayHidden;
                Int32[] iArrayPinned;
                Int64[] llArrayLogicalRegex_Ptr;
                Int64[] llArrayLogicalRegex_PtrHigh;
                Int64[] llArrayPrimitiveRegex_Ptr;
                Int64[] llArrayPrimitiveRegex_PtrHigh;
                Int32[] iArrayTrackingType;
                Int32[] iArrayTrackingId;
                Int64[] llArrayBandwidth_Bytes;
                Int64[] llArrayBandwidthHigh_Bytes;
                Int64[] llArrayUpBandwidth_Bytes;
                Int64[] llArrayUpBandwidthHigh_Bytes;
                Int64[] llArrayDownBandwidth_Bytes;
                Int64[] llArrayDownBandwidthHigh_Bytes;

                // The regex pointer and high-word outputs are received but not passed on. Only the
                // low bandwidth values go into ProcessDomainInfo.
                _pIRulesManager.GetProcessList(bActive,
                    out strArrayName,
                    out strArrayRegex,
                    out strArrayCategory,
                    out bArrayHidden,
                    out iArrayPinned,
                    out llArrayLogicalRegex_Ptr,
                    out llArrayLogicalRegex_PtrHigh,
                    out llArrayPrimitiveRegex_Ptr,
                    out llArrayPrimitiveRegex_PtrHigh,
                    out iArrayTrackingType,
                    out iArrayTrackingId,
                    out llArrayBandwidth_Bytes,
                    out llArrayBandwidthHigh_Bytes,
                    out llArrayUpBandwidth_Bytes,
                    out llArrayUpBandwidthHigh_Bytes,
                    out llArrayDownBandwidth_Bytes,
                    out llArrayDownBandwidthHigh_Bytes
                    );
                // Example: if GetProcessList returns three names, three GetProcessRule calls
                // follow, and three eProcess entries are added before any domain entry.
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    string strRegex;
                    bool bHidden;
                    bool bPinned;
                    Int32 iPriority;
                    Int32 iBandwidthLimitUp;
                    Int32 iBandwidthLimitDown;
                    // The rule lookup supplies one regex plus the rule's hidden, pinned, priority
                    // and limit values. The list arrays supply a second regex, the category,
                    // another hidden and pinned pair, and the byte counters. Both sets go into the
                    // object.
                    _pIRulesManager.GetProcessRule(strArrayName[i],
                        out strRegex,
                        out bHidden,
                        out bPinned,
                        out iPriority,
                        out iBandwidthLimitUp,
                        out iBandwidthLimitDown
                        );
                    // The 18 constructor arguments are positional. Here the tracking ID comes
                    // before the tracking type, which is the reverse of their order in the service
                    // call.
                    IProcessDomainInfo processInfo = new ProcessDomainInfo(
                        strArrayName[i],
                        strRegex,
                        strArrayRegex[i],
                        strArrayCategory[i],
                        ProcessDomainType.eProcess,
                        bArrayHidden[i],
                        iArrayPinned[i],
                        bHidden,
                        bPinned,
                        (RuleState)iPriority,
                        iBandwidthLimitUp,
                        iBandwidthLimitDown,
                        iPriority,
                        llArrayBandwidth_Bytes[i],
                        llArrayUpBandwidth_Bytes[i],
                        llArrayDownBandwidth_Bytes[i],
                        iArrayTrackingId[i],
                        iArrayTrackingType[i]
                        );
                    listProcessDomainInfoTemp.Add(processInfo);
                }
                // The same arrays are reused for the domain call. Every one is an out parameter,
                // so nothing from the process call carries over.
                _pIRulesManager.GetDomainList(bActive,
                    out strArrayName,
                    out strArrayRegex,
                    out strArrayCategory,
                    out bArrayHidden,
                    out iArrayPinned,
                    out llArrayLogicalRegex_Ptr,
                    out llArrayLogicalRegex_PtrHigh,
                    out llArrayPrimitiveRegex_Ptr,
                    out llArrayPrimitiveRegex_PtrHigh,
                    out iArrayTrackingType,
                    out iArrayTrackingId,
                    out llArrayBandwidth_Bytes,
                    out llArrayBandwidthHigh_Bytes,
                    out llArrayUpBandwidth_Bytes,
                    out llArrayUpBandwidthHigh_Bytes,
                    out llArrayDownBandwidth_Bytes,
                    out llArrayDownBandwidthHigh_Bytes
                    );
                // Domain entries are appended after the process entries in the same list. Callers
                // tell them apart by the Type value, not by their position.
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    string strRegex;
                    bool bHidden;
                    bool bPinned;
                    Int32 iPriority;
                    Int32 iBandwidthLimitUp;
                    Int32 iBandwidthLimitDown;
                    _pIRulesManager.GetDomainRule(strArrayName[i],
                        out strRegex,
                        out bHidden,
                        out bPinned,
                        out iPriority,
                        out iBandwidthLimitUp,
                        out iBandwidthLimitDown
                        );
                    // The same construction as for processes, except the type is eDomain.
                    IProcessDomainInfo processInfo = new ProcessDomainInfo(
                        strArrayName[i],
                        strRegex,
                        strArrayRegex[i],
                        strArrayCategory[i],
                        ProcessDomainType.eDomain,
                        bArrayHidden[i],
                        iArrayPinned[i],
                        bHidden,
                        bPinned,
                        (RuleState)iPriority,
                        iBandwidthLimitUp,
                        iBandwidthLimitDown,
                        iPriority,
                        llArrayBandwidth_Bytes[i],
                        llArrayUpBandwidth_Bytes[i],
                        llArrayDownBandwidth_Bytes[i],
                        iArrayTrackingId[i],
                        iArrayTrackingType[i]
                        );
                    listProcessDomainInfoTemp.Add(processInfo);
                }
                bSuccess = true;
            }
            listProcessDomainInfo = listProcessDomainInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Copies the service's recent domain names into a new list, in the order they were
        /// received.
        /// </summary>
        private static bool GetRecentDomainList(out List<string> listDomains)
        {
            bool bSuccess = false;
            List<string> listDomainsTemp = new List<string>();
            if (_pIRulesManager != null)
            {
                string[] strArrayName;
                _pIRulesManager.GetRecentDomainList(out strArrayName);
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    listDomainsTemp.Add(strArrayName[i]);
                }
                bSuccess = true;
            }
            listDomains = listDomainsTemp;
            return bSuccess;
        }

        /// <summary>
        /// Sends one process or domain rule. The service method is chosen by Type, and the regex is
        /// regenerated from the name.
        /// </summary>
        private static bool UpdateRule(IProcessDomainInfo processDomainInfo)
        {
            bool bSuccess = false;
            if (_pIRulesManager != null)
            {
                // Any type other than eProcess is written as a domain rule.
                if (processDomainInfo.Type == ProcessDomainType.eProcess)
                {
                    // The rule's regex is rebuilt from the name on every update. A regex held in
                    // the passed object is not sent.
                    string strRegex = ProcessDomainUtils.ProcessToRegex(processDomainInfo.Name);
                    _pIRulesManager.SetProcessRule(
                        processDomainInfo.Name,
                        strRegex,
                        processDomainInfo.Category,
                        processDomainInfo.Hidden,
                        processDomainInfo.Pinned,
                        processDomainInfo.Priority,
                        processDomainInfo.BandwidthLimitUp,
                        processDomainInfo.BandwidthLimitDown);
                }
                else
                {
                    // Domain names go through DomainToRegex, the domain counterpart of the process
                    // conversion above.
                    string strRegex = ProcessDomainUtils.DomainToRegex(processDomainInfo.Name);
                    _pIRulesManager.SetDomainRule(
                        processDomainInfo.Name,
                        strRegex,
                        processDomainInfo.Category,
                        processDomainInfo.Hidden,
                        processDomainInfo.Pinned,
                        processDomainInfo.Priority,
                        processDomainInfo.BandwidthLimitUp,
                        processDomainInfo.BandwidthLimitDown);
                }
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Clears the service's process and domain rules. The rate tracker and the local caches are
        /// not touched.
        /// </summary>
        private static bool ClearProcessDomainRules()
        {
            bool bSuccess = false;
            if (_pIRulesManager != null)
            {
                _pIRulesManager.ClearProcessDomainRules();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Asks the configuration manager to clear its data. The result shows only that the call
        /// was made without throwing.
        /// </summary>
        private static bool ClearConfigurationData()
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.ClearConfigurationData();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reports the routing type as a raw integer. Each multi-interface shim below starts from
        /// this value to pick a routing manager.
        /// </summary>
        private static bool GetMultiInterfaceRoutingManagerType(out Int32 iMultiInterfaceRoutingManagerType)
        {
            bool bSuccess = false; 
            // The default stays Unknown when the manager is unavailable. In that case the callers'
            // switches match no case and report failure.
            iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (_pIConfigurationManager != null)
            {
                // The value is read from the multi-interface manager, even though the null check
                // above is on the configuration manager.
                iMultiInterfaceRoutingManagerType = _pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetMultiInterfaceRoutingManagerType(Int32 iMultiInterfaceRoutingManagerType)
        {
            return false;
        }

        private static bool ClearMultiInterfaceRoutingTypeData()
        {
            bool bSuccess = false;
            Int32 iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            // Only the routing manager of the type currently reported is cleared. An Unknown type
            // returns false.
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
            {
                // If the manager field for the reported type is null, nothing is cleared and false
                // is returned.
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                        if (_pIMultiInterfaceRoutingManagerType1 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType1.Clear();
                            bSuccess = true;
                        }
                        break;
                    case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.Clear();
                            bSuccess = true;
                        }
                        break;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Clears the service-side network and adapter lists only. The local caches here keep their
        /// contents until RefreshCachedData or ClearCachedData runs.
        /// </summary>
        private static bool ClearNetworkInfoAndInterfaceLists()
        {
            bool bSuccess = false;
            if (_pINetworkManager != null)
            {
                _pINetworkManager.ClearNetworkInfoAndInterfaceLists();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds NetworkInfo objects from nine parallel arrays, counted by the MAC array, then
        /// sorts and names them.
        /// </summary>
        private static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo)
        {
            bool bSuccess = false;
            // Unlike most shims, the out list is assigned before the service call and filled
            // directly. An exception partway through leaves the entries added so far in the
            // caller's variable.
            listNetworkInfo = new List<INetworkInfo>();
            if (_pINetworkManager != null)
            {
                string[] strArrayMACAddress;
                string[] strArrayName;
                Int32[] iArrayGatewayID;
                bool[] bArrayConnected;
                string[] strArrayBSSID;
                string[] strArrayGatewayIPAddress;
                Int64[] llArrayBandwidthUp;
                Int64[] llArrayBandwidthDown;
                Int64[] llArrayTimeT_Date;
                _pINetworkManager.GetNetworkInfoList(out strArrayMACAddress,
                    out strArrayName,
                    out iArrayGatewayID,
                    out bArrayConnected,
                    out strArrayBSSID,
                    out strArrayGatewayIPAddress,
                    out llArrayBandwidthUp,
                    out llArrayBandwidthDown,
                    out llArrayTimeT_Date);
                for (int i = 0; i < strArrayMACAddress.Length; i++)
                {
                    // The last array is converted to DateTime by Utils.TimeT_to_DateTime. The
                    // other eight values are passed as received.
                    INetworkInfo networkInfo = new NetworkInfo(
                        strArrayMACAddress[i],
                        strArrayName[i],
                        iArrayGatewayID[i],
                        bArrayConnected[i],
                        strArrayBSSID[i],
                        strArrayGatewayIPAddress[i],
                        llArrayBandwidthUp[i],
                        llArrayBandwidthDown[i],
                        Utils.TimeT_to_DateTime(llArrayTimeT_Date[i])
                        );
                    listNetworkInfo.Add(networkInfo);
                }
                // Display names are assigned here, so every list returned by this shim already has
                // its numbering.
                UpdateNetworkInfoList_DisplayName(ref listNetworkInfo);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Connected networks are sorted ahead of disconnected ones. List.Sort is not stable, so
        /// the order within each group can change between calls. Unnamed networks get the
        /// unknown-network text, numbered from the second one onward across both groups. Example:
        /// two unnamed connected networks and one unnamed disconnected network become "Unknown",
        /// "Unknown 2", "Unknown 3", using the resource text.
        /// </summary>
        private static void UpdateNetworkInfoList_DisplayName(ref List<INetworkInfo> listNetworkInfo)
        {
            listNetworkInfo.Sort(
                delegate(INetworkInfo networkInfo1, INetworkInfo networkInfo2)
                {
                    // Networks with the same Connected value compare as equal, so the sort only
                    // moves connected networks ahead of disconnected ones.
                    Int32 iResult = 0;
                    if (networkInfo1.Connected != networkInfo2.Connected)
                    {
                        iResult = networkInfo1.Connected ? -1 : 1;
                    }
                    return iResult;
                }
            );
            Int32 iUnknownIndex = 0;
            // Two passes, connected then disconnected, so connected networks always receive the
            // lower numbers.
            for (Int32 i = 0; i < 2; i++)
            {
                bool bConnected;
                if (i == 0)
                {
                    bConnected = true;
                }
                else
                {
                    bConnected = false;
                }
                foreach (INetworkInfo networkInfo in listNetworkInfo)
                {
                    if (networkInfo.Connected == bConnected)
                    {
                        // DisplayName is set on the info objects themselves, so the labels travel
                        // with them into the cached lists and the device map.
                        networkInfo.DisplayName = networkInfo.Name != "" ? networkInfo.Name : Properties.Resource.strUnknownNetwork;
                        // Named networks do not advance the counter. Only nameless ones are
                        // numbered.
                        if (networkInfo.Name == "")
                        {
                            iUnknownIndex++;
                            // The first unnamed network keeps the plain text. The suffix starts at
                            // 2, so no network is labelled with a 1.
                            if (iUnknownIndex > 1)
                            {
                                networkInfo.DisplayName += " " + iUnknownIndex.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds NetworkInterfaceInfo objects from six parallel arrays, counted by the description
        /// array, then sorts and labels them.
        /// </summary>
        private static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            bool bSuccess = false;
            listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();
            if (_pINetworkManager != null)
            {
                string[] strArrayMACAddress;
                string[] strArrayDescription;
                Int32[] iArrayDeviceID;
                Int32[] iArrayGatewayID;
                Int32[] iArrayNetworkInterfaceType;
                Int32[] iArrayConnected;
                _pINetworkManager.GetNetworkInterfaceList(out strArrayMACAddress,
                    out strArrayDescription,
                    out iArrayDeviceID,
                    out iArrayGatewayID,
                    out iArrayNetworkInterfaceType,
                    out iArrayConnected);
                for (int i = 0; i < strArrayDescription.Length; i++)
                {
                    // Connected is stored as a bool, and only the value 1 counts as connected.
                    // Example: 0, 2 and -1 all read as disconnected.
                    NetworkInterfaceInfo networkInterfaceInfo = 
                        new NetworkInterfaceInfo(
                            strArrayMACAddress[i], 
                            strArrayDescription[i], 
                            iArrayDeviceID[i], 
                            iArrayGatewayID[i],
                            (NetworkInterfaceType)iArrayNetworkInterfaceType[i],
                            iArrayConnected[i] == 1);
                    listNetworkInterfaceInfo.Add(networkInterfaceInfo);
                }
                // Display types are assigned here, so every list from this shim is already
                // labelled.
                UpdateNetworkInterfaceList_DisplayType(ref listNetworkInterfaceInfo);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Labels adapters with a type string, numbered per type from the second adapter of that
        /// type onward. Connected adapters are numbered first. Example: two connected wired
        /// adapters and one disconnected wired adapter become "Wired", "Wired 2", "Wired 3", using
        /// the resource text.
        /// </summary>
        private static void UpdateNetworkInterfaceList_DisplayType(ref List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            listNetworkInterfaceInfo.Sort(
                delegate(INetworkInterfaceInfo networkInterfaceInfo1, INetworkInterfaceInfo networkInterfaceInfo2)
                {
                    Int32 iResult = 0;
                    if (networkInterfaceInfo1.Connected != networkInterfaceInfo2.Connected)
                    {
                        iResult = networkInterfaceInfo1.Connected ? -1 : 1;
                    }
                    return iResult;
                }
            );
            Int32 iWiredIndex = 0;
            Int32 iWirelessIndex = 0;
            Int32 iMultiGigIndex = 0;
            for (Int32 i = 0; i < 2; i++)
            {
                bool bConnected;
                if (i == 0)
                {
                    bConnected = true;
                }
                else
                {
                    bConnected = false;
                }
                // An adapter that matches none of the three tests keeps whatever
                // DisplayNetworkInterfaceType its object already holds, and no counter advances.
                foreach (INetworkInterfaceInfo networkInterfaceInfo in listNetworkInterfaceInfo)
                {
                    if (networkInterfaceInfo.Connected == bConnected)
                    {
                        // Multi-gig is tested before wired. An adapter carrying both bits is
                        // labelled and counted as multi-gig only.
                        if (networkInterfaceInfo.IsType(_eNetworkInterfaceTypeMultiGig1) || networkInterfaceInfo.IsType(_eNetworkInterfaceTypeMultiGig2))
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeMultiGig;
                            iMultiGigIndex++;
                            if (iMultiGigIndex > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType += " " + iMultiGigIndex.ToString();
                            }
                        }
                        else if (networkInterfaceInfo.IsWired())
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeWired;
                            iWiredIndex++;
                            if (iWiredIndex > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType += " " + iWiredIndex.ToString();
                            }
                        }
                        else if (networkInterfaceInfo.IsWireless())
                        {
                            // Wireless is tested after wired, so an adapter for which both IsWired
                            // and IsWireless are true is labelled and counted as wired.
                            networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeWireless;
                            iWirelessIndex++;
                            if (iWirelessIndex > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType += " " + iWirelessIndex.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one adapter's detailed record by MAC address. The display type is then copied
        /// from the cached adapter list, because the service call returns no display label.
        /// </summary>
        private static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed)
        {
            bool bSuccess = false;
            networkInterfaceInfoDetailed = null;
            if (_pINetworkManager != null)
            {
                string strDescription;
                Int32 iDeviceID;
                Int32 iGatewayID;
                Int32 iNetworkInterfaceType;
                Int32 iConnected;
                string strSSID;
                string strLocalAddress;
                string strGatewayIPAddress;
                string strGatewayHardwareAddress;
                Int32 iChannel;
                Int32 iBand;
                Int32 iWirelessLinkMode;
                Int32 iWifiBandCapability;
                Int32 iRoaming;

                _pINetworkManager.GetNetworkInterfaceDetails(strMACAddress,
                    out strDescription,
                    out iDeviceID,
                    out iGatewayID,
                    out iNetworkInterfaceType,
                    out iConnected,
                    out strSSID,
                    out strLocalAddress,
                    out strGatewayIPAddress,
                    out strGatewayHardwareAddress,
                    out iChannel,
                    out iBand,
                    out iWirelessLinkMode,
                    out iWifiBandCapability,
                    out iRoaming);
                // The band capability is cast to APBand, the same enum used for access point
                // bands. Channel, band and roaming stay integers.
                networkInterfaceInfoDetailed = new NetworkInterfaceInfoDetailed(
                    strMACAddress,
                    strDescription,
                    iDeviceID,
                    iGatewayID,
                    (NetworkInterfaceType)iNetworkInterfaceType,
                    iConnected == 1,
                    strSSID,
                    strLocalAddress,
                    strGatewayIPAddress,
                    strGatewayHardwareAddress,
                    iChannel,
                    iBand,
                    (WirelessLinkMode)iWirelessLinkMode,
                    (KillerNetworkServiceLib.APBand)iWifiBandCapability,
                    iRoaming
                    );
                // Get display name
                INetworkInterfaceInfo networkInterfaceInfo = _listNetworkInterfaceInfo.Find(x => x.MACAddress == strMACAddress);
                // The cached list is matched with ordinary string equality, so a MAC address that
                // differs in letter case or separators finds nothing. When nothing matches, the
                // display type stays at its default.
                if (networkInterfaceInfo != null)
                {
                    networkInterfaceInfoDetailed.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType;
                }
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Sends a network's up and down limits, keyed by its MAC address. The cached lists here
        /// are not changed. A null argument throws, and the wrapper catches it.
        /// </summary>
        private static bool SetNetworkInfoLimits(INetworkInfo networkInfo)
        {
            bool bSuccess = false;
            if (_pINetworkManager != null)
            {
                _pINetworkManager.SetNetworkLimits(
                    networkInfo.MACAddress,
                    networkInfo.BandwidthUp,
                    networkInfo.BandwidthDown);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Both values are -1 when the configuration manager is unavailable. -1 is the same value
        /// that means no limit is set.
        /// </summary>
        private static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown)
        {
            bool bSuccess = false;
            lBandwidthUp = -1;
            lBandwidthDown = -1;
            if (_pIConfigurationManager != null)
            {
                // When RefreshCachedData calls this, the out arguments are the two default-limit
                // fields, so the service writes into them directly.
                _pIConfigurationManager.GetNetworkBandwidthDefaults(out lBandwidthUp, out lBandwidthDown);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// 0 together with false means the interval is unknown, not that it is zero.
        /// </summary>
        private static bool GetPollInterval(out Int32 iPollInterval)
        {
            bool bSuccess = false;
            iPollInterval = 0;
            if (_pIConfigurationManager != null)
            {
                iPollInterval = _pIConfigurationManager.PollInterval;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// An empty string together with false means the path could not be read.
        /// </summary>
        private static bool GetHelpBasePath(out string strHelpBasePath)
        {
            bool bSuccess = false;
            strHelpBasePath = "";
            if (_pIConfigurationManager != null)
            {
                strHelpBasePath = _pIConfigurationManager.HelpBasePath;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool GetConfigurationAttribute(string strAttribute, out bool bValue)
        {
            bool bSuccess = false;
            bValue = false;
            object oValue;
            // The typed overloads all go through the object overload. A null attribute counts as a
            // failure before any conversion is tried.
            bSuccess = GetConfigurationAttribute(strAttribute, out oValue);
            // The object call above binds to the private object shim, not to its wrapper. A COM
            // exception therefore rises to the typed wrapper that called this shim, and that
            // wrapper handles the retry.
            if (bSuccess)
            {
                try
                {
                    // The value is converted to an integer first, then to a boolean. Any non-zero
                    // value is true. A value that cannot become an integer, such as the text
                    // "true", throws and is reported as failure.
                    Int32 iValue = Convert.ToInt32(oValue);
                    // Example: a stored 2 gives true, a stored 0 gives false, and the string "1"
                    // converts to 1 and gives true.
                    bValue = Convert.ToBoolean(iValue);
                }
                catch(Exception e)
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Converts through the object shim. A missing attribute returns false and an empty string.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out string strValue)
        {
            bool bSuccess = false;
            strValue = "";
            object oValue;
            bSuccess = GetConfigurationAttribute(strAttribute, out oValue);
            if (bSuccess)
            {
                try
                {
                    // Convert.ToString formats numbers with the current culture, so the text of a
                    // stored fractional number depends on the system's settings.
                    strValue = Convert.ToString(oValue);
                }
                catch
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Converts through the object shim. A missing or non-numeric attribute returns false and
        /// 0.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out Int32 iValue)
        {
            bool bSuccess = false;
            iValue = 0;
            object oValue;
            bSuccess = GetConfigurationAttribute(strAttribute, out oValue);
            if (bSuccess)
            {
                try
                {
                    // Convert.ToInt32 rounds a stored double to the nearest even integer, so 2.5
                    // gives 2 and 3.5 gives 4. A string that is not an integer throws and is
                    // reported as failure.
                    iValue = Convert.ToInt32(oValue);
                }
                catch
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// The base of the three typed overloads above. It returns the object exactly as the COM
        /// call gives it, and null means missing.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out object oValue)
        {
            bool bSuccess = false;
            oValue = null;
            if (_pIConfigurationManager != null)
            {
                oValue = _pIConfigurationManager.GetConfigurationAttribute(strAttribute);
                // A null result is treated as a missing attribute. The call returns false even
                // though the service call itself did not throw.
                if (oValue != null)
                {
                    bSuccess = true;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// The value is passed as object and converted by COM interop. This shim does no type
        /// checking of its own.
        /// </summary>
        private static bool SetConfigurationAttribute(string strAttribute, object oValue)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.SetConfigurationAttribute(strAttribute, oValue);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the global bandwidth-control switch. False is also what the caller sees when the
        /// read does not happen.
        /// </summary>
        private static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled)
        {
            bool bSuccess = false;
            bBandwidthControlEnabled = false;
            if (_pIConfigurationManager != null)
            {
                bBandwidthControlEnabled = _pIConfigurationManager.BandwidthControlEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.BandwidthControlEnabled = bBandwidthControlEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the flag from the activity manager. False is the value reported when no read
        /// happens.
        /// </summary>
        private static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled)
        {
            bool bSuccess = false;
            bActivityRulesEnabled = false;
            if (_pIConfigurationManager != null)
            {
                bActivityRulesEnabled = _pIActivityManager.ActivityRulesEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetActivityRulesEnabled(bool bActivityRulesEnabled)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIActivityManager.ActivityRulesEnabled = bActivityRulesEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// GroupBoostState_Disabled is the fallback value when no read happens. The integer from
        /// the manager is cast to the enum.
        /// </summary>
        private static bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState)
        {
            bool bSuccess = false;
            groupBoostEnabledState = GroupBoostState.GroupBoostState_Disabled;
            if (_pIConfigurationManager != null)
            {
                groupBoostEnabledState = (GroupBoostState)_pIGroupBoostManager.GroupBoostEnabledState;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIGroupBoostManager.GroupBoostEnabledState = (Int32)groupBoostEnabledState;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the RunDriver flag from the configuration manager, with false as the fallback.
        /// </summary>
        private static bool GetRunDriver(out bool bRun)
        {
            bool bSuccess = false;
            bRun = false;
            if (_pIConfigurationManager != null)
            {
                bRun = _pIConfigurationManager.RunDriver;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetRunDriver(bool bRun)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunDriver = bRun;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the RunDynamicBandwidthService flag, with false as the fallback.
        /// </summary>
        private static bool GetRunDynamicBandwidthService(out bool bRun)
        {
            bool bSuccess = false;
            bRun = false;
            if (_pIConfigurationManager != null)
            {
                bRun = _pIConfigurationManager.RunDynamicBandwidthService;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetRunDynamicBandwidthService(bool bRun)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunDynamicBandwidthService = bRun;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// The integer is cast to the enum without validation. None is the fallback when no read
        /// happens.
        /// </summary>
        private static bool GetRunSpeedTestOnNetworkConnect(out RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bSuccess = false;
            eRunSpeedTestOnNetworkConnectType = RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectType_None;
            if (_pIConfigurationManager != null)
            {
                eRunSpeedTestOnNetworkConnectType = (RunSpeedTestOnNetworkConnectType)_pIConfigurationManager.RunSpeedTestOnNetworkConnect;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunSpeedTestOnNetworkConnect = (Int32)eRunSpeedTestOnNetworkConnectType;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Cancels through the speed-test manager. True only means the request was made without
        /// throwing.
        /// </summary>
        private static bool CancelSpeedTest()
        {
            bool bSuccess = false;
            if (_pISpeedTestManager != null)
            {
                _pISpeedTestManager.Cancel();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// The results start as an empty array, so callers never get null when the manager is
        /// unavailable.
        /// </summary>
        private static bool Diagnostics(
            Int32 iAction,
            Int32 iParameter1,
            Int32 iParameter2,
            string strParameter3,
            out string[] strArrayDiagnosticsResults)
        {
            bool bSuccess = false;
            strArrayDiagnosticsResults = new string[0];
            if (_pIServiceManager != null)
            {
                // All four inputs are forwarded unchanged and are not validated here. The results
                // array is replaced by whatever the service returns.
                _pIServiceManager.Diagnostics(
                    iAction,
                    iParameter1,
                    iParameter2,
                    strParameter3,
                    out strArrayDiagnosticsResults
                    );
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the flag from the multi-interface manager, with false as the fallback.
        /// </summary>
        private static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled)
        {
            bMultiInterfaceEnabled = false;
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                bMultiInterfaceEnabled = _pIMultiInterfaceManager.MultiInterfaceEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled)
        {
            bool bSuccess = false;
            if (_pIConfigurationManager != null)
            {
                _pIMultiInterfaceManager.MultiInterfaceEnabled = bMultiInterfaceEnabled;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool GetMultiInterfacePriorityRouting(out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();
            bool bSuccess = false;
            Int32 iRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (GetMultiInterfaceRoutingManagerType(out iRoutingManagerType))
            {
                Int32[] iArrayNetworkInterfaceType = null;
                string[] strArrayMACAddress = null;
                // Both routing managers expose the same GetPriorityRouting signature, so the
                // arrays are read the same way whichever type is active.
                switch ((MultiInterfaceRoutingManagerType)iRoutingManagerType)
                {
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                        if (_pIMultiInterfaceRoutingManagerType1 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType1.GetPriorityRouting(out iArrayNetworkInterfaceType, out strArrayMACAddress);
                        }
                        break;
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.GetPriorityRouting(out iArrayNetworkInterfaceType, out strArrayMACAddress);
                        }
                        break;
                }
                // An empty or absent reply returns false even when a routing manager exists. This
                // includes routing type 1 or 2 with a null manager.
                if (iArrayNetworkInterfaceType != null && iArrayNetworkInterfaceType.Length > 0)
                {
                    // The MAC array is indexed with the type array's length, so the service must
                    // return it at least as long as the type array.
                    for (int i = 0; i < iArrayNetworkInterfaceType.Length; i++)
                    {
                        // Priority numbers are 1-based positions in the service's order. Example:
                        // a reply of three types yields priorities 1, 2 and 3.
                        listMultiInterfacePriority.Add(
                            new MultiInterfacePriority(
                                i + 1,
                                (NetworkInterfaceType)iArrayNetworkInterfaceType[i],
                                strArrayMACAddress[i]
                                ));
                    }
                    bSuccess = true;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Rebuilds the service's ordered arrays from the priority numbers, not from the list
        /// order. Null entries are skipped. When two entries share a number, the last one wins.
        /// </summary>
        private static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bSuccess = false;
            // A null or empty list returns false before the routing type is read.
            if (listMultiInterfacePriority != null && listMultiInterfacePriority.Count > 0)
            {
                Dictionary<Int32, IMultiInterfacePriority> dictionaryPriorityNumber_multiInterfacePriority = new Dictionary<Int32, IMultiInterfacePriority>();
                foreach (IMultiInterfacePriority multiInterfacePriority in listMultiInterfacePriority)
                {
                    if (multiInterfacePriority != null)
                    {
                        dictionaryPriorityNumber_multiInterfacePriority[multiInterfacePriority.PriorityNumber] = multiInterfacePriority;
                    }
                }
                // The arrays are sized by the number of distinct priority numbers, not by the
                // list's length. Example: entries numbered 1, 2 and 2 give a count of 2, and the
                // second entry numbered 2 fills slot 1.
                Int32[] iArrayNetworkInterfaceType = new Int32[dictionaryPriorityNumber_multiInterfacePriority.Count];
                string[] strArrayMACAddress = new string[dictionaryPriorityNumber_multiInterfacePriority.Count];
                // The numbers must run from 1 to the count with no gap. A missing number makes the
                // dictionary lookup throw, which the internal wrapper catches. Example: priorities
                // {1, 2, 3} fill slots 0, 1 and 2.
                for (Int32 i = 1; i <= dictionaryPriorityNumber_multiInterfacePriority.Count; i++)
                {
                    iArrayNetworkInterfaceType[i - 1] = (Int32)dictionaryPriorityNumber_multiInterfacePriority[i].NetworkInterfaceType;
                    strArrayMACAddress[i - 1] = dictionaryPriorityNumber_multiInterfacePriority[i].MACAddress;
                }
                // The routing type is read only after the arrays are built, so a gap in the
                // numbers throws before any service call is made.
                Int32 iMultiInterfaceRoutingManagerType = 0;
                if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
                {
                    switch (iMultiInterfaceRoutingManagerType)
                    {
                        case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                            if (_pIMultiInterfaceRoutingManagerType1 != null)
                            {
                                _pIMultiInterfaceRoutingManagerType1.SetPriorityRouting(iArrayNetworkInterfaceType, strArrayMACAddress);
                                bSuccess = true;
                            }
                            break;
                        case (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                            if (_pIMultiInterfaceRoutingManagerType2 != null)
                            {
                                _pIMultiInterfaceRoutingManagerType2.SetPriorityRouting(iArrayNetworkInterfaceType, strArrayMACAddress);
                                bSuccess = true;
                            }
                            break;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Type order exists only on the type 2 routing manager. For type 1 or Unknown the array
        /// stays null and the call returns false.
        /// </summary>
        private static bool GetMultiInterfaceTypeOrder(out List<NetworkInterfaceType> listNetworkInterfaceType)
        {
            listNetworkInterfaceType = new List<NetworkInterfaceType>();
            bool bSuccess = false;
            Int32 iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
            {
                Int32[] iArrayNetworkInterfaceType = null;
                switch ((MultiInterfaceRoutingManagerType)iMultiInterfaceRoutingManagerType)
                {
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.GetTypeOrder(out iArrayNetworkInterfaceType);
                        }
                        break;
                }
                if (iArrayNetworkInterfaceType != null && iArrayNetworkInterfaceType.Length > 0)
                {
                    for (int i = 0; i < iArrayNetworkInterfaceType.Length; i++)
                    {
                        listNetworkInterfaceType.Add((NetworkInterfaceType)iArrayNetworkInterfaceType[i]);
                    }
                    bSuccess = true;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Converts the enum list to integers in the same order. Example: a two-element list
        /// becomes a two-element array with the same sequence.
        /// </summary>
        private static bool SetMultiInterfaceTypeOrder(List<NetworkInterfaceType> listNetworkInterfaceType)
        {
            bool bSuccess = false;
            Int32 iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
            {
                // Routing type 1 and Unknown match no case, so nothing is sent and false is
                // returned.
                switch ((MultiInterfaceRoutingManagerType)iMultiInterfaceRoutingManagerType)
                {
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        // Empty or null input sends nothing and returns false.
                        if (_pIMultiInterfaceRoutingManagerType2 != null && listNetworkInterfaceType != null && listNetworkInterfaceType.Count > 0)
                        {
                            Int32[] iArrayNetworkInterfaceType = new Int32[listNetworkInterfaceType.Count];
                            for (int i = 0; i < listNetworkInterfaceType.Count; i++)
                            {
                                iArrayNetworkInterfaceType[i] = (Int32)listNetworkInterfaceType[i];
                            }
                            _pIMultiInterfaceRoutingManagerType2.SetTypeOrder(iArrayNetworkInterfaceType);
                            bSuccess = true;
                        }
                        break;
                }
            }
            return bSuccess;
        }

        private static bool GetMultiInterfaceSignalStrengthMinimum(out Int32 iSignalStrengthMinimum)
        {
            iSignalStrengthMinimum = 0;
            bool bSuccess = false;
            Int32 iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
            {
                switch ((MultiInterfaceRoutingManagerType)iMultiInterfaceRoutingManagerType)
                {
                    // Type 1 has no signal-strength minimum, so this reports false and 0.
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                        break;
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            iSignalStrengthMinimum = _pIMultiInterfaceRoutingManagerType2.SignalStrengthMinimum;
                            bSuccess = true;
                        }
                        break;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Type 1 ignores the value and returns false, matching the getter above.
        /// </summary>
        private static bool SetMultiInterfaceSignalStrengthMinimum(Int32 iSignalStrengthMinimum)
        {
            bool bSuccess = false;
            Int32 iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType))
            {
                switch ((MultiInterfaceRoutingManagerType)iMultiInterfaceRoutingManagerType)
                {
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_1:
                        break;
                    case MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.SignalStrengthMinimum = iSignalStrengthMinimum;
                            bSuccess = true;
                        }
                        break;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// All five strings start empty, so a missing speed-test manager yields empty text rather
        /// than null. The server index is forwarded unchanged.
        /// </summary>
        private static bool GetSpeedTestServerDetails(Int32 iServerIndex, out string strTargetHostName,
            out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency)
        {
            bool bSuccess = false;
            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";
            if (_pISpeedTestManager != null)
            {
                _pISpeedTestManager.GetServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// The measured value comes back through the out parameter when the service call returns. 0
        /// is the fallback.
        /// </summary>
        private static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown)
        {
            bool bSuccess = false;
            lBandwidthDown = 0;
            if (_pISpeedTestManager != null && networkInfo != null)
            {
                // Speed tests are addressed by the network's gateway ID, not by MAC address. A
                // null network returns false without calling the service.
                _pISpeedTestManager.RunDownloadTest(networkInfo.GatewayID, out lBandwidthDown);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Works like the download test and is also addressed by gateway ID. A null network or a
        /// missing manager gives false and 0.
        /// </summary>
        private static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp)
        {
            bool bSuccess = false;
            lBandwidthUp = 0;
            if (_pISpeedTestManager != null && networkInfo != null)
            {
                _pISpeedTestManager.RunUploadTest(networkInfo.GatewayID, out lBandwidthUp);
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reports whether the service says a test is running. False is the fallback when the
        /// manager is missing.
        /// </summary>
        private static bool IsSpeedTestRunning(out bool bRunning)
        {
            bool bSuccess = false;
            bRunning = false;
            if (_pISpeedTestManager != null)
            {
                bRunning = _pISpeedTestManager.IsRunning;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Reads the profile name from the configuration file manager. An empty string is the
        /// fallback.
        /// </summary>
        private static bool GetCurrentProfile(out string strProfile)
        {
            bool bSuccess = false;
            strProfile = "";
            if (_pIConfigurationFileManager != null)
            {
                strProfile = _pIConfigurationFileManager.CurrentProfile;
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool SetCurrentProfile(string strProfile)
        {
            bool bSuccess = false;
            if (_pIConfigurationFileManager != null)
            {
                _pIConfigurationFileManager.CurrentProfile = strProfile;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// True only means the request was accepted without throwing. The outcome of the download
        /// is not reported here.
        /// </summary>
        private static bool DownloadDataFiles()
        {
            bool bSuccess = false;
            if (_pIConfigurationFileManager != null)
            {
                _pIConfigurationFileManager.DownloadDataFiles();
                bSuccess = true;
            }
            return bSuccess;
        }


        /// <summary>
        /// Service connection state changes are re-raised, and here the original sender is kept.
        /// </summary>
        private static void ServiceConnectionChangedStateCallback(object sender, ServiceConnectionStateEventArgs connectionStateEventArgs)
        {
            if (ServiceConnectionChangedState != null)
            {
                ServiceConnectionChangedState(sender, connectionStateEventArgs);
            }
        }

        private static bool ClearPriorityConnectionCountTriggeredRules()
        {
            bool bSuccess = false;
            if (_pIActivityManager != null)
            {
                _pIActivityManager.ClearPriorityConnectionCountTriggeredRules();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Lists the triggered rules, which are identified by priority, current port count and
        /// previous port count.
        /// </summary>
        private static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo)
        {
            bool bSuccess = false;
            List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfoTemp = new List<IPriorityConnectionCountTriggeredInfo>();
            if (_pIActivityManager != null)
            {
                Int32[] iArrayPriority;
                Int32[] iArrayCurrentPortCount;
                Int32[] iArrayPreviousPortCount;
                _pIActivityManager.GetPriorityConnectionCountTriggeredRuleList(out iArrayPriority, out iArrayCurrentPortCount, out iArrayPreviousPortCount);
                // The three keys of a rule come from the same index of the three arrays, which are
                // counted by the priority array.
                for (int i = 0; i < iArrayPriority.Length; i++)
                {
                    IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo = new PriorityConnectionCountTriggeredInfo(
                        iArrayPriority[i],
                        iArrayCurrentPortCount[i],
                        iArrayPreviousPortCount[i]
                        );
                    listPriorityConnectionCountTriggeredInfoTemp.Add(priorityConnectionCountTriggeredInfo);
                }
                bSuccess = true;
            }
            listPriorityConnectionCountTriggeredInfo = listPriorityConnectionCountTriggeredInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// The three key values of the info object select one rule. Its service actions come back
        /// as parallel name, state and wait arrays.
        /// </summary>
        private static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bSuccess = false;
            List<IServiceActionInfo> listServiceActionInfoTemp = new List<IServiceActionInfo>();
            if (_pIActivityManager != null)
            {
                string[] strArrayName;
                Int32[] iArrayServiceState;
                bool[] bArrayWait;
                _pIActivityManager.GetPriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount,
                    out strArrayName,
                    out iArrayServiceState,
                    out bArrayWait
                    );
                for (int i = 0; i < strArrayName.Length; i++)
                {
                    IServiceActionInfo serviceActionInfo = new ServiceActionInfo(
                        strArrayName[i],
                        (ServiceState)iArrayServiceState[i],
                        bArrayWait[i]
                        );
                    listServiceActionInfoTemp.Add(serviceActionInfo);
                }
                bSuccess = true;
            }
            listServiceActionInfo = listServiceActionInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// A null list throws on Count, and the wrapper catches it. An empty list sends three empty
        /// arrays, which the service receives as a rule with no actions.
        /// </summary>
        private static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bSuccess = false;
            if (_pIActivityManager != null)
            {
                // Three parallel arrays are built in list order. The service reads entry i from
                // the same position in each.
                string[] strArrayName = new string[listServiceActionInfo.Count()];
                Int32[] iArrayServiceState = new Int32[listServiceActionInfo.Count()];
                bool[] bArrayWait = new bool[listServiceActionInfo.Count()];
                for (int i = 0; i < listServiceActionInfo.Count(); i++)
                {
                    strArrayName[i] = listServiceActionInfo[i].Name;
                    iArrayServiceState[i] = (Int32)listServiceActionInfo[i].ServiceState;
                    bArrayWait[i] = listServiceActionInfo[i].Wait;
                }
                _pIActivityManager.SetPriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount,
                    strArrayName,
                    iArrayServiceState,
                    bArrayWait
                    );
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Removes the rule selected by the info object's three keys. A null argument throws, and
        /// the wrapper catches it.
        /// </summary>
        private static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo)
        {
            bool bSuccess = false;
            if (_pIActivityManager != null)
            {
                _pIActivityManager.RemovePriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount
                    );
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Clears every boosted group through the group boost manager. True only means the call was
        /// made.
        /// </summary>
        private static bool ClearBoostedGroups()
        {
            bool bSuccess = false;
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.ClearBoostedGroups();
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool GetBoostedGroupPriorityList(out List<Int32> listGroupBoostPriroities)
        {
            bool bSuccess = false;
            listGroupBoostPriroities = new List<Int32>();
            if (_pIGroupBoostManager != null)
            {
                Int32[] iArrayPriority;
                _pIGroupBoostManager.GetBoostedGroupPriorityList(out iArrayPriority);
                // ToList copies the array. A null array from the service would throw here, and the
                // wrapper would catch it.
                listGroupBoostPriroities = iArrayPriority.ToList();
                bSuccess = true;
            }
            return bSuccess;
        }

        private static bool GetBoostedGroupPriorityActionList(Int32 iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            // This shim does not check the group boost manager for null. A null manager throws,
            // and the internal wrapper catches it.
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTemp = new List<IGroupBoostActionInfo>();
            string[] strArrayServiceName;
            Int32[] iArrayServiceStartType;
            Int32[] iArrayServiceState;
            bool[] bArrayWait;
            _pIGroupBoostManager.GetBoostedGroupPriorityActionList(
                iPriority,
                out strArrayServiceName,
                out iArrayServiceStartType,
                out iArrayServiceState,
                out bArrayWait
                );
            // The integer overload of the factory is used here, with the priority. The category
            // shim passes a string instead.
            for (int i = 0; i < strArrayServiceName.Length; i++)
            {
                IGroupBoostActionInfo groupBoostActionInfo = GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(
                    iPriority,
                    strArrayServiceName[i],
                    (ServiceStart)iArrayServiceStartType[i],
                    (ServiceState)iArrayServiceState[i],
                    bArrayWait[i]
                    );
                listGroupBoostActionInfoTemp.Add(groupBoostActionInfo);
            }
            // Returns true whenever the service call and the loop finish. Failures show up only as
            // exceptions.
            bool bSuccess = true;
            listGroupBoostActionInfo = listGroupBoostActionInfoTemp;
            return bSuccess;
        }

        private static bool SetBoostedGroupPriorityActionList(Int32 iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bSuccess = false;
            // An empty list sends nothing and returns false. A null list throws inside the
            // wrapper's try.
            if (_pIGroupBoostManager != null && listGroupBoostActionInfo.Count() > 0)
            {
                string[] strArrayServiceName = new string[listGroupBoostActionInfo.Count()];
                Int32[] iArrayServiceStartType = new Int32[listGroupBoostActionInfo.Count()];
                Int32[] iArrayServiceState = new Int32[listGroupBoostActionInfo.Count()];
                bool[] bArrayWait = new bool[listGroupBoostActionInfo.Count()];
                for (int i = 0; i < listGroupBoostActionInfo.Count(); i++)
                {
                    // Arrays are sized to the whole list. Entries of another type, or for another
                    // priority, leave their slot at its default value: null name, 0, false.
                    if (listGroupBoostActionInfo[i].Type == GroupBoostActionInfoType.ePriority && listGroupBoostActionInfo[i].Priority == iPriority)
                    {
                        strArrayServiceName[i] = listGroupBoostActionInfo[i].ServiceName;
                        iArrayServiceStartType[i] = (Int32)listGroupBoostActionInfo[i].ServiceStartType;
                        iArrayServiceState[i] = (Int32)listGroupBoostActionInfo[i].ServiceState;
                        bArrayWait[i] = listGroupBoostActionInfo[i].Wait;
                    }
                }
                // Example: with a three-entry list in which only entries 0 and 2 match, three-slot
                // arrays are sent, and slot 1 holds null, 0, 0 and false.
                _pIGroupBoostManager.SetBoostedGroupPriorityActionList(
                    iPriority,
                    strArrayServiceName,
                    iArrayServiceStartType,
                    iArrayServiceState,
                    bArrayWait
                    );
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// ToList copies the category array. A null array would throw, and the wrapper would catch
        /// it.
        /// </summary>
        private static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories)
        {
            bool bSuccess = false;
            listGroupBoostCategories = new List<string>();
            if (_pIGroupBoostManager != null)
            {
                string[] strArrayCategory;
                _pIGroupBoostManager.GetBoostedGroupCategoryList(out strArrayCategory);
                listGroupBoostCategories = strArrayCategory.ToList();
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Like the priority version, this shim does not check the manager for null, and it returns
        /// true whenever nothing throws.
        /// </summary>
        private static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTemp = new List<IGroupBoostActionInfo>();
            string[] strArrayServiceName;
            Int32[] iArrayServiceStartType;
            Int32[] iArrayServiceState;
            bool[] bArrayWait;
            _pIGroupBoostManager.GetBoostedGroupCategoryActionList(
                strCategory,
                out strArrayServiceName,
                out iArrayServiceStartType,
                out iArrayServiceState,
                out bArrayWait
                );
            for (int i = 0; i < strArrayServiceName.Length; i++)
            {
                IGroupBoostActionInfo groupBoostActionInfo = GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(
                    strCategory,
                    strArrayServiceName[i],
                    (ServiceStart)iArrayServiceStartType[i],
                    (ServiceState)iArrayServiceState[i],
                    bArrayWait[i]
                    );
                listGroupBoostActionInfoTemp.Add(groupBoostActionInfo);
            }

            bool bSuccess = true;
            listGroupBoostActionInfo = listGroupBoostActionInfoTemp;
            return bSuccess;
        }

        private static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bSuccess = false;
            // An entry is sent only when its Category equals strCategory by ordinary string
            // equality, so a difference in letter case leaves the slot at its defaults.
            if (_pIGroupBoostManager != null && listGroupBoostActionInfo.Count() > 0)
            {
                string[] strArrayServiceName = new string[listGroupBoostActionInfo.Count()];
                Int32[] iArrayServiceStartType = new Int32[listGroupBoostActionInfo.Count()];
                Int32[] iArrayServiceState = new Int32[listGroupBoostActionInfo.Count()];
                bool[] bArrayWait = new bool[listGroupBoostActionInfo.Count()];
                for (int i = 0; i < listGroupBoostActionInfo.Count(); i++)
                {
                    // The same slot rule as for priorities: entries of another type or category
                    // leave default values at their index.
                    if (listGroupBoostActionInfo[i].Type == GroupBoostActionInfoType.eCategory && listGroupBoostActionInfo[i].Category == strCategory)
                    {
                        strArrayServiceName[i] = listGroupBoostActionInfo[i].ServiceName;
                        iArrayServiceStartType[i] = (Int32)listGroupBoostActionInfo[i].ServiceStartType;
                        iArrayServiceState[i] = (Int32)listGroupBoostActionInfo[i].ServiceState;
                        bArrayWait[i] = listGroupBoostActionInfo[i].Wait;
                    }
                }

                _pIGroupBoostManager.SetBoostedGroupCategoryActionList(
                    strCategory,
                    strArrayServiceName,
                    iArrayServiceStartType,
                    iArrayServiceState,
                    bArrayWait
                    );
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// -1 marks unknown CPU and memory usage when the manager is missing.
        /// </summary>
        private static bool GetBoostedGroupActiveStastics(out Int32 iCPUUsage, out long lMemoryUsage)
        {
            bool bSuccess = false;
            iCPUUsage = -1;
            lMemoryUsage = -1;
            // The last two outputs of the service call are received and discarded.
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, out _, out _);
                bSuccess = true;
            }
            return bSuccess;
        }


        #endregion

        /// <summary>
        /// Reads the device map built during the last refresh. It returns null for unknown devices,
        /// or when the last refresh mapped nothing.
        /// </summary>
        internal static INetworkInfo GetNetworkInfoForDeviceID(Int32 iDeviceID)
        {
            INetworkInfo networkInfo = null;
            lock (_dictionaryDeviceIDToNetworkInfo)
            {
                // ContainsKey and the indexer both run under the lock, so a refresh cannot clear
                // the map between the check and the read.
                if (_dictionaryDeviceIDToNetworkInfo.ContainsKey(iDeviceID))
                {
                    networkInfo = _dictionaryDeviceIDToNetworkInfo[iDeviceID];
                }
            }
            return networkInfo;
        }

        /// <summary>
        /// Bits are tested from most to least specific: 11AD, 11AC, LTE, wireless, wired. Example:
        /// a value with both the wireless and wired bits gives the wireless text. A value with none
        /// of these bits gives the unknown-network text.
        /// </summary>
        internal static string GetNetworkInterfaceTypeString(NetworkInterfaceType networkInterfaceType)
        {
            // The unknown-network resource also serves as the fallback text for unrecognised
            // adapter types.
            string strNetworkType = Properties.Resource.strUnknownNetwork;
            if ((networkInterfaceType & _eNetworkInterfaceType11AD) != 0)
            {
                strNetworkType = Properties.Resource.strKillerNetworkType11AD;
            }
            else if ((networkInterfaceType & _eNetworkInterfaceType11AC) != 0)
            {
                strNetworkType = Properties.Resource.strKillerNetworkType11AC;
            }
            else if ((networkInterfaceType & _eNetworkInterfaceTypeLTE) != 0)
            {
                strNetworkType = Properties.Resource.strKillerNetworkTypeLTE;
            }
            else if ((networkInterfaceType & _eNetworkInterfaceTypeWireless) != 0)
            {
                strNetworkType = Properties.Resource.strKillerNetworkTypeWireless;
            }
            else
            {
                if ((networkInterfaceType & _eNetworkInterfaceTypeWired) != 0)
                {
                    strNetworkType = Properties.Resource.strKillerNetworkTypeWired;
                }
            }
            return strNetworkType;
        }

        /// <summary>
        /// Inverse of GetNetworkInterfaceTypeString for the five named types only. Any other
        /// string, including the multi-gig label, returns 0.
        /// </summary>
        internal static NetworkInterfaceType GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType)
        {
            // 0 carries none of the known bits, so passing it back to
            // GetNetworkInterfaceTypeString gives the unknown text.
            NetworkInterfaceType networkInterfaceType = 0;
            // The comparison is exact and is made against the resource strings, so input must
            // match the localised text of the current UI culture.
            if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkType11AD)
            {
                networkInterfaceType = _eNetworkInterfaceType11AD;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkType11AC)
            {
                networkInterfaceType = _eNetworkInterfaceType11AC;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeLTE)
            {
                networkInterfaceType = _eNetworkInterfaceTypeLTE;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeWireless)
            {
                networkInterfaceType = _eNetworkInterfaceTypeWireless;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeWired)
            {
                networkInterfaceType = _eNetworkInterfaceTypeWired;
            }
            return networkInterfaceType;
        }

        /// <summary>
        /// This is the retry pattern every internal wrapper repeats. A reconnect and retry happen
        /// only when the ping fails and ReConnectToService returns true. If the ping still
        /// succeeds, the exception is treated as a non-connection error and false is returned with
        /// no retry. The recursive call passes false, so the recursion stops after one extra
        /// attempt.
        /// </summary>
        internal static bool RefreshCachedData(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                // This calls the parameterless private overload, not this method. Overload
                // resolution picks it because no argument is given.
                bSuccess = RefreshCachedData();
            }
            catch
            {
                // ReConnectToService still runs when bRetryOnFailure is false. The flag stops only
                // the second attempt, not the reconnect.
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = RefreshCachedData(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// eDriverState is set to its default before the attempt, so a failure without a successful
        /// retry reports the default state.
        /// </summary>
        internal static bool GetDriverState(out ServiceState eDriverState, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            eDriverState = default(ServiceState);
            try
            {
                bSuccess = GetDriverState(out eDriverState);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        // Passing false selects this wrapper again rather than the shim, because
                        // only the wrapper takes the extra bool.
                        bSuccess = GetDriverState(out eDriverState, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// The shim fills a local list, and the out parameter is assigned once at the end, so the
        /// caller gets an empty list when every attempt fails.
        /// </summary>
        internal static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IWin32ServiceInfo> listWin32ServiceInfoTemp = new List<IWin32ServiceInfo>();
            try
            {
                bSuccess = GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfoTemp, false);
                    }
                }
            }
            listWin32ServiceInfo = listWin32ServiceInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// On failure the caller receives the empty list created before the first attempt, unless
        /// the retry replaces it.
        /// </summary>
        internal static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IAccessPointInfo> listAccessPointInfoTemp = new List<IAccessPointInfo>();
            try
            {
                bSuccess = GetAvailableAccessPointList(out listAccessPointInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetAvailableAccessPointList(out listAccessPointInfoTemp, false);
                    }
                }
            }
            listAccessPointInfo = listAccessPointInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry after a reconnect queries the new network manager for
        /// connected access points.
        /// </summary>
        internal static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IAccessPointInfoConnected> listAccessPointInfoConnectedTemp = new List<IAccessPointInfoConnected>();
            try
            {
                bSuccess = GetConnectedAccessPointDetailsList(out listAccessPointInfoConnectedTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetConnectedAccessPointDetailsList(out listAccessPointInfoConnectedTemp, false);
                    }
                }
            }
            listAccessPointInfoConnected = listAccessPointInfoConnectedTemp;
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. The retried shim again passes the same fixed true argument to
        /// the service.
        /// </summary>
        internal static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfoTemp = new List<IWifiNetworkInterfaceInfo>();
            try
            {
                bSuccess = GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfoTemp, false);
                    }
                }
            }
            listWifiNetworkInterfaceInfo = listWifiNetworkInterfaceInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// If a single GetCategoryRule call throws, the whole list is dropped and, when the ping
        /// fails, it is fetched again from the start.
        /// </summary>
        internal static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<ICategoryInfo> listCategoryInfoTemp = new List<ICategoryInfo>();
            try
            {
                bSuccess = GetCategoryList(out listCategoryInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetCategoryList(out listCategoryInfoTemp, false);
                    }
                }
            }
            listCategoryInfo = listCategoryInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// A retry sends the same four values again, to the new categories manager.
        /// </summary>
        internal static bool UpdateCategory(ICategoryInfo categoryInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = UpdateCategory(categoryInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = UpdateCategory(categoryInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// If the first call throws and a reconnect follows, the clear is issued again on the new
        /// connection.
        /// </summary>
        internal static bool ClearCategories(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearCategories();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearCategories(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// This is the only wrapper that post-processes its result. The list passes through the
        /// rate tracker before it reaches the caller.
        /// </summary>
        internal static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IProcessDomainInfo> listProcessDomainInfoTemp = new List<IProcessDomainInfo>();
            try
            {
                // The bool before the out parameter is bActive, which is forwarded unchanged. The
                // trailing optional bool is the retry flag.
                bSuccess = GetProcessDomainlist(bActive, out listProcessDomainInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetProcessDomainlist(bActive, out listProcessDomainInfoTemp, false);
                    }
                }
            }
            // The rate tracker runs even when both attempts failed. In that case it receives the
            // empty list.
            listProcessDomainInfo = _processDomainRateTracking.ProcessForRate(listProcessDomainInfoTemp);
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. An empty list together with false means both attempts failed
        /// or were skipped.
        /// </summary>
        internal static bool GetRecentDomainList(out List<string> listDomains, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<string> listDomainsTemp = new List<string>();
            try
            {
                bSuccess = GetRecentDomainList(out listDomainsTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetRecentDomainList(out listDomainsTemp, false);
                    }
                }
            }
            listDomains = listDomainsTemp;
            return bSuccess;
        }

        /// <summary>
        /// A retry rebuilds the regex from the name again and resends the whole rule.
        /// </summary>
        internal static bool UpdateRule(IProcessDomainInfo processDomainInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = UpdateRule(processDomainInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = UpdateRule(processDomainInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for clearing process and domain rules.
        /// </summary>
        internal static bool ClearProcessDomainRules(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearProcessDomainRules();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearProcessDomainRules(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for clearing configuration data.
        /// </summary>
        internal static bool ClearConfigurationData(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearConfigurationData();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearConfigurationData(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// A retry reads the routing type again on the new connection, so it clears whichever
        /// routing manager is now reported.
        /// </summary>
        internal static bool ClearMultiInterfaceRoutingTypeData(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearMultiInterfaceRoutingTypeData();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearMultiInterfaceRoutingTypeData(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for clearing the service-side network lists.
        /// </summary>
        internal static bool ClearNetworkInfoAndInterfaceLists(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearNetworkInfoAndInterfaceLists();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearNetworkInfoAndInterfaceLists(false);
                    }
                }
            }
            return bSuccess;
        }

        internal static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            // listNetworkInfo is passed straight to the shim. When RefreshCachedData supplies the
            // cached field, the shim fills that field directly.
            listNetworkInfo = new List<INetworkInfo>();
            try
            {
                // This call has no bRetryOnFailure argument, so it binds to the private shim, not
                // to this wrapper.
                bSuccess = GetNetworkInfoList(out listNetworkInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetNetworkInfoList(out listNetworkInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        internal static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();
            try
            {
                // During a refresh this wrapper supplies the first adapter fetch. The second fetch
                // binds to the shim and bypasses this retry.
                bSuccess = GetNetworkInterfaceList(out listNetworkInterfaceInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetNetworkInterfaceList(out listNetworkInterfaceInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// networkInterfaceInfoDetailed stays null unless a shim call completes, so callers can
        /// test it as well as the result.
        /// </summary>
        internal static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            networkInterfaceInfoDetailed = null;
            try
            {
                bSuccess = GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry sends the same network's limits again.
        /// </summary>
        internal static bool SetNetworkInfoLimits(INetworkInfo networkInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetNetworkInfoLimits(networkInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetNetworkInfoLimits(networkInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// -1 on failure matches the meaning of no limit used by GetCurrentUploadDownloadLimits.
        /// </summary>
        internal static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            lBandwidthUp = -1;
            lBandwidthDown = -1;
            try
            {
                bSuccess = GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// 0 is left in iPollInterval when every attempt fails.
        /// </summary>
        internal static bool GetPollInterval(out Int32 iPollInterval, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            iPollInterval = 0;
            try
            {
                bSuccess = GetPollInterval(out iPollInterval);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetPollInterval(out iPollInterval, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// An empty string is left in strHelpBasePath when every attempt fails.
        /// </summary>
        internal static bool GetHelpBasePath(out string strHelpBasePath, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            strHelpBasePath = "";
            try
            {
                bSuccess = GetHelpBasePath(out strHelpBasePath);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetHelpBasePath(out strHelpBasePath, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// The out string argument selects the string shim. The four typed wrappers differ only in
        /// the type of their out parameter.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out string strValue, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            strValue = "";
            try
            {
                bSuccess = GetConfigurationAttribute(strAttribute, out strValue);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetConfigurationAttribute(strAttribute, out strValue, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the raw object. A missing attribute gives false and null without any exception
        /// or retry.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out object oValue, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            oValue = null;
            try
            {
                bSuccess = GetConfigurationAttribute(strAttribute, out oValue);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetConfigurationAttribute(strAttribute, out oValue, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Conversion failures are handled inside the shim and return false without a retry. Only
        /// exceptions from the COM call reach this catch.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out bool bValue, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bValue = false;
            try
            {
                bSuccess = GetConfigurationAttribute(strAttribute, out bValue);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetConfigurationAttribute(strAttribute, out bValue, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// As with the bool wrapper, a value that cannot be converted returns false here without a
        /// reconnect.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out Int32 iValue, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            iValue = 0;
            try
            {
                bSuccess = GetConfigurationAttribute(strAttribute, out iValue);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetConfigurationAttribute(strAttribute, out iValue, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// A retry sends the same object again on the new connection.
        /// </summary>
        internal static bool SetConfigurationAttribute(string strAttribute, object oValue, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetConfigurationAttribute(strAttribute, oValue);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetConfigurationAttribute(strAttribute, oValue, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. False is left in the out parameter when every attempt fails.
        /// </summary>
        internal static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bBandwidthControlEnabled = false;
            try
            {
                bSuccess = GetBandwidthControlEnabled(out bBandwidthControlEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBandwidthControlEnabled(out bBandwidthControlEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for writing the bandwidth-control switch.
        /// </summary>
        internal static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetBandwidthControlEnabled(bBandwidthControlEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetBandwidthControlEnabled(bBandwidthControlEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for reading the activity-rules flag.
        /// </summary>
        internal static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bActivityRulesEnabled = false;
            try
            {
                bSuccess = GetActivityRulesEnabled(out bActivityRulesEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetActivityRulesEnabled(out bActivityRulesEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for writing the activity-rules flag.
        /// </summary>
        internal static bool SetActivityRulesEnabled(bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetActivityRulesEnabled(bActivityRulesEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetActivityRulesEnabled(bActivityRulesEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Disabled is left in the out parameter when every attempt fails.
        /// </summary>
        internal static bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            groupBoostEnabledState = GroupBoostState.GroupBoostState_Disabled;
            try
            {
                bSuccess = GetGroupBoostEnabledState(out groupBoostEnabledState);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetGroupBoostEnabledState(out groupBoostEnabledState, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. The enum is sent to the service as an integer.
        /// </summary>
        internal static bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetGroupBoostEnabledState(groupBoostEnabledState);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetGroupBoostEnabledState(groupBoostEnabledState, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. False is left in bRun when every attempt fails.
        /// </summary>
        internal static bool GetRunDriver(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bRun = false;
            try
            {
                bSuccess = GetRunDriver(out bRun);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetRunDriver(out bRun, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for writing the RunDriver flag.
        /// </summary>
        internal static bool SetRunDriver(bool bRun, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetRunDriver(bRun);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetRunDriver(bRun, false);
                    }
                }
            }
            return bSuccess;
        }


        /// <summary>
        /// Follows the same pattern for the dynamic bandwidth service flag.
        /// </summary>
        internal static bool GetRunDynamicBandwidthService(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bRun = false;
            try
            {
                bSuccess = GetRunDynamicBandwidthService(out bRun);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetRunDynamicBandwidthService(out bRun, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for writing the dynamic bandwidth service flag.
        /// </summary>
        internal static bool SetRunDynamicBandwidthService(bool bRun, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetRunDynamicBandwidthService(bRun);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetRunDynamicBandwidthService(bRun, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// None is left in the out parameter when every attempt fails.
        /// </summary>
        internal static bool GetRunSpeedTestOnNetworkConnect(out RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            eRunSpeedTestOnNetworkConnectType = RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectType_None;
            try
            {
                bSuccess = GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. The enum is sent as an integer.
        /// </summary>
        internal static bool SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// A retried cancel goes to the speed-test manager of the new connection.
        /// </summary>
        internal static bool CancelSpeedTest(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = CancelSpeedTest();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = CancelSpeedTest(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// strArrayDiagnosticsResults starts as an empty array, so a failed call yields zero
        /// results rather than null.
        /// </summary>
        internal static bool Diagnostics(
            Int32 iAction,
            Int32 iParameter1,
            Int32 iParameter2,
            string strParameter3,
            out string[] strArrayDiagnosticsResults,
            bool bRetryOnFailure = true
            )
        {
            bool bSuccess = false;
            strArrayDiagnosticsResults = new string[0];
            try
            {
                bSuccess = Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for reading the multi-interface flag.
        /// </summary>
        internal static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bMultiInterfaceEnabled = false;
            try
            {
                bSuccess = GetMultiInterfaceEnabled(out bMultiInterfaceEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetMultiInterfaceEnabled(out bMultiInterfaceEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for writing the multi-interface flag.
        /// </summary>
        internal static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetMultiInterfaceEnabled(bMultiInterfaceEnabled);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetMultiInterfaceEnabled(bMultiInterfaceEnabled, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Unknown is left in the out parameter when every attempt fails.
        /// </summary>
        internal static bool GetMultiInterfaceRoutingManagerType(out Int32 iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            iMultiInterfaceRoutingManagerType = (Int32)MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType_Unknown;
            try
            {
                bSuccess = GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Always returns false. The retry flag is ignored.
        /// </summary>
        internal static bool SetMultiInterfaceRoutingManagerType(Int32 iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            return false;
        }

        /// <summary>
        /// An empty list together with false covers a missing manager, an empty reply and an
        /// exception alike.
        /// </summary>
        internal static bool GetMultiInterfacePriorityRouting(out List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();
            bool bSuccess = false;
            try
            {
                bSuccess = GetMultiInterfacePriorityRouting(out listMultiInterfacePriority);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetMultiInterfacePriorityRouting(out listMultiInterfacePriority, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// A gap in the priority numbers makes the shim throw KeyNotFoundException. If the service
        /// still answers the ping, this wrapper returns false without reconnecting.
        /// </summary>
        internal static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetMultiInterfacePriorityRouting(listMultiInterfacePriority);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetMultiInterfacePriorityRouting(listMultiInterfacePriority, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns an empty list and false for routing type 1, since type order exists only on type
        /// 2.
        /// </summary>
        internal static bool GetMultiInterfaceTypeOrder(out List<NetworkInterfaceType> listNetworkInterfaceType, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            listNetworkInterfaceType = new List<NetworkInterfaceType>();
            try
            {
                bSuccess = GetMultiInterfaceTypeOrder(out listNetworkInterfaceType);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetMultiInterfaceTypeOrder(out listNetworkInterfaceType, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A null or empty list returns false without an exception.
        /// </summary>
        internal static bool SetMultiInterfaceTypeOrder(List<NetworkInterfaceType> listNetworkInterfaceType, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetMultiInterfaceTypeOrder(listNetworkInterfaceType);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetMultiInterfaceTypeOrder(listNetworkInterfaceType, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// 0 is left in the out parameter for type 1, for Unknown and when every attempt fails.
        /// </summary>
        internal static bool GetMultiInterfaceSignalStrengthMinimum(out Int32 iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            iSignalStrengthMinimum = 0;
            try
            {
                bSuccess = GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. Type 1 returns false without touching the service.
        /// </summary>
        internal static bool SetMultiInterfaceSignalStrengthMinimum(Int32 iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for clearing the triggered rules.
        /// </summary>
        internal static bool ClearPriorityConnectionCountTriggeredRules(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearPriorityConnectionCountTriggeredRules();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearPriorityConnectionCountTriggeredRules(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the rules list, or an empty list when every attempt fails.
        /// </summary>
        internal static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredTempInfo = new List<IPriorityConnectionCountTriggeredInfo>();
            try
            {
                bSuccess = GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredTempInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredTempInfo, false);
                    }
                }
            }
            listPriorityConnectionCountTriggeredInfo = listPriorityConnectionCountTriggeredTempInfo;
            return bSuccess;
        }

        /// <summary>
        /// A null info object throws in the shim, and the ping check then decides whether a
        /// reconnect is tried.
        /// </summary>
        internal static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IServiceActionInfo> listServiceActionTempInfo = new List<IServiceActionInfo>();
            try
            {
                bSuccess = GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionTempInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionTempInfo, false);
                    }
                }
            }
            listServiceActionInfo = listServiceActionTempInfo;
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry rebuilds the three arrays from the same list.
        /// </summary>
        internal static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for removing one triggered rule.
        /// </summary>
        internal static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for clearing boosted groups.
        /// </summary>
        internal static bool ClearBoostedGroups(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = ClearBoostedGroups();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = ClearBoostedGroups(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// An empty list together with false means every attempt failed or the manager was missing.
        /// </summary>
        internal static bool GetBoostedGroupPriorityList(out List<Int32> listGroupBoostPriroities, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<Int32> listGroupBoostPriroitiesTemp = new List<Int32>();
            try
            {
                bSuccess = GetBoostedGroupPriorityList(out listGroupBoostPriroitiesTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBoostedGroupPriorityList(out listGroupBoostPriroitiesTemp, false);
                    }
                }
            }
            listGroupBoostPriroities = listGroupBoostPriroitiesTemp;
            return bSuccess;
        }

        /// <summary>
        /// When the group boost manager is null, the shim throws. If the root manager still answers
        /// the ping, this returns false without a reconnect.
        /// </summary>
        internal static bool GetBoostedGroupPriorityActionList(Int32 iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTemp = new List<IGroupBoostActionInfo>();
            try
            {
                bSuccess = GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfoTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfoTemp, false);
                    }
                }
            }
            listGroupBoostActionInfo = listGroupBoostActionInfoTemp;
            return bSuccess;
        }

        /// <summary>
        /// A null list throws in the shim, and the same ping check decides whether a reconnect is
        /// tried.
        /// </summary>
        internal static bool SetBoostedGroupPriorityActionList(Int32 iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern for the category list.
        /// </summary>
        internal static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<string> listGroupBoostCategoriesTemp = new List<string>();
            try
            {
                bSuccess = GetBoostedGroupCategoryList(out listGroupBoostCategoriesTemp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBoostedGroupCategoryList(out listGroupBoostCategoriesTemp, false);
                    }
                }
            }
            listGroupBoostCategories = listGroupBoostCategoriesTemp;
            return bSuccess;
        }

        /// <summary>
        /// Like the priority action list, this wrapper turns a null group boost manager into false
        /// via the caught exception.
        /// </summary>
        internal static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            List<IGroupBoostActionInfo> listGroupBoostActionTempInfo = new List<IGroupBoostActionInfo>();
            try
            {
                bSuccess = GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionTempInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionTempInfo, false);
                    }
                }
            }
            listGroupBoostActionInfo = listGroupBoostActionTempInfo;
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry rebuilds the arrays for the same category.
        /// </summary>
        internal static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// -1 is left in both outputs when every attempt fails.
        /// </summary>
        internal static bool GetBoostedGroupActiveStastics(out Int32 iCPUUsage, out long lMemoryUsage, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            iCPUUsage = -1;
            lMemoryUsage = -1;
            try
            {
                bSuccess = GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// The five strings stay empty when every attempt fails.
        /// </summary>
        internal static bool GetSpeedTestServerDetails(Int32 iServerIndex, out string strTargetHostName,
            out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";
            try
            {
                bSuccess = GetSpeedTestServerDetails(
                    iServerIndex, out strTargetHostName,
                    out strHostedBy, out strServerLocation,
                    out strDistance, out strLatency);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetSpeedTestServerDetails(
                            iServerIndex, out strTargetHostName,
                            out strHostedBy, out strServerLocation,
                            out strDistance, out strLatency,
                            false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// 0 is left in lBandwidthDown when every attempt fails. A retry runs the whole download
        /// test again.
        /// </summary>
        internal static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            lBandwidthDown = 0;
            try
            {
                bSuccess = RunDownloadSpeedTest(networkInfo, out lBandwidthDown);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = RunDownloadSpeedTest(networkInfo, out lBandwidthDown, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// 0 is left in lBandwidthUp when every attempt fails. A retry runs the whole upload test
        /// again.
        /// </summary>
        internal static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            lBandwidthUp = 0;
            try
            {
                bSuccess = RunUploadSpeedTest(networkInfo, out lBandwidthUp);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = RunUploadSpeedTest(networkInfo, out lBandwidthUp, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// False is left in bRunning when every attempt fails, which matches the not-running value.
        /// </summary>
        internal static bool IsSpeedTestRunning(out bool bRunning, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            bRunning = false;
            try
            {
                bSuccess = IsSpeedTestRunning(out bRunning);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = IsSpeedTestRunning(out bRunning, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// An empty string is left in strProfile when every attempt fails.
        /// </summary>
        internal static bool GetCurrentProfile(out string strProfile, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            strProfile = "";
            try
            {
                bSuccess = GetCurrentProfile(out strProfile);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = GetCurrentProfile(out strProfile, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry sets the same profile name on the new connection.
        /// </summary>
        internal static bool SetCurrentProfile(string strProfile, bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = SetCurrentProfile(strProfile);
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = SetCurrentProfile(strProfile, false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Follows the same pattern. A retry requests the download again.
        /// </summary>
        internal static bool DownloadDataFiles(bool bRetryOnFailure = true)
        {
            bool bSuccess = false;
            try
            {
                bSuccess = DownloadDataFiles();
            }
            catch
            {
                if (!PingService() && ServiceConnection.ReConnectToService())
                {
                    if (bRetryOnFailure)
                    {
                        bSuccess = DownloadDataFiles(false);
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Each getter returns a copy of the cached list, taken under the lock that the refresh
        /// holds while it rebuilds that list, so callers can enumerate it while a refresh replaces
        /// the cache.
        /// </summary>
        internal static List<INetworkInfo> GetNetworkInfoList()
        {
            lock (ServiceConnection._lock)
            {
                // ToList copies the list, not its items. The returned entries are the same objects
                // the cache holds.
                return _listNetworkInfo.ToList();
            }
        }

        internal static List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList()
        {
            lock (ServiceConnection._lock)
            {
                // Returns a copy under the same lock that the refresh holds while it assigns the
                // cached adapter list.
                return _listNetworkInterfaceInfo.ToList();
            }
        }

        internal static List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList()
        {
            lock (_listNetworkInfoCurrentlyConnected)
            {
                // Copies under the connected list's own lock, which the refresh holds while it
                // clears and refills the list.
                return _listNetworkInfoCurrentlyConnected.ToList();
            }
        }

        internal static List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList()
        {
            lock (_listNetworkInterfaceInfoCurrentlyConnected)
            {
                // Copies the adapters whose DeviceID is not -1, as of the last refresh.
                return _listNetworkInterfaceInfoCurrentlyConnected.ToList();
            }
        }
        /// <summary>
        /// Returns -1 and false when the device has no mapped network.
        /// </summary>
        internal static bool GetGatewayIDFromDeviceID(Int32 iDeviceID, out Int32 iGatewayID)
        {
            // Example: if the last refresh mapped device 3 to a network with gateway 7, this
            // returns true and 7.
            bool bSuccess = false;
            iGatewayID = -1;
            INetworkInfo networkInfo = GetNetworkInfoForDeviceID(iDeviceID);
            if (networkInfo != null)
            {
                iGatewayID = networkInfo.GatewayID;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// A per-network limit of -1 means none is set, so the cached default is used instead. This
        /// always returns true. For a null network both limits stay -1.
        /// </summary>
        internal static bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit)
        {
            // Example: BandwidthUp -1 with a cached default of 5000 gives an upload limit of 5000,
            // while a BandwidthDown of 2000 is returned as it is. After Initialize and before any
            // refresh, the defaults are -1.
            lUploadLimit = -1;
            lDownloadLimit = -1;
            bool bSuccess = true;
            if (networkInfo != null)
            {
                if (networkInfo.BandwidthUp == -1)
                {
                    lUploadLimit = _lDefaultBandwidthUpLimit;
                }
                else
                {
                    lUploadLimit = networkInfo.BandwidthUp;
                }
                if (networkInfo.BandwidthDown == -1)
                {
                    lDownloadLimit = _lDefaultBandwidthDownLimit;
                }
                else
                {
                    lDownloadLimit = networkInfo.BandwidthDown;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Looks up the network using the entry's ID as a device ID, takes that network's effective
        /// limits and scales the current rates into percentages.
        /// </summary>
        internal static bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out Int32 iCurrentPercentageBandwidthUsageUp, out Int32 iCurrentPercentageBandwidthUsageDown)
        {
            bool bSuccess = false;
            iCurrentPercentageBandwidthUsageUp = 0;
            iCurrentPercentageBandwidthUsageDown = 0;
            INetworkInfo networkInfo;
            // An ID of -1 means the entry has no device, so usage stays 0 and false is returned.
            if (processDomainInfo != null && processDomainInfo.ID != -1)
            {
                networkInfo = GetNetworkInfoForDeviceID(processDomainInfo.ID);
                if (networkInfo != null)
                {
                    long lUploadLimit = 0;
                    long lDownloadLimit = 0;
                    // GetCurrentUploadDownloadLimits returns true for a non-null network, so from
                    // here on success is reported even when both limits are unset.
                    bSuccess = GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit);
                    if (bSuccess)
                    {
                        // Usage is the current rate as a whole-number percentage of the limit.
                        // Example: a rate of 250 against a limit of 1000 gives 25. A limit of 0,
                        // or -1 for none, leaves the usage at 0.
                        if (lUploadLimit > 0)
                        {
                            // The fractional part is dropped. Example: a rate of 333 against a
                            // limit of 1000 gives 33. A rate above the limit gives more than 100,
                            // since the value is not capped.
                            iCurrentPercentageBandwidthUsageUp = (int)(((processDomainInfo.BandwidthUp.Rate * 100) / lUploadLimit));
                        }
                        if (lDownloadLimit > 0)
                        {
                            iCurrentPercentageBandwidthUsageDown = (int)((processDomainInfo.BandwidthDown.Rate * 100) / lDownloadLimit);
                        }
                    }
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Passes straight through to the tracker used by GetProcessDomainlist.
        /// </summary>
        internal static bool EnableRateTracking
        {
            get { return _processDomainRateTracking.EnableRateTracking; }
            set { _processDomainRateTracking.EnableRateTracking = value; }
        }
    }
}
