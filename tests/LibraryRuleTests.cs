/*
 * Checks the library's behaviour against a state file that each test edits before the service
 * reads it. Tests derive from ServiceTest, so State holds a fresh copy of the sample state and
 * Service connects only when a test first uses it. Edits must therefore be saved before Service is
 * first touched, or refreshed afterwards with RefreshCachedData. Most tests rewrite one list or
 * element of the XML, then read the result back through the network, rules, configuration or
 * multi-interface managers. They assert the derived names, rates, limits or return codes, and the
 * last three cover losing the service, a missing state file and a version mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using KillerService;
using Xunit;
using NetworkInterfaceType = KillerNetworkServiceLib.NetworkInterfaceType;

namespace Tests
{
    /// <summary>
    /// The rules the library's jobs rest on.
    /// </summary>
    public class LibraryRuleTests : ServiceTest
    {
        /// <summary>
        /// Swaps every child of the named list element, such as Networks or Adapters, for the given
        /// elements and saves at once. The service then sees only these entries the next time it
        /// reads the state.
        /// </summary>
        private void Replace(string strList, params XElement[] elements)
        {
            State.Root.Element(strList).ReplaceNodes(elements);
            State.Save();
        }

        [Fact]
        public void UnnamedNetworksAndAdaptersAreNumberedConnectedFirst()
        {
            // One network is named and three are not, and of the unnamed ones n1 is the only
            // disconnected one. The named network keeps its name, and the unnamed ones are
            // numbered Unknown, Unknown 2 and Unknown 3, with connected networks taking the lower
            // numbers.
            Replace("Networks",
                new XElement("Network", new XAttribute("MACAddress", "n1"), new XAttribute("Connected", false)),
                new XElement("Network", new XAttribute("MACAddress", "n2"), new XAttribute("Connected", true)),
                new XElement("Network", new XAttribute("MACAddress", "n3"), new XAttribute("Name", "Office"), new XAttribute("Connected", true)),
                new XElement("Network", new XAttribute("MACAddress", "n4"), new XAttribute("Connected", true)));
            // Types 1 and 2 are expected to display as Wired and Wireless, and 0x1001 as
            // Multi-Gig. Numbering runs per display name with connected adapters first: a2 and a6
            // get Wired and Wired 2, a1 gets Wired 3, a4 and a5 get Wireless and Wireless 2, and
            // the lone Multi-Gig gets no number.
            Replace("Adapters",
                new XElement("Adapter", new XAttribute("MACAddress", "a1"), new XAttribute("Type", 1), new XAttribute("Connected", false)),
                new XElement("Adapter", new XAttribute("MACAddress", "a2"), new XAttribute("Type", 1), new XAttribute("Connected", true)),
                new XElement("Adapter", new XAttribute("MACAddress", "a3"), new XAttribute("Type", 0x1001), new XAttribute("Connected", true)),
                new XElement("Adapter", new XAttribute("MACAddress", "a4"), new XAttribute("Type", 2), new XAttribute("Connected", true)),
                new XElement("Adapter", new XAttribute("MACAddress", "a5"), new XAttribute("Type", 2), new XAttribute("Connected", false)),
                new XElement("Adapter", new XAttribute("MACAddress", "a6"), new XAttribute("Type", 1), new XAttribute("Connected", true)));
            // Service is created here for the first time, after both lists are saved. The refresh
            // must succeed for the names below to reflect the new lists.
            Assert.True(Service.NetworkManager.RefreshCachedData());

            Dictionary<string, string> dictionaryNetworks = Service.NetworkManager.GetNetworkInfoList().ToDictionary(n => n.MACAddress, n => n.DisplayName);
            Assert.Equal("Office", dictionaryNetworks["n3"]);
            // The two connected unnamed networks may take either of the first two numbers, so only
            // the sorted pair is compared. The disconnected n1 is expected after both of them.
            Assert.Equal(new[] { "Unknown", "Unknown 2" }, new[] { dictionaryNetworks["n2"], dictionaryNetworks["n4"] }.OrderBy(s => s));
            Assert.Equal("Unknown 3", dictionaryNetworks["n1"]);

            Dictionary<string, string> dictionaryAdapters = Service.NetworkManager.GetNetworkInterfaceInfoList().ToDictionary(n => n.MACAddress, n => n.DisplayNetworkInterfaceType);
            Assert.Equal(new[] { "Wired", "Wired 2" }, new[] { dictionaryAdapters["a2"], dictionaryAdapters["a6"] }.OrderBy(s => s));
            Assert.Equal("Wired 3", dictionaryAdapters["a1"]);
            Assert.Equal("Multi-Gig", dictionaryAdapters["a3"]);
            Assert.Equal("Wireless", dictionaryAdapters["a4"]);
            Assert.Equal("Wireless 2", dictionaryAdapters["a5"]);
        }

        [Fact]
        public void RateIsTrackedPerNameAndTypeWhileTrackingIsOn()
        {
            // A process and a domain share one name but store different download rates. A rate
            // kept per name alone would mix them, so the asserts below pick each entry by Type.
            Replace("Processes", new XElement("Traffic", new XAttribute("Name", "same.name"), new XAttribute("RateDown", 1000)));
            Replace("Domains", new XElement("Traffic", new XAttribute("Name", "same.name"), new XAttribute("RateDown", 500000)));
            List<IProcessDomainInfo> listProcessDomainInfo = null;
            // With tracking off, two reads 300 ms apart are still expected to report a zero rate.
            Service.RulesManager.EnableRateTracking = false;
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            Thread.Sleep(300);
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            Assert.All(listProcessDomainInfo, p => Assert.Equal(0, p.BandwidthDown.Rate));

            // Once tracking is on, the first read only sets a starting point and reports zero. A
            // read 500 ms later gives the rate, allowed within 20% of the stored RateDown: 1000
            // gives 800 to 1200, and 500000 gives 400000 to 600000.
            Service.RulesManager.EnableRateTracking = true;
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            Assert.All(listProcessDomainInfo, p => Assert.Equal(0, p.BandwidthDown.Rate));
            Thread.Sleep(500);
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            Assert.InRange(listProcessDomainInfo.Single(p => p.Type == ProcessDomainType.eProcess).BandwidthDown.Rate, 800, 1200);
            Assert.InRange(listProcessDomainInfo.Single(p => p.Type == ProcessDomainType.eDomain).BandwidthDown.Rate, 400000, 600000);
        }

        [Fact]
        public void NetworkWithoutLimitsUsesTheDefaults()
        {
            // With BandwidthDown set to -1 on Home, the limits for device ID 10 are expected to
            // fall back to 1250000 up and 12500000 down.
            State.Find("Networks", "Home").SetAttributeValue("BandwidthDown", -1);
            State.Save();
            // Service first connects here, after the edit is saved, and the refresh re-reads the
            // cached network data.
            Service.NetworkManager.RefreshCachedData();
            long lUp = 0, lDown = 0;
            Assert.True(Service.NetworkManager.GetCurrentUploadDownloadLimits(Service.NetworkManager.GetNetworkInfoForDeviceID(10), ref lUp, ref lDown));
            Assert.Equal(1250000, lUp);
            Assert.Equal(12500000, lDown);

            // The usage percentage is taken against the default: 3000000 of 12500000 is 24%.
            List<IProcessDomainInfo> listProcessDomainInfo = null;
            // Two reads 500 ms apart are needed because the rate, and with it the percentage, is
            // zero on the first read. The range of 20 to 28 allows for timing around the expected
            // 24.
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            Thread.Sleep(500);
            Service.RulesManager.GetProcessDomainlist(true, ref listProcessDomainInfo);
            int iUp, iDown;
            Assert.True(Service.RulesManager.GetCurrentPercentageBandwidthUsage(listProcessDomainInfo.Single(p => p.Name == "game.exe"), out iUp, out iDown));
            Assert.InRange(iDown, 20, 28);
        }

        [Fact]
        public void TypedAttributesConvertFromTheStoredType()
        {
            // Values keep the type they were set with and are converted only when read into the
            // typed out parameter. The same key can therefore succeed as one type and fail as
            // another.
            IConfigurationManager configurationManager = Service.ConfigurationManager;
            configurationManager.SetConfigurationAttribute("Text", "true");
            configurationManager.SetConfigurationAttribute("Number", 2);
            configurationManager.SetConfigurationAttribute("Digits", "5");
            configurationManager.SetConfigurationAttribute("Flag", true);
            bool bValue;
            int iValue;
            string strValue;
            // A bool is read through an integer, so text does not convert and any non-zero number is true.
            Assert.False(configurationManager.GetConfigurationAttribute("Text", out bValue));
            Assert.True(configurationManager.GetConfigurationAttribute("Number", out bValue) && bValue);
            // Text holding digits converts to int, so "5" gives 5, while text that is not a number
            // fails. A stored bool reads back as the string "True".
            Assert.True(configurationManager.GetConfigurationAttribute("Digits", out iValue));
            Assert.Equal(5, iValue);
            Assert.False(configurationManager.GetConfigurationAttribute("Text", out iValue));
            Assert.True(configurationManager.GetConfigurationAttribute("Flag", out strValue));
            Assert.Equal("True", strValue);
            // KillerSettings falls back to its default when an attribute does not convert.
            configurationManager.SetConfigurationAttribute("SortAscending", "no");
            Assert.True(Service.SettingsManager.GetSettings(false).SortAscending);
        }

        [Fact]
        public void PriorityRoutingIsRenumberedFromThePriorityNumbers()
        {
            IMultiInterfaceManager multiInterfaceManager = Service.MultiInterfaceManager;
            // The entries arrive out of priority order with a null between them. Setting them is
            // expected to skip the null and store them sorted by PriorityNumber, so "1 wired"
            // reads back before "2 wireless".
            List<IMultiInterfacePriority> listPriority = new List<IMultiInterfacePriority>
            {
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(2, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRELESS, "wireless"),
                null,
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(1, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED, "wired")
            };
            Assert.True(multiInterfaceManager.SetMultiInterfacePriorityRouting(listPriority));
            Assert.True(multiInterfaceManager.GetMultiInterfacePriorityRouting(out listPriority));
            Assert.Equal(new[] { "1 wired", "2 wireless" }, listPriority.Select(p => p.PriorityNumber + " " + p.MACAddress));

            // A gap in the numbers sends nothing.
            listPriority = new List<IMultiInterfacePriority> { MultiInterfacePriorityFactory.CreateMultiInterfacePriority(3, NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED, "wired") };
            Assert.False(multiInterfaceManager.SetMultiInterfacePriorityRouting(listPriority));
            // The earlier two-entry list is still returned, so a rejected set leaves the stored
            // routing unchanged.
            Assert.True(multiInterfaceManager.GetMultiInterfacePriorityRouting(out listPriority));
            Assert.Equal(2, listPriority.Count);
        }

        [Fact]
        public void RoutingTypeOneHasNoTypeOrderOrSignalMinimum()
        {
            // State.Set saves before Service first connects. Under RoutingManagerType 1, type
            // order and signal minimum are rejected for both get and set, while clearing the
            // routing type data still succeeds.
            State.Set("RoutingManagerType", 1);
            List<NetworkInterfaceType> listTypes = new List<NetworkInterfaceType> { NetworkInterfaceType.KN_NETWORK_INTERFACE_TYPE_WIRED };
            int iMinimum;
            Assert.False(Service.MultiInterfaceManager.SetMultiInterfaceTypeOrder(listTypes));
            Assert.False(Service.MultiInterfaceManager.GetMultiInterfaceTypeOrder(out listTypes));
            Assert.False(Service.MultiInterfaceManager.SetMultiInterfaceSignalStrengthMinimum(10));
            Assert.False(Service.MultiInterfaceManager.GetMultiInterfaceSignalStrengthMinimum(out iMinimum));
            Assert.True(Service.MultiInterfaceManager.ClearMultiInterfaceRoutingTypeData());
        }

        [Fact]
        public void ReconnectsWhenTheServiceRestartsAndDropsWhenItIsGone()
        {
            // Records each connection event in order, so the connect and disconnect sequence can
            // be compared.
            List<bool> listStates = new List<bool>();
            Service.ServiceConnectionChangedState += (s, e) => listStates.Add(e.Connected);
            // Service connects on the line above, before the handler is attached, so the first
            // connection is not recorded. Changing Instance afterwards is expected to be treated
            // as a restart: the next call reconnects and raises exactly one true event.
            State.Set("Instance", 2);
            string strProfile;
            Assert.True(Service.ConfigurationFileManager.GetCurrentProfile(out strProfile));
            Assert.Equal(new[] { true }, listStates);
            Assert.True(Service.ServiceConnected());

            // Deleting the state file ends the connection. The call fails, one false event is
            // raised, and the network list comes back empty.
            File.Delete(State.FilePath);
            Assert.False(Service.ConfigurationFileManager.GetCurrentProfile(out strProfile));
            Assert.Equal(new[] { true, false }, listStates);
            Assert.False(Service.ServiceConnected());
            Assert.Empty(Service.NetworkManager.GetNetworkInfoList());
        }

        [Fact]
        public void ServiceMissing()
        {
            // The file is deleted before any service exists. A separate instance comes from the
            // factory because the Service property asserts that Initialize succeeds.
            File.Delete(State.FilePath);
            IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
            List<bool> listStates = new List<bool>();
            service.ServiceConnectionChangedState += (s, e) => listStates.Add(e.Connected);
            // A failed Initialize is expected to raise a single false event. Shutdown is still
            // called afterwards.
            Assert.False(service.Initialize());
            Assert.False(service.ServiceConnected());
            Assert.Equal(new[] { false }, listStates);
            service.Shutdown();
        }

        /// <summary>
        /// The controller never clears the mismatch flag, so this runs in an application domain of its own.
        /// </summary>
        [Fact]
        public void VersionMismatch()
        {
            // Saved before the new domain starts. The domain reads the same file through
            // KILLER_SERVICE_STATE, since environment variables belong to the process.
            State.Set("VersionMajor", 2);
            // Reusing the current setup information lets the new domain resolve the same
            // assemblies from the same base directory.
            AppDomain appDomain = AppDomain.CreateDomain("VersionMismatch", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The lambda runs inside the other domain, so its results come back through
                // SetData and GetData rather than through captured variables.
                appDomain.DoCallBack(() =>
                {
                    IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
                    int iMajor, iMinor;
                    AppDomain.CurrentDomain.SetData("connected", service.Initialize());
                    AppDomain.CurrentDomain.SetData("mismatch", service.ServiceVersionMismatch());
                    service.GetVersion(out iMajor, out iMinor);
                    AppDomain.CurrentDomain.SetData("version", iMajor + "." + iMinor);
                    service.Shutdown();
                });
                // Initialization is expected to fail with the mismatch flagged, while GetVersion
                // still reports 2.4.
                Assert.Equal(false, appDomain.GetData("connected"));
                Assert.Equal(true, appDomain.GetData("mismatch"));
                Assert.Equal("2.4", appDomain.GetData("version"));
            }
            finally
            {
                // Unloading in finally discards the domain and any flag left set in it, even when
                // an assert fails.
                AppDomain.Unload(appDomain);
            }
        }
    }
}
