/*
 * Gives callers an instance-based view of the service's configuration store. Every member forwards
 * straight to the matching static method on BWCServiceController and passes true as the final
 * argument. The class holds no state of its own, so any number of instances act the same and see
 * the same data. Each method returns the controller's boolean result unchanged, and values come
 * back through out parameters.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    internal class ConfigurationManager : IConfigurationManager
    {
        public bool ClearConfigurationData()
        {
            return BWCServiceController.ClearConfigurationData(true);
        }

        /// <summary>
        /// The four GetConfigurationAttribute overloads differ only in the out type. The compiler
        /// picks one from the type of the caller's variable, so reading the same attribute into an
        /// int or a string reaches different controller overloads.
        /// </summary>
        public bool GetConfigurationAttribute(string strAttribute, out object oValue)
        {
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue, true);
        }

        public bool GetConfigurationAttribute(string strAttribute, out string strValue)
        {
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out strValue, true);
        }

        public bool GetConfigurationAttribute(string strAttribute, out bool bValue)
        {
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out bValue, true);
        }

        public bool GetConfigurationAttribute(string strAttribute, out int iValue)
        {
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out iValue, true);
        }

        /// <summary>
        /// Takes the value as object, so a single setter serves strings, booleans and integers
        /// alike. The boolean result is whatever the controller reports.
        /// </summary>
        public bool SetConfigurationAttribute(string strAttribute, object oValue)
        {
            return BWCServiceController.SetConfigurationAttribute(strAttribute, oValue, true);
        }

        public bool GetPollInterval(out int iPollInterval)
        {
            return BWCServiceController.GetPollInterval(out iPollInterval, true);
        }

        public bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled)
        {
            return BWCServiceController.GetBandwidthControlEnabled(out bBandwidthControlEnabled, true);
        }

        public bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled)
        {
            return BWCServiceController.SetBandwidthControlEnabled(bBandwidthControlEnabled, true);
        }

        public bool GetHelpBasePath(out string strHelpBasePath)
        {
            return BWCServiceController.GetHelpBasePath(out strHelpBasePath, true);
        }

        public bool GetRunDriver(out bool bRun)
        {
            return BWCServiceController.GetRunDriver(out bRun, true);
        }

        public bool SetRunDriver(bool bRun)
        {
            return BWCServiceController.SetRunDriver(bRun, true);
        }

        public bool GetRunDynamicBandwidthService(out bool bRun)
        {
            return BWCServiceController.GetRunDynamicBandwidthService(out bRun, true);
        }

        public bool SetRunDynamicBandwidthService(bool bRun)
        {
            return BWCServiceController.SetRunDynamicBandwidthService(bRun, true);
        }

        /// <summary>
        /// Does not touch any cached lists held elsewhere. It only forwards the clear request and
        /// reports the controller's result.
        /// </summary>
        public bool ClearNetworkInfoAndInterfaceLists()
        {
            return BWCServiceController.ClearNetworkInfoAndInterfaceLists(true);
        }

        /// <summary>
        /// Get and Set for the speed-test setting use the library's
        /// RunSpeedTestOnNetworkConnectType enum directly, with no mapping in between.
        /// </summary>
        public bool GetRunSpeedTestOnNetworkConnect(out KillerNetworkServiceLib.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            return BWCServiceController.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType, true);
        }

        public bool SetRunSpeedTestOnNetworkConnect(KillerNetworkServiceLib.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            return BWCServiceController.SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType, true);
        }
    }
}
