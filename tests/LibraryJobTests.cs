/*
 * Exercises each manager reached through IKillerNetworkService, one job per test, by calling the
 * public interface and checking results against the data the test service starts with. Most tests
 * use the shared Service from the base class. Some edit the service's backing data through State
 * and then call RefreshCachedData or wait for events so the change is seen. The connection test
 * builds its own service so it can watch the first connection event. The network and speed test
 * methods also run a second thread or rely on events raised from the service's own thread, and
 * they poll with bounded waits instead of sleeping a fixed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GroupBoostState = KillerNetworkServiceLib.GroupBoostState;
using NetworkInterfaceType = KillerNetworkServiceLib.NetworkInterfaceType;
using RunSpeedTestOnNetworkConnectType = KillerNetworkServiceLib.RunSpeedTestOnNetworkConnectType;
using ServiceStart = KillerNetworkServiceLib.ServiceStart;
using ServiceState = KillerNetworkServiceLib.ServiceState;
using WifiInterfaceState = KillerNetworkServiceLib.WifiInterfaceState;
using WirelessLinkMode = KillerNetworkServiceLib.WirelessLinkMode;
using KillerService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test per job of the library, each through IKillerNetworkService against the stand-in service.
    /// </summary>
    public class LibraryJobTests : ServiceTest
    {
        [Fact]
        public void ConnectsReportsTheVersionAndShutsDown()
        {
            // A fresh service is created here instead of using the shared one, so its connection
            // handler can be attached before Initialize and catch the very first state change.
            IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
            List<bool> listStates = new List<bool>();
            // The handler must be attached before Initialize. Otherwise the connect event fires
            // unobserved, and the later assertion that listStates holds exactly one true would
            // fail.
            service.ServiceConnectionChangedState += (s, e) => listStates.Add(e.Connected);
            Assert.True(service.Initialize());
            Assert.True(service.ServiceConnected());
            Assert.False(service.ServiceVersionMismatch());
            int iMajor, iMinor;
            Assert.True(service.GetVersion(out iMajor, out iMinor));
            // The service reports version 1.4, and ServiceVersionMismatch above is expected to be
            // false for it.
            Assert.Equal(new[] { 1, 4 }, new[] { iMajor, iMinor });
            // Only the connect event is checked. Shutdown comes after this assertion, so any
            // disconnect event it raises is not part of the expected list.
            Assert.Equal(new[] { true }, listStates);
            service.Shutdown();
            Assert.False(service.ServiceConnected());
        }

        [Fact]
        public void ConfigurationAttributesAndSwitchesAreSetAndRead()
        {
            // Attributes are stored with their type: a bool, an int and a string each read back
            // through the matching out overload.
            IConfigurationManager configurationManager = Service.ConfigurationManager;
            Assert.True(configurationManager.SetConfigurationAttribute("Flag", true));
            Assert.True(configurationManager.SetConfigurationAttribute("Count", 7));
            Assert.True(configurationManager.SetConfigurationAttribute("Text", "abc"));
            bool bValue; int iValue; string strValue; object oValue;
            Assert.True(configurationManager.GetConfigurationAttribute("Flag", out bValue) && bValue);
            Assert.True(configurationManager.GetConfigurationAttribute("Count", out iValue));
            Assert.Equal(7, iValue);
            Assert.True(configurationManager.GetConfigurationAttribute("Text", out strValue));
            Assert.Equal("abc", strValue);
            // Reading an int attribute through the object overload returns a boxed 7, which
            // Assert.Equal compares by value. An unknown name makes the getter return false
            // instead of throwing.
            Assert.True(configurationManager.GetConfigurationAttribute("Count", out oValue));
            Assert.Equal(7, oValue);
            Assert.False(configurationManager.GetConfigurationAttribute("Missing", out oValue));

            int iPollInterval; string strHelpBasePath; bool bRun; RunSpeedTestOnNetworkConnectType eRunSpeedTest;
            Assert.True(configurationManager.GetPollInterval(out iPollInterval));
            // 1000 and the help path are the values the service starts with. The test only reads
            // them and does not change them.
            Assert.Equal(1000, iPollInterval);
            Assert.True(configurationManager.GetHelpBasePath(out strHelpBasePath));
            Assert.Equal("/usr/share/doc/killer", strHelpBasePath);
            Assert.True(configurationManager.SetBandwidthControlEnabled(false));
            Assert.True(configurationManager.GetBandwidthControlEnabled(out bRun));
            Assert.False(bRun);
            Assert.True(configurationManager.SetRunDriver(false));
            Assert.True(configurationManager.GetRunDriver(out bRun));
            Assert.False(bRun);
            Assert.True(configurationManager.SetRunDynamicBandwidthService(false));
            Assert.True(configurationManager.GetRunDynamicBandwidthService(out bRun));
            Assert.False(bRun);
            Assert.True(configurationManager.SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectType_Always));
            Assert.True(configurationManager.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTest));
            Assert.Equal(RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectType_Always, eRunSpeedTest);

            // ClearConfigurationData drops the custom attributes set above, so reading "Text"
            // afterwards fails.
            Assert.True(configurationManager.ClearConfigurationData());
            Assert.False(configurationManager.GetConfigurationAttribute("Text", out strValue));
            // After the network and interface lists are cleared, RefreshCachedData must run before
            // GetNetworkInfoList reflects it, which is why the refresh comes before the empty
            // check.
            Assert.True(configurationManager.ClearNetworkInfoAndInterfaceLists());
            Service.NetworkManager.RefreshCachedData();
            Assert.Empty(Service.NetworkManager.GetNetworkInfoList());
        }

        [Fact]
        public void SettingsAreReadCachedOrUncachedAndStored()
        {
            // GetSettings(true) returns a snapshot, while GetSettings(false) returns an instance
            // whose property setters write straight back to the service.
            IKillerSettings settingsCached = Service.SettingsManager.GetSettings(true);
            IKillerSettings settingsUncached = Service.SettingsManager.GetSettings(false);
            // 3 is the starting sort column. The browser list is a single comma-separated string,
            // not a collection.
            Assert.Equal(3, settingsUncached.SortColumnNumber);
            Assert.Equal("chrome.exe,iexplore.exe,microsoftedge.exe,microsoftedgecp.exe,firefox.exe,safari.exe,opera.exe", settingsCached.BrowserProcessesList);

            // Setting values on the uncached instance is enough to store them: a new uncached read
            // sees 6, and even a new cached read sees DomainNoRulePinned.
            settingsUncached.SortColumnNumber = 6;
            settingsUncached.DomainNoRulePinned = true;
            Assert.Equal(6, Service.SettingsManager.GetSettings(false).SortColumnNumber);
            Assert.True(Service.SettingsManager.GetSettings(true).DomainNoRulePinned);
            // A cached instance keeps what it read when it was made.
            Assert.Equal(3, settingsCached.SortColumnNumber);

            // Per-network counters start at 0. Setting "Home" to 2 through the cached instance
            // still stores it, while "Cafe", never set, stays at 0.
            Assert.Equal(0, settingsCached.GetNumberTimesDisplayedUserNeedsBandwidthValues("Home"));
            settingsCached.SetNumberTimesDisplayedUserNeedsBandwidthValues("Home", 2);
            Assert.Equal(2, Service.SettingsManager.GetSettings(false).GetNumberTimesDisplayedUserNeedsBandwidthValues("Home"));
            Assert.Equal(0, Service.SettingsManager.GetSettings(false).GetNumberTimesDisplayedUserNeedsBandwidthValues("Cafe"));
        }

        [Fact]
        public void CategoriesAreListedUpdatedAndCleared()
        {
            // GetCategoryList fills a list passed by ref, so starting from null is allowed, and
            // the same variable is reused for later reads.
            List<ICategoryInfo> listCategoryInfo = null;
            Assert.True(Service.CategoriesManager.GetCategoryList(ref listCategoryInfo));
            Assert.Equal(new[] { "Default", "Games", "Browsing" }, listCategoryInfo.Select(c => c.Name));
            // Index 1 is "Games", the one starting category expected to be pinned.
            Assert.True(listCategoryInfo[1].Pinned);

            // UpdateCategory also adds a category that was not listed before, as "Video" is here.
            // It is found afterwards by name with Priority 2.
            ICategoryInfo categoryInfo = CategoryInfoFactory.CreateCategoryInfo("Video");
            categoryInfo.Priority = 2;
            Assert.True(Service.CategoriesManager.UpdateCategory(categoryInfo));
            Assert.True(Service.CategoriesManager.GetCategoryList(ref listCategoryInfo));
            Assert.Equal(2, listCategoryInfo.Single(c => c.Name == "Video").Priority);

            // ClearCategories removes every category, including the starting three, so the next
            // listing is empty rather than failing.
            Assert.True(Service.CategoriesManager.ClearCategories());
            Assert.True(Service.CategoriesManager.GetCategoryList(ref listCategoryInfo));
            Assert.Empty(listCategoryInfo);
        }

        [Fact]
        public void ProcessAndDomainRulesAreListedMeasuredUpdatedAndCleared()
        {
            List<IProcessDomainInfo> listProcessDomainInfo = null;
            // The list is read twice with a 500 ms pause between the reads. The measured download
            // rate of game.exe is expected only after this interval.
            Assert.True(Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo));
            Thread.Sleep(500);
            Assert.True(Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo));
            Assert.Equal(new[] { "game.exe", "browser.exe", "video.example" }, listProcessDomainInfo.Select(p => p.Name));
            IProcessDomainInfo game = listProcessDomainInfo[0];
            Assert.Equal(ProcessDomainType.eProcess, game.Type);
            Assert.Equal(ProcessDomainType.eDomain, listProcessDomainInfo[2].Type);
            Assert.Equal(1, game.Priority);
            // The rate should be near 3000000; the range allows 10% either way for timing.
            Assert.InRange(game.BandwidthDown.Rate, 2700000, 3300000);

            // The connected network limits download to 6250000 B/s: 3000000 is 48%.
            int iUp, iDown;
            Assert.True(Service.RulesManager.GetCurrentPercentageBandwidthUsage(game, out iUp, out iDown));
            // Worked: 3000000 / 6250000 is 48%. The accepted 43 to 53 covers the rate range, since
            // 2700000 gives 43.2% and 3300000 gives 52.8%.
            Assert.InRange(iDown, 43, 53);
            // With a limit of zero, or none (-1 with no default either), there is no percentage.
            State.Reload();
            State.Find("Networks", "Home").SetAttributeValue("BandwidthDown", 0);
            State.Find("Networks", "Home").SetAttributeValue("BandwidthUp", -1);
            State.Set("DefaultBandwidthUp", -1);
            Service.NetworkManager.RefreshCachedData();
            Assert.True(Service.RulesManager.GetCurrentPercentageBandwidthUsage(game, out iUp, out iDown));
            // Both percentages come out as 0 and the call still returns true, so a missing or zero
            // limit is not treated as an error.
            Assert.Equal(new[] { 0, 0 }, new[] { iUp, iDown });

            List<string> listDomains;
            Assert.True(Service.RulesManager.GetRecentDomainList(out listDomains));
            // Only "video.example", the one domain among the listed entries, appears as a recent
            // domain.
            Assert.Equal(new[] { "video.example" }, listDomains);

            game.Priority = 4;
            game.Pinned = true;
            // UpdateRule stores priority and pinned state taken from the object returned by the
            // listing, then the changes are checked on a fresh read.
            Assert.True(Service.RulesManager.UpdateRule(game));
            Assert.True(Service.RulesManager.GetProcessDomainlist(false, ref listProcessDomainInfo));
            Assert.Equal(4, listProcessDomainInfo.Single(p => p.Name == "game.exe").Priority);
            Assert.True(listProcessDomainInfo.Single(p => p.Name == "game.exe").Pinned);
            // Listing with false also returns "updater.exe", which is not among the three names
            // returned when listing with true.
            Assert.Contains(listProcessDomainInfo, p => p.Name == "updater.exe");

            Assert.True(Service.RulesManager.ClearProcessDomainRules());
            Assert.True(Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo));
            // After ClearProcessDomainRules the entries are still listed, but every one has
            // priority -1, meaning no rule is set.
            Assert.All(listProcessDomainInfo, p => Assert.Equal(-1, p.Priority));
        }

        [Fact]
        public void NetworksAndAdaptersAreListedAndTheirEventsRelayed()
        {
            INetworkManager networkManager = Service.NetworkManager;
            Assert.True(networkManager.RefreshCachedData());
            // "Unknown" is listed beside "Home", but only "Home" is among the currently connected
            // networks.
            Assert.Equal(new[] { "Home", "Unknown" }, networkManager.GetNetworkInfoList().Select(n => n.DisplayName));
            INetworkInfo home = networkManager.GetCurrentlyConnectedNetworkInfoList().Single();
            Assert.Equal("Home", home.Name);
            Assert.Equal(2, networkManager.GetNetworkInterfaceInfoList().Count);
            Assert.Equal(2, networkManager.GetCurrentlyConnectedNetworkInterfaceInfoList().Count);

            INetworkInterfaceInfoDetailed detailed;
            Assert.True(networkManager.GetNetworkInterfaceDetails("AA:00:00:00:00:02", out detailed));
            Assert.Equal("Wireless", detailed.DisplayNetworkInterfaceType);
            Assert.True(detailed.IsWireless());
            Assert.Equal(WirelessLinkMode.WirelessLinkMode_11ac, detailed.WirelessLinkMode);
            // An unknown MAC address makes GetNetworkInterfaceDetails return false instead of
            // throwing.
            Assert.False(networkManager.GetNetworkInterfaceDetails("no such adapter", out detailed));

            long lUp = 0, lDown = 0;
            // The default limit is 12500000 for download, while the "Home" network's own limit of
            // 6250000 is what GetCurrentUploadDownloadLimits returns for it.
            Assert.True(networkManager.GetDefaultNetworkInterfaceLimits(out lUp, out lDown));
            Assert.Equal(12500000, lDown);
            Assert.True(networkManager.GetCurrentUploadDownloadLimits(home, ref lUp, ref lDown));
            Assert.Equal(6250000, lDown);

            int iGatewayID;
            Assert.True(networkManager.GetGatewayIDFromDeviceID(10, out iGatewayID));
            Assert.Equal(1, iGatewayID);
            Assert.Equal("Home", networkManager.GetNetworkInfoForDeviceID(10).Name);
            // Device 10 maps to gateway 1 on "Home". An unknown device ID gives null, not an
            // exception.
            Assert.Null(networkManager.GetNetworkInfoForDeviceID(99));
            // With both the wireless and wired flags set, the type string comes out as "Wireless".
            Assert.Equal("Wireless", networkManager.GetNetworkInterfaceTypeString(NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS | NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED));
            Assert.Equal(NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED, networkManager.GetNetworkInterfaceTypeFromString("Wired"));

            List<IAccessPointInfo> listAccessPointInfo;
            Assert.True(networkManager.GetAvailableAccessPointList(out listAccessPointInfo));
            Assert.Equal("Cafe", listAccessPointInfo.Single().Name);
            // SsidLength is 4, the length of "Cafe".
            Assert.Equal(4, listAccessPointInfo[0].SsidLength);
            List<IAccessPointInfoConnected> listConnected;
            Assert.True(networkManager.GetConnectedAccessPointDetailsList(out listConnected));
            Assert.Empty(listConnected);
            List<IWifiNetworkInterfaceInfo> listWifi;
            Assert.True(networkManager.GetAvailableWifiNetworkInterfaceList(out listWifi));
            Assert.Equal(WifiInterfaceState.WifiInterfaceState_Disconnected, listWifi.Single().WifiInterfaceState);

            // The two events arrive from the service's own thread, after the cache was refreshed.
            List<string> listEvents = new List<string>();
            // The handlers run on the service's thread while the test thread polls, so each Add
            // takes a lock on the list.
            networkManager.NetworkInfoChanged += (s, e) => { lock (listEvents) listEvents.Add("changed " + e.MACAddress); };
            networkManager.NetworkInterfaceConnected += (s, e) => { lock (listEvents) listEvents.Add("connected " + e.MACAddress); };
            home.BandwidthDown = 1000000;
            // Changing the limit is expected to raise NetworkInfoChanged. The loop waits up to 100
            // × 50 ms, 5 seconds, for it before reading the new limit back.
            Assert.True(networkManager.SetNetworkInfoLimits(home));
            for (int i = 0; i < 100 && listEvents.Count < 1; i++) Thread.Sleep(50);
            Assert.Equal(1000000, networkManager.GetCurrentlyConnectedNetworkInfoList().Single().BandwidthDown);
            // The second adapter is marked connected in the saved data, and the test then makes a
            // service call before waiting for the interface-connected event.
            State.Reload();
            State.Find("Adapters", "AA:00:00:00:00:02").SetAttributeValue("Connected", true);
            State.Save();
            string strProfile;
            Service.ConfigurationFileManager.GetCurrentProfile(out strProfile);
            for (int i = 0; i < 100 && listEvents.Count < 2; i++) Thread.Sleep(50);
            // The event order is fixed: the limit change first, then the adapter connection, each
            // tagged with its MAC address.
            Assert.Equal(new[] { "changed 00:11:22:33:44:55", "connected AA:00:00:00:00:02" }, listEvents);
            Assert.True(networkManager.GetNetworkInterfaceInfoList().Single(n => n.MACAddress == "AA:00:00:00:00:02").Connected);
        }

        [Fact]
        public void DriverStateServicesAndDiagnosticsAreRead()
        {
            ServiceState eDriverState;
            Assert.True(Service.ServiceManager.GetDriverState(out eDriverState));
            Assert.Equal(ServiceState.ServiceState_Running, eDriverState);
            List<IWin32ServiceInfo> listWin32ServiceInfo;
            // Passing true limits the list to the one named service, while false returns both
            // services the test service knows.
            Assert.True(Service.ServiceManager.GetWin32ServiceList(true, out listWin32ServiceInfo));
            Assert.Equal("KillerNetworkService", listWin32ServiceInfo.Single().Name);
            Assert.True(Service.ServiceManager.GetWin32ServiceList(false, out listWin32ServiceInfo));
            Assert.Equal(2, listWin32ServiceInfo.Count);
            string[] strArrayResults;
            Assert.True(Service.ServiceManager.Diagnostics(1, 0, 0, "", out strArrayResults));
            // The diagnostic results are checked only for a line that starts with the first
            // adapter's MAC address and name.
            Assert.Contains(strArrayResults, s => s.StartsWith("AA:00:00:00:00:01 Ethernet Controller"));
        }

        [Fact]
        public void SpeedTestsRunAndCancel()
        {
            Service.NetworkManager.RefreshCachedData();
            INetworkInfo home = Service.NetworkManager.GetCurrentlyConnectedNetworkInfoList().Single();
            long lDown, lUp;
            Assert.True(Service.SpeedTestManager.RunDownloadSpeedTest(home, out lDown));
            Assert.Equal(25000000, lDown);
            Assert.True(Service.SpeedTestManager.RunUploadSpeedTest(home, out lUp));
            Assert.Equal(5000000, lUp);
            // Without a network the speed test returns false.
            Assert.False(Service.SpeedTestManager.RunDownloadSpeedTest(null, out lDown));

            // The test duration is raised to 5000 ms so a run is still going when it is cancelled.
            // bResult starts as true, so a false afterwards proves the cancelled run returned
            // false.
            State.Set("SpeedTestMilliseconds", 5000);
            bool bResult = true;
            Thread thread = new Thread(() => bResult = Service.SpeedTestManager.RunDownloadSpeedTest(home, out lDown));
            thread.Start();
            bool bRunning = false;
            // Polls up to 100 × 20 ms, 2 seconds, until IsSpeedTestRunning reports true, so the
            // cancel is sure to hit a running test.
            for (int i = 0; i < 100 && !bRunning; i++) { Thread.Sleep(20); Service.SpeedTestManager.IsSpeedTestRunning(out bRunning); }
            Assert.True(bRunning);
            Assert.True(Service.SpeedTestManager.CancelSpeedTest());
            // Join allows 2 seconds, well under the 5000 ms duration, so passing shows the cancel
            // ended the run early. IsSpeedTestRunning itself still succeeds and reports false
            // afterwards.
            Assert.True(thread.Join(2000));
            Assert.False(bResult);
            Assert.True(Service.SpeedTestManager.IsSpeedTestRunning(out bRunning));
            Assert.False(bRunning);

            string strHost, strHostedBy, strLocation, strDistance, strLatency;
            Assert.True(Service.SpeedTestManager.GetSpeedTestServerDetails(0, out strHost, out strHostedBy, out strLocation, out strDistance, out strLatency));
            Assert.Equal("speed.local", strHost);
            // Server index 0 exists, while index 5 is out of range and returns false.
            Assert.False(Service.SpeedTestManager.GetSpeedTestServerDetails(5, out strHost, out strHostedBy, out strLocation, out strDistance, out strLatency));
        }

        [Fact]
        public void ProfileIsSetAndDataFilesDownloaded()
        {
            string strProfile;
            Assert.True(Service.ConfigurationFileManager.GetCurrentProfile(out strProfile));
            Assert.Equal("Default", strProfile);
            Assert.True(Service.ConfigurationFileManager.SetCurrentProfile("Video"));
            Assert.True(Service.ConfigurationFileManager.GetCurrentProfile(out strProfile));
            Assert.Equal("Video", strProfile);
            Assert.True(Service.ConfigurationFileManager.DownloadDataFiles());
            // DownloadDataFiles is checked through the reloaded backing data, where the
            // DataFilesDownloaded value must no longer be "0".
            Assert.NotEqual("0", State.Reload().Element("DataFilesDownloaded").Value);
        }

        [Fact]
        public void MultiInterfaceRoutingIsSetAndCleared()
        {
            IMultiInterfaceManager multiInterfaceManager = Service.MultiInterfaceManager;
            bool bEnabled;
            Assert.True(multiInterfaceManager.SetMultiInterfaceEnabled(true));
            Assert.True(multiInterfaceManager.GetMultiInterfaceEnabled(out bEnabled) && bEnabled);
            int iType;
            Assert.True(multiInterfaceManager.GetMultiInterfaceRoutingManagerType(out iType));
            // The routing manager type is 2, and asking to set it to 1 returns false.
            Assert.Equal(2, iType);
            Assert.False(multiInterfaceManager.SetMultiInterfaceRoutingManagerType(1));

            List<IMultiInterfacePriority> listPriority = new List<IMultiInterfacePriority>
            {
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(1, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED, "AA:00:00:00:00:01"),
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(2, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS, "AA:00:00:00:00:02")
            };
            // The priority list is read back in the order it was set, checked by MAC address.
            Assert.True(multiInterfaceManager.SetMultiInterfacePriorityRouting(listPriority));
            Assert.True(multiInterfaceManager.GetMultiInterfacePriorityRouting(out listPriority));
            Assert.Equal(new[] { "AA:00:00:00:00:01", "AA:00:00:00:00:02" }, listPriority.Select(p => p.MACAddress));

            List<NetworkInterfaceType> listTypes = new List<NetworkInterfaceType> { NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED };
            Assert.True(multiInterfaceManager.SetMultiInterfaceTypeOrder(listTypes));
            Assert.True(multiInterfaceManager.GetMultiInterfaceTypeOrder(out listTypes));
            // The type order comes back with wireless first, as given.
            Assert.Equal(NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS, listTypes[0]);
            int iMinimum;
            Assert.True(multiInterfaceManager.SetMultiInterfaceSignalStrengthMinimum(40));
            Assert.True(multiInterfaceManager.GetMultiInterfaceSignalStrengthMinimum(out iMinimum));
            Assert.Equal(40, iMinimum);

            // After the routing data is cleared, the priority and type-order getters return false
            // rather than an empty list.
            Assert.True(multiInterfaceManager.ClearMultiInterfaceRoutingTypeData());
            Assert.False(multiInterfaceManager.GetMultiInterfacePriorityRouting(out listPriority));
            Assert.False(multiInterfaceManager.GetMultiInterfaceTypeOrder(out listTypes));
        }

        [Fact]
        public void ActivityRulesAreSetRemovedAndCleared()
        {
            IActivityManager activityManager = Service.ActivityManager;
            bool bEnabled;
            Assert.True(activityManager.SetActivityRulesEnabled(true));
            Assert.True(activityManager.GetActivityRulesEnabled(out bEnabled) && bEnabled);

            // The trigger built here is also the key for
            // RemovePriorityConnectionCountTriggeredRule below, so the same object removes the
            // rule it set.
            IPriorityConnectionCountTriggeredInfo trigger = PriorityConnectionCountTriggeredInfoFactory.CreatePriorityConnectionCountTriggeredInfo(1, 1, 0);
            List<IServiceActionInfo> listActions = new List<IServiceActionInfo> { ServiceActionInfoFactory.CreateServiceActionInfo("Spooler", ServiceState.ServiceState_Stopped, true) };
            Assert.True(activityManager.SetPriorityConnectionCountTriggeredRule(trigger, listActions));
            List<IPriorityConnectionCountTriggeredInfo> listTriggers;
            Assert.True(activityManager.GetPriorityConnectionCountTriggeredRuleList(out listTriggers));
            Assert.Equal(1, listTriggers.Single().CurrentPortCount);
            // The actions are looked up by the trigger returned from the list, and the service's
            // name and Wait flag survive the round trip.
            Assert.True(activityManager.GetPriorityConnectionCountTriggeredRule(listTriggers[0], out listActions));
            Assert.Equal("Spooler", listActions.Single().Name);
            Assert.True(listActions[0].Wait);

            Assert.True(activityManager.RemovePriorityConnectionCountTriggeredRule(trigger));
            Assert.True(activityManager.GetPriorityConnectionCountTriggeredRuleList(out listTriggers));
            Assert.Empty(listTriggers);
            // The action list just read back is stored again, so
            // ClearPriorityConnectionCountTriggeredRules has a rule to remove before the list is
            // checked empty.
            Assert.True(activityManager.SetPriorityConnectionCountTriggeredRule(trigger, listActions));
            Assert.True(activityManager.ClearPriorityConnectionCountTriggeredRules());
            Assert.True(activityManager.GetPriorityConnectionCountTriggeredRuleList(out listTriggers));
            Assert.Empty(listTriggers);
        }

        [Fact]
        public void GroupBoostActionsAreSetByPriorityAndCategory()
        {
            IGroupBoostManager groupBoostManager = Service.GroupBoostManager;
            GroupBoostState eState;
            Assert.True(groupBoostManager.SetGroupBoostEnabledState(GroupBoostState.GroupBoostState_Enabled));
            Assert.True(groupBoostManager.GetGroupBoostEnabledState(out eState));
            Assert.Equal(GroupBoostState.GroupBoostState_Enabled, eState);

            // Actions for another group in the same list are not sent with this one.
            List<IGroupBoostActionInfo> listActions = new List<IGroupBoostActionInfo>
            {
                GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(1, "Spooler", ServiceStart.ServiceStart_Demand, ServiceState.ServiceState_Stopped, false),
                GroupBoostActionInfoFactory.CreateGroupBoostActionInfo("Games", "Updater", ServiceStart.ServiceStart_Disabled, ServiceState.ServiceState_Stopped, true)
            };
            // The same mixed list goes to both setters. The priority-1 group keeps only "Spooler",
            // and the "Games" group keeps only the "Updater" entry, shown by its disabled start
            // type.
            Assert.True(groupBoostManager.SetBoostedGroupPriorityActionList(1, listActions));
            Assert.True(groupBoostManager.SetBoostedGroupCategoryActionList("Games", listActions));
            List<int> listPriorities;
            Assert.True(groupBoostManager.GetBoostedGroupPriorityList(out listPriorities));
            Assert.Equal(new[] { 1 }, listPriorities);
            Assert.True(groupBoostManager.GetBoostedGroupPriorityActionList(1, out listActions));
            Assert.Equal("Spooler", listActions.Single().ServiceName);
            List<string> listCategories;
            Assert.True(groupBoostManager.GetBoostedGroupCategoryList(out listCategories));
            Assert.Equal(new[] { "Games" }, listCategories);
            Assert.True(groupBoostManager.GetBoostedGroupCategoryActionList("Games", out listActions));
            Assert.Equal(ServiceStart.ServiceStart_Disabled, listActions.Single().ServiceStartType);

            int iCPUUsage; long lMemoryUsage;
            // Only the success of the statistics call is checked. The CPU and memory values are
            // not asserted.
            Assert.True(groupBoostManager.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage));
            // ClearBoostedGroups empties the priority groups, and the list call still succeeds
            // with no entries.
            Assert.True(groupBoostManager.ClearBoostedGroups());
            Assert.True(groupBoostManager.GetBoostedGroupPriorityList(out listPriorities));
            Assert.Empty(listPriorities);
        }
    }
}
