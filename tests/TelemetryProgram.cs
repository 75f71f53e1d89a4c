using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built SmartByteTelemetry program as a user does, under the test's X display, with
    /// its own service state, temp folder (where telemetry is queued) and user settings folder.
    /// </summary>
    public class TelemetryProgram : IDisposable
    {
        public static readonly string BinDirectory = AppDomain.CurrentDomain.BaseDirectory;
        public readonly StateFile State = new StateFile();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "smartbyte-" + Guid.NewGuid().ToString("N"));
        public string Endpoint = "http://127.0.0.1:1/";
        private readonly List<Process> _listProcesses = new List<Process>();

        public TelemetryProgram()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "tmp"));
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
        }

        public string QueuePath { get { return Path.Combine(Folder, "tmp", "telemetry-queue.txt"); } }

        public Process Start(params string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDirectory, "SmartByteTelemetry.exe") + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            startInfo.EnvironmentVariables["TMPDIR"] = Path.Combine(Folder, "tmp");
            startInfo.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Folder, "data");
            startInfo.EnvironmentVariables["KILLER_SERVICE_STATE"] = State.FilePath;
            startInfo.EnvironmentVariables["TELEMETRY_ENDPOINT"] = Endpoint;
            Process process = Process.Start(startInfo);
            _listProcesses.Add(process);
            return process;
        }

        /// <summary>
        /// The queued events, each as { time, name, metadata }.
        /// </summary>
        public List<string[]> Queue() { return ReadQueue(QueuePath); }

        /// <summary>
        /// The events queued in a telemetry queue file, also one that a form in the test process fills.
        /// </summary>
        public static List<string[]> ReadQueue(string strQueuePath)
        {
            if (!File.Exists(strQueuePath)) return new List<string[]>();
            using (FileStream stream = new FileStream(strQueuePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Split('\n').Where(l => l != "").Select(l => l.Split('\t')).ToList();
            }
        }

        public List<string> Names() { return Queue().Select(e => e[1]).ToList(); }

        public List<string> WaitFor(Func<List<string>, bool> done, int iSeconds = 20)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (!done(Names()) && DateTime.Now < dtEnd) Thread.Sleep(100);
            return Names();
        }

        /// <summary>
        /// What the stand-in for the sending application does: post a registered message to the window.
        /// </summary>
        public void Send(string strMessage, int iWParam = 0)
        {
            // The window appears a moment after the start-up telemetry is queued.
            for (int i = 0; ; i++)
            {
                Process process = Process.Start(new ProcessStartInfo(Path.Combine(BinDirectory, "send-message"), strMessage + " " + iWParam) { UseShellExecute = false, RedirectStandardError = true });
                process.WaitForExit();
                if (process.ExitCode == 0) break;
                Assert.True(i < 100, process.StandardError.ReadToEnd());
                Thread.Sleep(100);
            }
        }

        public string UserConfig()
        {
            return Directory.GetFiles(Path.Combine(Folder, "data"), "user.config", SearchOption.AllDirectories).Single();
        }

        public void Dispose()
        {
            foreach (Process process in _listProcesses.Where(p => !p.HasExited)) process.Kill();
        }
    }
}
