/*
 * Describes one service action inside a boosted group, where a group is keyed either by a priority
 * number or by a category name. The factory's two overloads pick the key kind and fill the unused
 * key with a placeholder. The internal class only stores what it is given.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    /// <summary>
    /// Tells which key of an action is meaningful: Priority for ePriority, Category for eCategory.
    /// </summary>
    public enum GroupBoostActionInfoType
    {
        ePriority,
        eCategory
    }

    /// <summary>
    /// Callers outside the assembly build actions only through these static methods, since the
    /// GroupBoostActionInfo constructor is internal.
    /// </summary>
    public class GroupBoostActionInfoFactory
    {
        /// <summary>
        /// An action of the boosted group of a priority.
        /// </summary>
        public static IGroupBoostActionInfo CreateGroupBoostActionInfo(int iPriority, string strServiceName, ServiceStart eServiceStartType, ServiceState eServiceState, bool bWait)
        {
            // A priority action gets an empty Category.
            return new GroupBoostActionInfo(GroupBoostActionInfoType.ePriority, iPriority, "", strServiceName, eServiceStartType, eServiceState, bWait);
        }

        /// <summary>
        /// An action of the boosted group of a category; its priority is -1.
        /// </summary>
        public static IGroupBoostActionInfo CreateGroupBoostActionInfo(string strCategory, string strServiceName, ServiceStart eServiceStartType, ServiceState eServiceState, bool bWait)
        {
            return new GroupBoostActionInfo(GroupBoostActionInfoType.eCategory, -1, strCategory, strServiceName, eServiceStartType, eServiceState, bWait);
        }
    }

    public interface IGroupBoostActionInfo
    {
        GroupBoostActionInfoType Type { get; }
        int Priority { get; }
        string Category { get; }
        string ServiceName { get; }
        ServiceStart ServiceStartType { get; }
        ServiceState ServiceState { get; }
        bool Wait { get; }
    }

    internal class GroupBoostActionInfo : IGroupBoostActionInfo
    {
        public GroupBoostActionInfoType Type { get; private set; }
        public int Priority { get; private set; }
        public string Category { get; private set; }
        public string ServiceName { get; private set; }
        public ServiceStart ServiceStartType { get; private set; }
        public ServiceState ServiceState { get; private set; }
        public bool Wait { get; private set; }

        /// <summary>
        /// Called from the factory in this file, which keeps Type consistent with the key it fills.
        /// </summary>
        internal GroupBoostActionInfo(GroupBoostActionInfoType eType, int iPriority, string strCategory, string strServiceName, ServiceStart eServiceStartType, ServiceState eServiceState, bool bWait)
        {
            Type = eType;
            Priority = iPriority;
            Category = strCategory;
            ServiceName = strServiceName;
            ServiceStartType = eServiceStartType;
            ServiceState = eServiceState;
            Wait = bWait;
        }
    }
}
