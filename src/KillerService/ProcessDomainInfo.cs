using System;
using KillerNetworkServiceLib;

namespace KillerService
{
    public enum ProcessDomainType
    {
        eProcess,
        eDomain
    }

    /// <summary>
    /// A byte counter as the service reports it, with the rate between its last two readings.
    /// </summary>
    public interface IBandwidthInfo
    {
        long Bandwidth { get; }
        long Rate { get; }
    }

    public interface ILatencyInfo
    {
        long Newest();
    }

    public interface IProcessDomainInfo
    {
        string Name { get; }
        ProcessDomainType Type { get; }
        string Category { get; set; }
        bool Hidden { get; set; }
        bool Pinned { get; set; }
        int Priority { get; set; }
        RuleState RuleState { get; set; }
        int BandwidthLimitUp { get; set; }
        int BandwidthLimitDown { get; set; }
        int ID { get; set; }
        bool Active { get; set; }
        string Description { get; set; }
        string ImagePath { get; set; }
        IBandwidthInfo BandwidthUp { get; set; }
        IBandwidthInfo BandwidthDown { get; set; }
        IBandwidthInfo BandwidthDroppedUp { get; }
        IBandwidthInfo BandwidthDroppedDown { get; }
        ILatencyInfo AverageLatencyUp { get; }
        ILatencyInfo AverageLatencyDown { get; }
        void UpdateBandwidthAndLatency(long lBandwidthUp, long lBandwidthDown, long lBandwidthDroppedUp, long lBandwidthDroppedDown, long lLatencyUp, long lLatencyDown);
    }

    internal class BandwidthInfo : IBandwidthInfo
    {
        public long Bandwidth
        {
            get;
            private set;
        }

        /// <summary>
        /// Bytes per second between the previous reading and the latest; 0 until there are two.
        /// </summary>
        public long Rate
        {
            get;
            private set;
        }

        internal DateTime Time
        {
            get;
            private set;
        }

        internal BandwidthInfo(long lBandwidth, DateTime dtTime)
        {
            Bandwidth = lBandwidth;
            Time = dtTime;
        }

        internal void Add(long lBandwidth, DateTime dtTime)
        {
            double dSeconds = (dtTime - Time).TotalSeconds;
            if (dSeconds > 0)
            {
                Rate = (long)((lBandwidth - Bandwidth) / dSeconds);
            }
            Bandwidth = lBandwidth;
            Time = dtTime;
        }

        /// <summary>
        /// A new reading that follows this one, leaving this one as it was.
        /// </summary>
        internal BandwidthInfo Next(BandwidthInfo bandwidthInfo)
        {
            BandwidthInfo next = new BandwidthInfo(Bandwidth, Time);
            next.Add(bandwidthInfo.Bandwidth, bandwidthInfo.Time);
            return next;
        }
    }

    internal class LatencyInfo : ILatencyInfo
    {
        private long _lNewest = 0;

        public long Newest()
        {
            return _lNewest;
        }

        internal void Add(long lLatency)
        {
            _lNewest = lLatency;
        }
    }

    //
    // A process or domain with its traffic and the rule the service holds for it.
    //
    internal class ProcessDomainInfo : IProcessDomainInfo
    {
        public string Name { get; private set; }
        public ProcessDomainType Type { get; private set; }
        public string Category { get; set; }
        public bool Hidden { get; set; }
        public bool Pinned { get; set; }
        public int Priority { get; set; }
        public RuleState RuleState { get; set; }
        public int BandwidthLimitUp { get; set; }
        public int BandwidthLimitDown { get; set; }
        public int ID { get; set; }
        public bool Active { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
        public IBandwidthInfo BandwidthUp { get; set; }
        public IBandwidthInfo BandwidthDown { get; set; }
        public IBandwidthInfo BandwidthDroppedUp { get; private set; }
        public IBandwidthInfo BandwidthDroppedDown { get; private set; }
        public ILatencyInfo AverageLatencyUp { get; private set; }
        public ILatencyInfo AverageLatencyDown { get; private set; }

        /// <summary>
        /// The rule's values (regex, hidden, pinned, priority, limits) describe the entry; the
        /// list's own regex, hidden and pinned values are the service's view of the same rule.
        /// A tracking type other than 0 marks an entry that the driver is tracking now.
        /// </summary>
        internal ProcessDomainInfo(string strName, string strRuleRegex, string strRegex, string strCategory, ProcessDomainType eType, bool bListHidden, int iListPinned,
                                   bool bHidden, bool bPinned, RuleState eRuleState, int iBandwidthLimitUp, int iBandwidthLimitDown, int iPriority,
                                   long lBandwidth, long lBandwidthUp, long lBandwidthDown, int iTrackingId, int iTrackingType)
        {
            DateTime dtNow = DateTime.Now;
            Name = strName;
            Type = eType;
            Category = strCategory;
            Hidden = bHidden;
            Pinned = bPinned;
            RuleState = eRuleState;
            BandwidthLimitUp = iBandwidthLimitUp;
            BandwidthLimitDown = iBandwidthLimitDown;
            Priority = iPriority;
            ID = iTrackingId;
            Active = iTrackingType != 0;
            Description = "";
            ImagePath = "";
            BandwidthUp = new BandwidthInfo(lBandwidthUp, dtNow);
            BandwidthDown = new BandwidthInfo(lBandwidthDown, dtNow);
            BandwidthDroppedUp = new BandwidthInfo(0, dtNow);
            BandwidthDroppedDown = new BandwidthInfo(0, dtNow);
            AverageLatencyUp = new LatencyInfo();
            AverageLatencyDown = new LatencyInfo();
        }

        /// <summary>
        /// Feeds one new reading of each counter, taken now, into this entry's history.
        /// </summary>
        public void UpdateBandwidthAndLatency(long lBandwidthUp, long lBandwidthDown, long lBandwidthDroppedUp, long lBandwidthDroppedDown, long lLatencyUp, long lLatencyDown)
        {
            DateTime dtNow = DateTime.Now;
            ((BandwidthInfo)BandwidthUp).Add(lBandwidthUp, dtNow);
            ((BandwidthInfo)BandwidthDown).Add(lBandwidthDown, dtNow);
            ((BandwidthInfo)BandwidthDroppedUp).Add(lBandwidthDroppedUp, dtNow);
            ((BandwidthInfo)BandwidthDroppedDown).Add(lBandwidthDroppedDown, dtNow);
            ((LatencyInfo)AverageLatencyUp).Add(lLatencyUp);
            ((LatencyInfo)AverageLatencyDown).Add(lLatencyDown);
        }
    }
}
