using System;
using System.ComponentModel;

namespace KillerUtils
{
    internal static class Utils
    {
        private static readonly DateTime _dtEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A time_t counts seconds since 1970-01-01 UTC; the result is in local time.
        /// </summary>
        internal static DateTime TimeT_to_DateTime(long lTimeT)
        {
            return _dtEpoch.AddSeconds(lTimeT).ToLocalTime();
        }
    }

    /// <summary>
    /// A BackgroundWorker that may be started again while it runs: that start leaves the running
    /// work alone instead of throwing.
    /// </summary>
    public class KillerBackgroundWorker : BackgroundWorker
    {
        public new void RunWorkerAsync()
        {
            lock (this)
            {
                if (!IsBusy)
                {
                    base.RunWorkerAsync();
                }
            }
        }
    }
}
