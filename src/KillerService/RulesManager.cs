/*
 * Adapts the rules calls to BWCServiceController, so RulesManager holds no state of its own. Each
 * member forwards to the static member of the same name and returns its success flag. Because
 * those members are static, every instance reaches the same controller.
 */
using System.Collections.Generic;

namespace KillerService
{
    public interface IRulesManager
    {
        bool GetProcessDomainlist(bool bActive, ref List<IProcessDomainInfo> listProcessDomainInfo);
        bool GetRecentDomainList(out List<string> listDomains);
        bool UpdateRule(IProcessDomainInfo processDomainInfo);
        bool ClearProcessDomainRules();
        bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown);
        bool EnableRateTracking { get; set; }
    }

    internal class RulesManager : IRulesManager
    {
        /// <summary>
        /// Processes come first, then domains; each carries its rate since the previous call.
        /// </summary>
        public bool GetProcessDomainlist(bool bActive, ref List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // The list passed in is never read, because it goes on as an out argument. Whatever
            // the caller supplied is replaced by the list the controller assigns, even when the
            // call returns false.
            return BWCServiceController.GetProcessDomainlist(bActive, out listProcessDomainInfo, true);
        }

        public bool GetRecentDomainList(out List<string> listDomains)
        {
            return BWCServiceController.GetRecentDomainList(out listDomains, true);
        }

        public bool UpdateRule(IProcessDomainInfo processDomainInfo)
        {
            return BWCServiceController.UpdateRule(processDomainInfo, true);
        }

        public bool ClearProcessDomainRules()
        {
            return BWCServiceController.ClearProcessDomainRules(true);
        }

        /// <summary>
        /// Unlike the other calls in this class, this call and EnableRateTracking pass no trailing
        /// true to the controller.
        /// </summary>
        public bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown)
        {
            return BWCServiceController.GetCurrentPercentageBandwidthUsage(processDomainInfo, out iCurrentPercentageBandwidthUsageUp, out iCurrentPercentageBandwidthUsageDown);
        }

        public bool EnableRateTracking
        {
            get { return BWCServiceController.EnableRateTracking; }
            set { BWCServiceController.EnableRateTracking = value; }
        }
    }
}
