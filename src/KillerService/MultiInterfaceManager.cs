/*
 * Controls routing across several network adapters at once: an on/off switch, a routing manager
 * type, an explicit priority list of adapters, an order of adapter types, and a minimum signal
 * strength. Each method is a single call into the static BWCServiceController with true as the
 * trailing argument. The bool it returns is the controller's success flag, and no state lives in
 * this class.
 */
using System.Collections.Generic;
using KillerNetworkServiceLib;

namespace KillerService
{
    /// <summary>
    /// Settings come in get/set pairs, plus one call that clears the routing type data.
    /// </summary>
    public interface IMultiInterfaceManager
    {
        bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled);
        bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled);
        bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType);
        bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType);
        /// <summary>
        /// Each IMultiInterfacePriority pairs a priority number with an adapter's type and MAC
        /// address.
        /// </summary>
        bool GetMultiInterfacePriorityRouting(out List<IMultiInterfacePriority> listMultiInterfacePriority);
        bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority);
        /// <summary>
        /// The type order is an ordered list of NetworkInterfaceType values, passed to and from the
        /// controller as a list.
        /// </summary>
        bool GetMultiInterfaceTypeOrder(out List<NetworkInterfaceType> listNetworkInterfaceType);
        bool SetMultiInterfaceTypeOrder(List<NetworkInterfaceType> listNetworkInterfaceType);
        bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum);
        bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum);
        bool ClearMultiInterfaceRoutingTypeData();
    }

    /// <summary>
    /// Internal; outside code holds it only as IMultiInterfaceManager.
    /// </summary>
    internal class MultiInterfaceManager : IMultiInterfaceManager
    {
        public bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled)
        {
            return BWCServiceController.GetMultiInterfaceEnabled(out bMultiInterfaceEnabled, true);
        }

        public bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled)
        {
            return BWCServiceController.SetMultiInterfaceEnabled(bMultiInterfaceEnabled, true);
        }

        public bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType)
        {
            return BWCServiceController.GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, true);
        }

        public bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType)
        {
            return BWCServiceController.SetMultiInterfaceRoutingManagerType(iMultiInterfaceRoutingManagerType, true);
        }

        public bool GetMultiInterfacePriorityRouting(out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            // The list comes from the controller through the out parameter and is handed back
            // unchanged.
            return BWCServiceController.GetMultiInterfacePriorityRouting(out listMultiInterfacePriority, true);
        }

        public bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            // The caller's list is passed to the controller as is, with no copy made in this
            // class.
            return BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority, true);
        }

        public bool GetMultiInterfaceTypeOrder(out List<NetworkInterfaceType> listNetworkInterfaceType)
        {
            return BWCServiceController.GetMultiInterfaceTypeOrder(out listNetworkInterfaceType, true);
        }

        public bool SetMultiInterfaceTypeOrder(List<NetworkInterfaceType> listNetworkInterfaceType)
        {
            return BWCServiceController.SetMultiInterfaceTypeOrder(listNetworkInterfaceType, true);
        }

        public bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum)
        {
            return BWCServiceController.GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum, true);
        }

        public bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum)
        {
            return BWCServiceController.SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum, true);
        }

        public bool ClearMultiInterfaceRoutingTypeData()
        {
            return BWCServiceController.ClearMultiInterfaceRoutingTypeData(true);
        }
    }
}
