using System.Collections.Generic;

namespace KillerService
{
    internal interface IProcessDomainRateTracking
    {
        bool EnableRateTracking { get; set; }
        List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo);
    }

    /// <summary>
    /// Gives each entry of a process and domain list its rate, from the same entry (same name and
    /// type) in the list before it.
    /// </summary>
    internal class ProcessDomainRateTracking : IProcessDomainRateTracking
    {
        private Dictionary<string, IProcessDomainInfo> _dictionaryPrevious = null;

        private bool _bEnableRateTracking = true;
        public bool EnableRateTracking
        {
            get
            {
                return _bEnableRateTracking;
            }
            set
            {
                // Switching off forgets the previous list, so rates start again from 0.
                _bEnableRateTracking = value;
                _dictionaryPrevious = null;
            }
        }

        private static string Key(IProcessDomainInfo processDomainInfo)
        {
            return processDomainInfo.Type + ":" + processDomainInfo.Name;
        }

        /// <summary>
        /// Rate is the byte difference over the time between the two lists. Entries of the previous
        /// list are left as they were.
        /// </summary>
        public List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo)
        {
            if (!_bEnableRateTracking)
            {
                return listProcessDomainInfo;
            }
            Dictionary<string, IProcessDomainInfo> dictionaryCurrent = new Dictionary<string, IProcessDomainInfo>();
            foreach (IProcessDomainInfo processDomainInfo in listProcessDomainInfo)
            {
                string strKey = Key(processDomainInfo);
                IProcessDomainInfo processDomainInfoPrevious;
                if (_dictionaryPrevious != null && _dictionaryPrevious.TryGetValue(strKey, out processDomainInfoPrevious))
                {
                    processDomainInfo.BandwidthUp = ((BandwidthInfo)processDomainInfoPrevious.BandwidthUp).Next((BandwidthInfo)processDomainInfo.BandwidthUp);
                    processDomainInfo.BandwidthDown = ((BandwidthInfo)processDomainInfoPrevious.BandwidthDown).Next((BandwidthInfo)processDomainInfo.BandwidthDown);
                }
                dictionaryCurrent[strKey] = processDomainInfo;
            }
            _dictionaryPrevious = dictionaryCurrent;
            return listProcessDomainInfo;
        }
    }
}
