using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using KillerService;
using SmartByteTelemetry;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the activity monitor's reports rest on, each through the running program.
    /// </summary>
    public class TelemetryRuleTests : IDisposable
    {
        private readonly TelemetryProgram _program = new TelemetryProgram();

        public void Dispose()
        {
            _program.Dispose();
        }

        /// <summary>
        /// Traffic of the connected network's device, with a priority rule for each entry that has one.
        /// </summary>
        private void Traffic(params object[] entries)
        {
            XElement root = _program.State.Reload();
            root.Element("Processes").ReplaceNodes(entries.Select((o, i) => i % 3 == 0 ? new XElement("Traffic", new XAttribute("Name", o), new XAttribute("TrackingId", 10), new XAttribute("RateDown", entries[i + 1])) : null).Where(e => e != null));
            root.Element("Domains").RemoveNodes();
            root.Element("ProcessRules").ReplaceNodes(entries.Select((o, i) => i % 3 == 0 && (int)entries[i + 2] != -1 ? new XElement("Rule", new XAttribute("Name", o), new XAttribute("Priority", entries[i + 2])) : null).Where(e => e != null));
            _program.State.Save();
        }

        private int Over90Count()
        {
            return _program.Names().Count(n => n == "Over90BandwidthPercentUsage");
        }

        [Fact]
        public void HighUsageIsReportedOnlyAboveNinetyPercentAcrossSeveralPriorities()
        {
            // The download limit is 6250000 B/s. One priority alone at 96% is not reported.
            Traffic("a.exe", 5500000, 1, "b.exe", 500000, 1);
            _program.Start("secondsreportingfrequency=1");
            _program.WaitFor(n => false, 5);
            Assert.Equal(0, Over90Count());

            // Two priorities (no rule means the Default category's priority) at 85% are not reported either.
            Traffic("a.exe", 4800000, 1, "b.exe", 500000, -1);
            _program.WaitFor(n => false, 4);
            Assert.Equal(0, Over90Count());

            Traffic("a.exe", 5500000, 1, "b.exe", 500000, -1);
            _program.WaitFor(n => n.Contains("Over90BandwidthPercentUsage"));
            Assert.Equal(1, Over90Count());
        }

        [Fact]
        public void EachReportWaitsForTheReportingInterval()
        {
            _program.Start("secondsreportingfrequency=2");
            _program.WaitFor(n => n.Count(e => e == "Over90BandwidthPercentUsage") >= 2);
            DateTime[] dtArrayReports = _program.Queue().Where(e => e[1] == "Over90BandwidthPercentUsage").Select(e => DateTime.Parse(e[0])).ToArray();
            Assert.True((dtArrayReports[1] - dtArrayReports[0]).TotalSeconds > 2);
            // Nothing is reported during the first interval after start-up.
            Assert.True((dtArrayReports[0] - DateTime.Parse(_program.Queue()[0][0])).TotalSeconds > 2);
        }

        /// <summary>
        /// Another caller in the program's process sees the service go and come back at once: the
        /// monitor, told to stop by the first, polls again after the second.
        /// </summary>
        [Fact]
        public void MonitoringGoesOnWhenTheServiceReturnsWithinASecond()
        {
            Type typeMonitor = typeof(Form1).Assembly.GetType("SmartByteTelemetry.SmartbyteActivityMonitor");
            typeMonitor.GetMethod("SetSecondsReportingFrequency").Invoke(null, new object[] { 1 });
            Form1 form = new Form1(false);
            // Named apart from the program's window, which other tests send messages to.
            form.Text = "Form1 under test";
            form.InitializeMonitoring();
            form.Show();
            form.Hide();
            IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
            try
            {
                Assert.True(ReportedInProcessAfter(DateTime.Now));
                string strProfile;
                File.Delete(_program.State.FilePath);
                Assert.False(service.ConfigurationFileManager.GetCurrentProfile(out strProfile));
                _program.State.Save();
                Assert.True(service.Initialize());
                // Later than a pass that was already under way.
                Assert.True(ReportedInProcessAfter(DateTime.Now.AddSeconds(2)));
            }
            finally
            {
                service.Shutdown();
                form.Close();
                typeMonitor.GetMethod("SetSecondsReportingFrequency").Invoke(null, new object[] { 600 });
            }
        }

        /// <summary>
        /// Whether this process queues a high-usage report made after the given time, within six seconds.
        /// </summary>
        private static bool ReportedInProcessAfter(DateTime dtAfter)
        {
            string strQueue = Path.Combine(Path.GetTempPath(), "telemetry-queue.txt");
            for (DateTime dtEnd = DateTime.Now.AddSeconds(6); DateTime.Now < dtEnd; Thread.Sleep(100))
            {
                Application.DoEvents();
                if (TelemetryProgram.ReadQueue(strQueue).Any(e => e[1] == "Over90BandwidthPercentUsage" && DateTime.Parse(e[0]) > dtAfter))
                    return true;
            }
            return false;
        }

        [Fact]
        public void NetworkWithoutLimitsIsMeasuredAgainstTheDefaults()
        {
            XElement root = _program.State.Root;
            _program.State.Find("Networks", "Home").SetAttributeValue("BandwidthDown", -1);
            root.SetElementValue("DefaultBandwidthDown", 6500000);
            _program.State.Save();
            _program.Start("secondsreportingfrequency=1");
            Assert.Contains("Over90BandwidthPercentUsage", _program.WaitFor(n => n.Contains("Over90BandwidthPercentUsage")));
        }
    }
}
