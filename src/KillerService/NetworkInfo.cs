/*
 * Records one network's identity, connection state, addresses and bandwidth figures. DisplayName
 * and GatewayID can be changed after construction. The two bandwidth setters raise the Dirty flag
 * only when the value actually changes. Nothing in this class clears Dirty except the constructor,
 * so callers must reset it through its public setter.
 */
using System;
using KillerNetworkServiceLib;

namespace KillerService
{
    //
    // This interface should never be created directly
    //
    internal class NetworkInfo : INetworkInfo
    {
        public string MACAddress
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public int GatewayID
        {
            get;
            set;
        }

        public bool Connected
        {
            get;
            private set;
        }

        public string IPV4Address
        {
            get;
            private set;
        }

        public string IPV6Address
        {
            get;
            private set;
        }

        public System.DateTime TimeLastConnected
        {
            get;
            private set;
        }

        public bool Dirty
        {
            get;
            set;
        }

        private long _lBandwidthUp = 0;
        /// <summary>
        /// Assigning the current value again leaves Dirty as it was. Any different value sets Dirty
        /// true. BandwidthDown below behaves the same way.
        /// </summary>
        public long BandwidthUp
        {
            get
            {
                return _lBandwidthUp;
            }
            set
            {
                if (_lBandwidthUp != value)
                {
                    Dirty = true;
                    _lBandwidthUp = value;
                }
            }
        }

        private long _lBandwidthDown = 0;
        public long BandwidthDown
        {
            get
            {
                return _lBandwidthDown;
            }
            set
            {
                if (_lBandwidthDown != value)
                {
                    Dirty = true;
                    _lBandwidthDown = value;
                }
            }
        }

        /// <summary>
        /// Bandwidth is assigned through the property setters, which mark the object dirty for any
        /// nonzero value. For example, lBandwidthUp 500 sets Dirty true. Dirty is therefore reset
        /// to false after those assignments, and moving it earlier would make new objects start
        /// dirty.
        /// </summary>
        internal NetworkInfo(string strMACAddress, string strName, int iGatewayID, bool bConnected, string strIPV4Address, string strIPV6Address, long lBandwidthUp, long lBandwidthDown, System.DateTime dtTimeLastConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            GatewayID = iGatewayID;
            Connected = bConnected;
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            BandwidthUp = lBandwidthUp;
            BandwidthDown = lBandwidthDown;
            TimeLastConnected = dtTimeLastConnected;
            Dirty = false;
            DisplayName = "";
        }

        public virtual string Dump()
        {
            // Converts TimeLastConnected to a string before formatting. Names and addresses are
            // right-aligned in 40-character columns.
            string str = string.Format("MACAddress:{0,40:S}\t\tName:{1,40:S}\t\tDisplayName:{2,40:S}\t\tGatewayID:{3,4:D}\t\tConnected:{4,20:B}\t\tBandwidthUp:{5,4:D}\t\tBandwidthDown:{6,4:D}\t\tTimeLastConnected:{7,20:S}", MACAddress, Name, DisplayName, GatewayID, Connected, BandwidthUp, BandwidthDown, TimeLastConnected.ToString());
            return str;
        }

    }
}
