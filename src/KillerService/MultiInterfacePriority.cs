/*
 * Pairs a priority number with a network interface type and MAC address, fixed at construction and
 * read-only afterwards. The public factory is the way for outside code to create one. Dump gives a
 * one-line text form for diagnostics.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    public class MultiInterfacePriorityFactory
    {
        /// <summary>
        /// Passes the arguments through as given. No range check is made on the priority number and
        /// no validation on the MAC string.
        /// </summary>
        public static IMultiInterfacePriority CreateMultiInterfacePriority(int iPriorityNumber, KillerNetworkServiceLib.NetworkInterfaceType eNetworkInterfaceType, string strMACAddress)
        {
            return new MultiInterfacePriority(iPriorityNumber, eNetworkInterfaceType, strMACAddress);
        }
    }

    internal class MultiInterfacePriority : IMultiInterfacePriority
    {
        public int PriorityNumber
        {
            get;
            private set;
        }

        public KillerNetworkServiceLib.NetworkInterfaceType NetworkInterfaceType
        {
            get;
            private set;
        }

        public string MACAddress
        {
            get;
            private set;
        }

        internal MultiInterfacePriority(int iPriorityNumber, KillerNetworkServiceLib.NetworkInterfaceType eNetworkInterfaceType, string strMACAddress)
        {
            PriorityNumber = iPriorityNumber;
            NetworkInterfaceType = eNetworkInterfaceType;
            MACAddress = strMACAddress;      
        }

        public virtual string Dump()
        {
            // Pads the priority to width 2, so 3 prints as " 3". The interface type is converted
            // to its enum name before formatting. Fields are separated by two tabs.
            string str = string.Format("PriorityNumber:{0,2:D}\t\tNetworkInterfaceType:{1,20:S}\t\tMACAddress:{2,20:s}", PriorityNumber, NetworkInterfaceType.ToString(), MACAddress);
            return str;
        }
    }
}
