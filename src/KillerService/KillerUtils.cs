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
    /// work alone instead of throwing. A start while a cancellation is pending is not lost: the
    /// work runs again once the cancelled run has ended.
    /// </summary>
    public class KillerBackgroundWorker : BackgroundWorker
    {
        private bool _bRunAgain = false;

        public new void RunWorkerAsync()
        {
            lock (this)
            {
                if (!IsBusy)
                {
                    base.RunWorkerAsync();
                }
                else if (CancellationPending)
                {
                    _bRunAgain = true;
                }
            }
        }

        public new void CancelAsync()
        {
            lock (this)
            {
                _bRunAgain = false;
                base.CancelAsync();
            }
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
            lock (this)
            {
                if (_bRunAgain)
                {
                    _bRunAgain = false;
                    RunWorkerAsync();
                }
            }
        }
    }
}
