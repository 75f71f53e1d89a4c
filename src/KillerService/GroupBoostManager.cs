/*
 * Manages group boost through the service: an enabled state, groups of service actions keyed by
 * priority number or by category name, and a read of resource statistics. Each method hands its
 * arguments to the static BWCServiceController with true as the trailing argument and returns the
 * controller's success flag, keeping no state of its own. The two key lists give the priorities
 * and category names that the per-key action getters and setters take. The actions are
 * IGroupBoostActionInfo values, which outside code builds through GroupBoostActionInfoFactory.
 */
using System.Collections.Generic;
using KillerNetworkServiceLib;

namespace KillerService
{
    public interface IGroupBoostManager
    {
        bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState);
        bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState);
        bool ClearBoostedGroups();
        bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriorities);
        /// <summary>
        /// The priority-keyed getter and setter; iPriority selects the group whose action list is
        /// read or written.
        /// </summary>
        bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories);
        /// <summary>
        /// The same pair for category-keyed groups, selected by name.
        /// </summary>
        bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        /// <summary>
        /// Two figures come back through out parameters: CPU usage as an int and memory usage as a
        /// 64-bit long.
        /// </summary>
        bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage);
    }

    /// <summary>
    /// Internal, so outside code reaches it only as IGroupBoostManager.
    /// </summary>
    internal class GroupBoostManager : IGroupBoostManager
    {
        public bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState)
        {
            // The out value comes from the controller; the returned flag tells whether the call
            // succeeded.
            return BWCServiceController.GetGroupBoostEnabledState(out groupBoostEnabledState, true);
        }

        public bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState)
        {
            return BWCServiceController.SetGroupBoostEnabledState(groupBoostEnabledState, true);
        }

        public bool ClearBoostedGroups()
        {
            return BWCServiceController.ClearBoostedGroups(true);
        }

        public bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriorities)
        {
            return BWCServiceController.GetBoostedGroupPriorityList(out listGroupBoostPriorities, true);
        }

        public bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            return BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfo, true);
        }

        public bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            return BWCServiceController.SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo, true);
        }

        public bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories)
        {
            return BWCServiceController.GetBoostedGroupCategoryList(out listGroupBoostCategories, true);
        }

        public bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            return BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfo, true);
        }

        public bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            return BWCServiceController.SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo, true);
        }

        public bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage)
        {
            return BWCServiceController.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, true);
        }
    }
}
