/*
 * Runs the SmartByteTelemetry program through TelemetryProgram, which starts it with options,
 * sends it named messages and reads its event queue. Queue rows hold the event name in field 1 and
 * its data in field 2. Most tests start the program, wait until enough events are queued, then
 * compare names or data. Restarting the same TelemetryProgram after Dispose shows what persists in
 * the user settings and queue. One test hosts Form1 in this process, and another serves a local
 * HTTP endpoint to catch the posted events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SmartByteTelemetry;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test per job of SmartByteTelemetry, each running the built program against its own service state.
    /// </summary>
    public class TelemetryJobTests : IDisposable
    {
        private readonly TelemetryProgram _program = new TelemetryProgram();

        public void Dispose()
        {
            _program.Dispose();
        }

        [Fact]
        public void VisibleWindowListsTheLog()
        {
            // Set before the form is built, because this form runs in the test process rather than
            // being started by TelemetryProgram.
            Environment.SetEnvironmentVariable("TELEMETRY_ENDPOINT", _program.Endpoint);
            Form1 form = new Form1(true);
            // Named apart from the program's window, which other tests send messages to.
            form.Text = "Form1 under test";
            form.InitializeMonitoring();
            form.Show();
            // The log list is expected to be the form's first control and to hold a line ending in
            // HeartBeat as soon as monitoring starts.
            ListBox listBox = (ListBox)form.Controls[0];
            Assert.Contains(listBox.Items.Cast<string>(), s => s.EndsWith("HeartBeat"));
            form.Close();
        }

        [Fact]
        public void OptionsResetSettingsTestServerAndHeartbeatInterval()
        {
            string strPosted = null;
            // The listener catches only the first request. It records the X-Api-Key header, a
            // newline and then the body, so one string carries both the key and the events.
            HttpListener listener = new HttpListener();
            // The endpoint is fixed before the program starts. The port came from FreePort, so it
            // was free a moment earlier.
            _program.Endpoint = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(_program.Endpoint);
            listener.Start();
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                strPosted = context.Request.Headers["X-Api-Key"] + "\n" + new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
            }, null);

            // Heartbeats are counted across both the posted body and the queue still waiting. With
            // heartbeatinterval=300, at least three are expected within the 4-second wait.
            _program.Start("testserver=true", "heartbeatinterval=300").WaitForExit(4000);
            _program.Dispose();
            Assert.StartsWith("<TEST_API_KEY>\n", strPosted);
            Assert.Contains("\tOneTimePing\t", strPosted);
            // Posted events left the queue; the heartbeats that followed are queued.
            Assert.DoesNotContain("OneTimePing", _program.Names());
            Assert.True(_program.Names().Count(n => n == "Heartbeat") + strPosted.Split('\n').Count(l => l.Contains("\tHeartbeat\t")) >= 3);
            listener.Stop();

            // resetsettings=true is expected to return the program to first-run settings, so
            // OneTimePing is queued again.
            _program.Start("resetsettings=true").WaitForExit(3000);
            _program.Dispose();
            Assert.Contains("OneTimePing", _program.Names());
        }

        [Fact]
        public void StartupTelemetry()
        {
            // The first run queues OneTimePing and then Heartbeat. The second run adds only a
            // Heartbeat, because the ping is sent once per settings.
            _program.Start();
            Assert.Equal(new[] { "OneTimePing", "Heartbeat" }, _program.WaitFor(n => n.Count >= 2));
            _program.Dispose();

            _program.Start();
            _program.WaitFor(n => n.Count >= 3);
            _program.Dispose();
            Assert.Equal(new[] { "OneTimePing", "Heartbeat", "Heartbeat" }, _program.Names());

            // Rewriting the stored version to 0.9 makes the next start queue an Upgrade event at
            // index 3 carrying the old and new versions, followed by a Heartbeat.
            string strUserConfig = File.ReadAllText(_program.UserConfig());
            File.WriteAllText(_program.UserConfig(), strUserConfig.Replace("<value>1.0.0.0</value>", "<value>0.9</value>"));
            _program.Start();
            _program.WaitFor(n => n.Count >= 5);
            Assert.Equal(new[] { "Upgrade", "OldVer=0.9 NewVer=1.0.0.0" }, _program.Queue()[3].Skip(1).Take(2));
            Assert.Equal("Heartbeat", _program.Names()[4]);
        }

        [Fact]
        public void RegisteredMessagesBecomeEvents()
        {
            _program.Start();
            _program.WaitFor(n => n.Count >= 2);
            // The five profile values are expected to produce only four profile events. Enabled
            // with 0 is queued as SmartByte_Disabled.
            foreach (int iProfile in new[] { 4, 3, 5, 6, 7 })
            {
                _program.Send("SmartByte_SettingsChanged", iProfile);
            }
            _program.Send("SmartByte_AppLaunched");
            _program.Send("SmartByte_Enabled", 0);
            _program.Send("SmartByte_Enabled", 1);
            _program.Send("SmartByte_UserSpeedTestRun", 250);
            _program.Send("SmartByte_UserBWSet", 100);
            _program.Send("SmartByte_Uninstall");
            _program.WaitFor(n => n.Contains("Uninstall"));
            // High-usage events may be queued at any point, so they are filtered out before
            // comparing. Skip(2) drops the two startup events.
            Assert.Equal(new[]
            {
                "SmartByte_SettingsChanged SmartByte_Profile_Changed=SmartByte_Profile_Default",
                "SmartByte_SettingsChanged SmartByte_Profile_Changed=SmartByte_Profile_Video",
                "SmartByte_SettingsChanged SmartByte_Profile_Changed=SmartByte_Profile_Browse",
                "SmartByte_SettingsChanged SmartByte_Profile_Changed=SmartByte_Profile_Download",
                "SmartByte_AppLaunched ",
                "SmartByte_Disabled ",
                "SmartByte_Enabled ",
                "SmartByte_UserSpeedTestRun Down=250",
                "SmartByte_UserBWSet Down=100",
                "Uninstall "
            }, _program.Queue().Skip(2).Where(e => e[1] != "Over90BandwidthPercentUsage").Select(e => e[1] + " " + e[2]));
        }

        [Fact]
        public void ActivityMonitorReportsLimitChangeAndHighUsage()
        {
            // Reporting every second lets the high-usage event appear quickly. Reload first, so
            // the edit to Home's BandwidthDown starts from the file as the program left it.
            _program.Start("secondsreportingfrequency=1");
            _program.WaitFor(n => n.Contains("Over90BandwidthPercentUsage"));
            _program.State.Reload();
            _program.State.Find("Networks", "Home").SetAttributeValue("BandwidthDown", 5000000);
            _program.State.Save();
            _program.WaitFor(n => n.Contains("SmartByte_SettingsChanged"));
            List<string[]> listQueue = _program.Queue();
            Assert.Contains(listQueue, e => e[1] == "SmartByte_SettingsChanged" && e[2] == "BandwidthChanged=True NewD=5000000 NewU=1250000");
            Assert.Contains(listQueue, e => e[1] == "Over90BandwidthPercentUsage" && e[2] == "AdditionalData1=90%");
        }

        [Fact]
        public void ClosingTheWindowEndsTheProgram()
        {
            System.Diagnostics.Process process = _program.Start("visible=true");
            _program.WaitFor(n => n.Count >= 2);
            // close is expected to end the visible program with exit code 0 within 10 seconds.
            _program.Send("close");
            Assert.True(process.WaitForExit(10000));
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void CorruptSettingsAreDeletedAndTheProgramStartsAgain()
        {
            // A first visible run creates the user config, which is then cut off mid-tag. The
            // queue is deleted so that only the next process's events are counted.
            _program.Start("visible=true").WaitForExit(3000);
            _program.Dispose();
            File.WriteAllText(_program.UserConfig(), "<configuration");
            File.Delete(_program.QueuePath);
            System.Diagnostics.Process process = _program.Start("visible=true");
            // The run with the corrupt settings is expected to exit on its own. Events then come
            // from a new process, which is closed with close.
            Assert.True(process.WaitForExit(10000));
            // The new process starts from default settings, so it is a first run again.
            Assert.Equal(new[] { "OneTimePing", "Heartbeat" }, _program.WaitFor(n => n.Count >= 2));
            _program.Send("close");
            _program.WaitFor(n => false, 2);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The port is released before it is
            // returned, so another process could take it first.
            System.Net.Sockets.TcpListener tcpListener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int iPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return iPort;
        }
    }
}
