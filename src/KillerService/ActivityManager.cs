/*
 * Exposes the service's activity rule settings: a global on/off switch plus rules that fire on a
 * priority connection count, each carrying a list of service actions. Every method forwards
 * straight to the static BWCServiceController with true as the trailing argument and returns its
 * success flag. This class keeps no state, so any number of instances behave the same.
 */
using System.Collections.Generic;

namespace KillerService
{
    public interface IActivityManager
    {
        bool GetActivityRulesEnabled(out bool bActivityRulesEnabled);
        bool SetActivityRulesEnabled(bool bActivityRulesEnabled);
        /// <summary>
        /// Removes every count-triggered rule in one call, whereas
        /// RemovePriorityConnectionCountTriggeredRule drops a single one.
        /// </summary>
        bool ClearPriorityConnectionCountTriggeredRules();
        bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo);
        /// <summary>
        /// The rule info acts as the key; the actions for that rule come back through the out list.
        /// </summary>
        bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo);
        bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo);
        bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo);
    }

    /// <summary>
    /// Instances are made only inside the assembly; callers reach them through IActivityManager.
    /// </summary>
    internal class ActivityManager : IActivityManager
    {
        public bool GetActivityRulesEnabled(out bool bActivityRulesEnabled)
        {
            // The boolean result reports whether the call succeeded; the setting itself arrives
            // through the out parameter, as in every getter here.
            return BWCServiceController.GetActivityRulesEnabled(out bActivityRulesEnabled, true);
        }

        public bool SetActivityRulesEnabled(bool bActivityRulesEnabled)
        {
            return BWCServiceController.SetActivityRulesEnabled(bActivityRulesEnabled, true);
        }

        public bool ClearPriorityConnectionCountTriggeredRules()
        {
            return BWCServiceController.ClearPriorityConnectionCountTriggeredRules(true);
        }

        public bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo)
        {
            return BWCServiceController.GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredInfo, true);
        }

        public bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo)
        {
            return BWCServiceController.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionInfo, true);
        }

        public bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo)
        {
            return BWCServiceController.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo, true);
        }

        public bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo)
        {
            return BWCServiceController.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, true);
        }
    }
}
