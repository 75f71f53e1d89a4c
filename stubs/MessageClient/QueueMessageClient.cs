// Stand-in for the telemetry client library (Dell.Pla.P1.MessageClient), with only what
// DellTelemetryWrapper calls. Each event is queued in a file in FolderPath; while the schedule runs,
// the queue is posted to the endpoint, and what the endpoint accepts leaves the queue.
// The environment variable TELEMETRY_ENDPOINT, when set, replaces the configured endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Dell.Pla.P1.MessageClient
{
    public class MessageClientConfiguration
    {
        public string ApiKey { get; set; }
        public string SecretKey { get; set; }
        public string WebSvcEndPoint { get; set; }
        public string ApplicationVersion { get; set; }
        public string FolderPath { get; set; }
    }

    public class QueueMessageClient
    {
        public const string EndpointVariable = "TELEMETRY_ENDPOINT";
        public const string QueueFileName = "telemetry-queue.txt";
        private const int _iPostIntervalMilliseconds = 2000;

        private static QueueMessageClient _instance;
        private static readonly object _lock = new object();
        private Timer _timer;
        private readonly object _timerLock = new object();

        public MessageClientConfiguration Configuration { get; private set; }

        private QueueMessageClient(MessageClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// One client per process; later calls get the first client and its configuration.
        /// </summary>
        public static QueueMessageClient GetInstance(MessageClientConfiguration configuration)
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new QueueMessageClient(configuration);
                }
                return _instance;
            }
        }

        private string QueuePath
        {
            get { return Path.Combine(Configuration.FolderPath ?? Path.GetTempPath(), QueueFileName); }
        }

        private string EndPoint
        {
            get { return Environment.GetEnvironmentVariable(EndpointVariable) ?? Configuration.WebSvcEndPoint; }
        }

        /// <summary>
        /// One line an event: time, name, metadata and application version, separated by tabs.
        /// </summary>
        private Task Queue(string strName, string strMetaData)
        {
            string strLine = string.Join("\t", DateTime.UtcNow.ToString("o"), strName, (strMetaData ?? "").Replace('\t', ' ').Replace('\n', ' '), Configuration.ApplicationVersion);
            lock (_lock)
            {
                File.AppendAllText(QueuePath, strLine + "\n");
            }
            return Task.FromResult(0);
        }

        public Task OneTimePingAsync() { return Queue("OneTimePing", ""); }
        public Task HeartbeatAsync() { return Queue("Heartbeat", ""); }
        public Task LogEventAsync(string strName) { return Queue(strName, ""); }
        public Task LogEventAsync(string strName, string strMetaData) { return Queue(strName, strMetaData); }

        public void ScheduleStart()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(state => Post(), null, 0, _iPostIntervalMilliseconds);
                }
            }
        }

        public void ScheduleStop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        /// <summary>
        /// Posts the queued lines in one request; on success exactly those lines leave the queue,
        /// and a failed post leaves them all for the next turn.
        /// </summary>
        private void Post()
        {
            // A post still waiting for the endpoint keeps the next turn from sending the same lines.
            if (!Monitor.TryEnter(_timerLock)) return;
            try
            {
                PostQueue();
            }
            finally
            {
                Monitor.Exit(_timerLock);
            }
        }

        private void PostQueue()
        {
            string[] strArrayLines;
            lock (_lock)
            {
                if (!File.Exists(QueuePath)) return;
                strArrayLines = File.ReadAllLines(QueuePath);
            }
            if (strArrayLines.Length == 0) return;
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers["X-Api-Key"] = Configuration.ApiKey;
                    webClient.Headers[HttpRequestHeader.ContentType] = "text/tab-separated-values; charset=utf-8";
                    webClient.UploadData(EndPoint, "POST", Encoding.UTF8.GetBytes(string.Join("\n", strArrayLines) + "\n"));
                }
            }
            catch (Exception)
            {
                return;
            }
            lock (_lock)
            {
                List<string> listLines = File.ReadAllLines(QueuePath).ToList();
                listLines.RemoveRange(0, Math.Min(strArrayLines.Length, listLines.Count));
                File.WriteAllText(QueuePath, listLines.Count > 0 ? string.Join("\n", listLines) + "\n" : "");
            }
        }
    }
}
