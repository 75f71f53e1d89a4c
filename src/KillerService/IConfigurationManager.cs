/*
 * Declares configuration access for the service: generic attributes read by name, a poll interval,
 * several on/off switches, and the speed test mode on network connect. Every member reports
 * success as a bool.
 */
namespace KillerService
{
    public interface IConfigurationManager
    {
        bool ClearConfigurationData();
        /// <summary>
        /// These overloads differ only by the out type, so the caller picks the conversion by the
        /// variable it passes; the single setter takes any object.
        /// </summary>
        bool GetConfigurationAttribute(string strAttribute, out object oValue);
        bool GetConfigurationAttribute(string strAttribute, out string strValue);
        bool GetConfigurationAttribute(string strAttribute, out bool bValue);
        bool GetConfigurationAttribute(string strAttribute, out int iValue);
        bool SetConfigurationAttribute(string strAttribute, object oValue);
        bool GetPollInterval(out int iPollInterval);
        bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled);
        bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled);
        bool GetHelpBasePath(out string strHelpBasePath);
        bool GetRunDriver(out bool bRun);
        bool SetRunDriver(bool bRun);
        bool GetRunDynamicBandwidthService(out bool bRun);
        bool SetRunDynamicBandwidthService(bool bRun);
        bool ClearNetworkInfoAndInterfaceLists();
        bool GetRunSpeedTestOnNetworkConnect(out KillerNetworkServiceLib.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);
        bool SetRunSpeedTestOnNetworkConnect(KillerNetworkServiceLib.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);
    }
}
