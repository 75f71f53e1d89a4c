/*
 * Exposes speed tests through ISpeedTestManager by forwarding each call, with a trailing true, to
 * the static member of the same name on BWCServiceController and returning its success flag. The
 * class keeps no state, so every instance forwards to the same static members. A cancel or running
 * check made through one instance is therefore not tied to the instance that started the test.
 */
namespace KillerService
{
    public interface ISpeedTestManager
    {
        bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown);
        bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp);
        bool CancelSpeedTest();
        bool IsSpeedTestRunning(out bool bRunning);
        bool GetSpeedTestServerDetails(int iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency);
    }

    internal class SpeedTestManager : ISpeedTestManager
    {
        /// <summary>
        /// networkInfo is passed on as it is, the measured bandwidth comes back in lBandwidthDown,
        /// and the bool result is the controller's own.
        /// </summary>
        public bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown)
        {
            return BWCServiceController.RunDownloadSpeedTest(networkInfo, out lBandwidthDown, true);
        }

        public bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp)
        {
            return BWCServiceController.RunUploadSpeedTest(networkInfo, out lBandwidthUp, true);
        }

        public bool CancelSpeedTest()
        {
            return BWCServiceController.CancelSpeedTest(true);
        }

        public bool IsSpeedTestRunning(out bool bRunning)
        {
            return BWCServiceController.IsSpeedTestRunning(out bRunning, true);
        }

        public bool GetSpeedTestServerDetails(int iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency)
        {
            return BWCServiceController.GetSpeedTestServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency, true);
        }
    }
}
