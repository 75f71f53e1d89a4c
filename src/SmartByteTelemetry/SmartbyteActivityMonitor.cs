/*
 * Polls a network service about once a second on a background worker and, while bandwidth control
 * is on, refreshes connected-network data, per-process traffic and category priorities, then
 * raises telemetry events through the form. The constructor and connection-change events start or
 * stop the worker. Each pass fetches a fresh process list under the lock on the name dictionary
 * and merges it into that dictionary. Download rates are summed to spot more than 90 percent use
 * by traffic of several priorities. Limit changes are also reported, and both events are throttled
 * by one static interval, 600 seconds by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using KillerService;
using KillerUtils;


namespace SmartByteTelemetry
{
    class SmartbyteActivityMonitor
    {
        delegate void InvokeDelegate();
        /// <summary>
        /// Static, so every instance shares one service connection, created when the class is first
        /// used.
        /// </summary>
        public static IKillerNetworkService _IKillerNetworkService = KillerNetworkServiceFactory.CreateService();
        /// <summary>
        /// Static and overwritten by the worker at the start of every pass.
        /// </summary>
        private static bool _bBandwidthControlEnabled = false;

        KillerBackgroundWorker _backgroundWorker;

        /// <summary>
        /// GetProcessDomainlist replaces this list by ref each pass, so it is guarded by locking
        /// the name dictionary rather than the list itself.
        /// </summary>
        List<IProcessDomainInfo> _listProcessDomainInfo = new List<IProcessDomainInfo>();
        /// <summary>
        /// Entries are added or overwritten by name each pass but never removed; the dictionary
        /// also serves as the lock for category updates.
        /// </summary>
        Dictionary<string, ICategoryInfo> _dictCategoryNameToCategoryInfo = new Dictionary<string, ICategoryInfo>();
        const string _strDefaultCategory = "Default";
        INetworkInfo _networkInfoConnected;
        int _iNumberNetworksConnected;
        Form1 _form;
        
        /// <summary>
        /// -1 means not yet known; it stays -1 until a category named Default is found.
        /// </summary>
        int _iPriorityDefault = -1;
        /// <summary>
        /// Limits seen in the previous pass, with -1 meaning unknown; they are compared with each
        /// new reading to detect a change.
        /// </summary>
        long _lUploadLimit = -1;
        long _lDownloadLimit = -1;
        /// <summary>
        /// Both timestamps start at construction time, so neither event can be sent until the
        /// reporting interval has passed after startup.
        /// </summary>
        DateTime _dateTimeLastReported_BandwidthChanged = DateTime.Now;
        DateTime _dateTimeLastReported_Over90BandwidthPercentUsage = DateTime.Now;
        static int _iSecondsReportingFrequency = 600;
        const long _lPercentDownloadToReport = 90;
        const bool _bRequireMultiplePrioritiesToHaveBandwidth = true;
        /// <summary>
        /// Used as the default priority when the Default category itself reports -1.
        /// </summary>
        const int DEFAULTPRIORITYVALUE = 4;
        /// <summary>
        /// Keeps the first object seen for each process name and updates it in place, so that
        /// object lives across passes; it is also the lock shared with ServiceDisconnected.
        /// </summary>
        Dictionary<string, IProcessDomainInfo> _dictionaryNameToProcessDomainInfo = new Dictionary<string, IProcessDomainInfo>();

        /// <summary>
        /// Subscribes to connection changes before Initialize, then starts the worker if the
        /// service is already connected; otherwise the disconnect path clears the list and requests
        /// cancellation of an idle worker.
        /// </summary>
        internal SmartbyteActivityMonitor(Form1 f)
        {
            _backgroundWorker = new KillerBackgroundWorker();
            _form = f;

            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.WorkerReportsProgress = true;

            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(BackgroundWorker_DoWork);
            _backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);

            _IKillerNetworkService.ServiceConnectionChangedState += new System.EventHandler<ServiceConnectionStateEventArgs>(Service_ConnectionChangedState);

            _IKillerNetworkService.Initialize();
            if (_IKillerNetworkService.ServiceConnected())
            {
                ServiceConnected();
            }
            else
                ServiceDisconnected();
        }

        /// <summary>
        /// No range check; with zero or a negative value the throttle passes whenever any time has
        /// elapsed since the last report.
        /// </summary>
        public static void SetSecondsReportingFrequency(int iSecondsReportingFrequency)
        {
            _iSecondsReportingFrequency = iSecondsReportingFrequency;
        }

        public static int GetSecondsReportingFrequency()
        {
            return _iSecondsReportingFrequency;
        }
        private void _backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Keeps the count and the first connected network, whose limits are queried later; a null
        /// list leaves both previous values, an empty list sets the network to null.
        /// </summary>
        private void UpdateConnectedNetworkInformation()
        {
            List<INetworkInfo> networkInfoConnectedList = _IKillerNetworkService.NetworkManager.GetCurrentlyConnectedNetworkInfoList();
            if (networkInfoConnectedList != null)
            {
                _iNumberNetworksConnected = networkInfoConnectedList.Count;

                _networkInfoConnected = null;
                if (networkInfoConnectedList.Count > 0)
                    _networkInfoConnected = networkInfoConnectedList[0];

            }
        }



        /// <summary>
        /// Loops until cancellation is requested; an exception in a pass is swallowed, so the next
        /// pass still runs. While bandwidth control is off, a pass only re-reads that flag.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            if (worker != null)
            {
                while (!worker.CancellationPending)
                {
                    try
                    {
                        _IKillerNetworkService.ConfigurationManager.GetBandwidthControlEnabled(out _bBandwidthControlEnabled);
                        if (_bBandwidthControlEnabled)
                        {
                            // update all the data
                            _IKillerNetworkService.NetworkManager.RefreshCachedData();

                            // update the connected network information
                            UpdateConnectedNetworkInformation();

                            // The fetch replaces the list, so the lock is taken on the
                            // dictionary, which stays; it is held through AnalyzeActivity and
                            // ServiceDisconnected takes it to clear the list.
                            lock (_dictionaryNameToProcessDomainInfo)
                            {
                                // AnalyzeActivity runs only when the fetch reports success, and it
                                // runs under the same lock, so it sees the list just fetched.
                                if (_IKillerNetworkService.RulesManager.GetProcessDomainlist(true, ref _listProcessDomainInfo))
                                {
                                    AnalyzeActivity();
                                }
                            }

                            lock (_dictCategoryNameToCategoryInfo)
                            {
                                // A fresh list each pass; the service fills it by ref.
                                List<ICategoryInfo> listCategoryInfo = new List<ICategoryInfo>();
                                _IKillerNetworkService.CategoriesManager.GetCategoryList(ref listCategoryInfo);

                                for (int i = 0; i < listCategoryInfo.Count; i++)
                                {
                                    ICategoryInfo categoryInfo = listCategoryInfo[i];
                                    if (categoryInfo != null)
                                    {
                                        // The indexer overwrites rather than adding, so a repeated
                                        // name does not throw; null entries are skipped.
                                        _dictCategoryNameToCategoryInfo[categoryInfo.Name] = categoryInfo;
                                    }
                                }

                                ICategoryInfo categoryInfoDefault = null;
                                // Without a Default category the previous default priority stays,
                                // which is -1 before the first match.
                                if (_dictCategoryNameToCategoryInfo.TryGetValue(_strDefaultCategory, out categoryInfoDefault) && categoryInfoDefault != null)
                                {
                                    _iPriorityDefault = categoryInfoDefault.Priority;
                                    if (_iPriorityDefault == -1)
                                        _iPriorityDefault = DEFAULTPRIORITYVALUE;

                                }
                            }
                        } // end if bandwidth control enabled
                    }
                    catch (Exception)
                    {
                    }
                    // Sleeps after every pass, failed ones included, so a cancellation is noticed
                    // after the current pass plus at most one second.
                    Thread.Sleep(1000);
                }
            }
        }
        /// <summary>
        /// Unsubscribes first, so a later connection event cannot restart the worker; the stop
        /// request does not wait for the loop to end.
        /// </summary>
        public void Shutdown()
        {
            _IKillerNetworkService.ServiceConnectionChangedState -= Service_ConnectionChangedState;
            StopBackgroundThread();
        }
        private void StartBackgroundThread()
        {
            // The worker must be idle here; BackgroundWorker throws InvalidOperationException if
            // it is already running.
            _backgroundWorker.RunWorkerAsync();
        }
        private void StopBackgroundThread()
        {

            // Only sets CancellationPending; the loop exits at its next check.
            _backgroundWorker.CancelAsync();
        }
        private void ServiceConnected()
        {
            StartBackgroundThread();
        }
        /// <summary>
        /// The list is cleared before the stop request, once the worker is out of its pass's
        /// analysis.
        /// </summary>
        private void ServiceDisconnected()
        {
            lock (_dictionaryNameToProcessDomainInfo)
            {
                _listProcessDomainInfo.Clear();
            }
            StopBackgroundThread();
        }
        private void Service_ConnectionChangedState(object sender, ServiceConnectionStateEventArgs serviceconnectionStateEventArgs)
        {
            // Null event arguments are ignored.
            if (serviceconnectionStateEventArgs != null)
            {
                if (serviceconnectionStateEventArgs.Connected)
                {
                    ServiceConnected();
                }
                else
                {
                    ServiceDisconnected();
                }

            }

        }



        /// <summary>
        /// Reads the connected network's current limits; if either comes back -1, that direction
        /// takes the default interface limit, and the result then comes from the defaults call.
        /// Example: current (-1, 5000) with defaults (2000, 8000) yields upload 2000, download
        /// 5000. If the first call fails, the out values are whatever it left.
        /// </summary>
        private bool GetUploadDownloadLimits(out long lUploadLimit, out long lDownloadLimit)
        {
            lUploadLimit = -1;
            lDownloadLimit = -1;
            bool bReturn = _IKillerNetworkService.NetworkManager.GetCurrentUploadDownloadLimits(_networkInfoConnected, ref lUploadLimit, ref lDownloadLimit);
            if (bReturn)
            {
                if (lUploadLimit == -1 || lDownloadLimit == -1)
                {
                    long lDefaultUploadLimit;
                    long lDefaultDownloadLimit;
                    bReturn = _IKillerNetworkService.NetworkManager.GetDefaultNetworkInterfaceLimits(out lDefaultUploadLimit, out lDefaultDownloadLimit);
                    if (lUploadLimit == -1)
                        lUploadLimit = lDefaultUploadLimit;
                    if (lDownloadLimit == -1)
                        lDownloadLimit = lDefaultDownloadLimit;

                }

            }

            return bReturn;

        }

        /// <summary>
        /// Copies the new snapshot's fields into the object kept in the dictionary, feeding the new
        /// bandwidth and newest latency into the existing object's history.
        /// </summary>
        private void UpdateItem(IProcessDomainInfo processDomainInfoExisting, IProcessDomainInfo processDomainInfoNew)
        {
            processDomainInfoExisting.Active = processDomainInfoNew.Active;
            processDomainInfoExisting.ID = processDomainInfoNew.ID;
            processDomainInfoExisting.RuleState = processDomainInfoNew.RuleState;
            processDomainInfoExisting.Description = processDomainInfoNew.Description;
            processDomainInfoExisting.ImagePath = processDomainInfoNew.ImagePath;

            processDomainInfoExisting.UpdateBandwidthAndLatency(processDomainInfoNew.BandwidthUp.Bandwidth,
                                                                processDomainInfoNew.BandwidthDown.Bandwidth,
                                                                processDomainInfoNew.BandwidthDroppedUp.Bandwidth,
                                                                processDomainInfoNew.BandwidthDroppedDown.Bandwidth,
                                                                processDomainInfoNew.AverageLatencyUp.Newest(),
                                                                processDomainInfoNew.AverageLatencyDown.Newest()
                                                               );

            processDomainInfoExisting.Priority = processDomainInfoNew.Priority;
            processDomainInfoExisting.BandwidthLimitUp = processDomainInfoNew.BandwidthLimitUp;
            processDomainInfoExisting.BandwidthLimitDown = processDomainInfoNew.BandwidthLimitDown;
            processDomainInfoExisting.Pinned = processDomainInfoNew.Pinned;
            // After these two lines the fresh list entry and the dictionary entry share the
            // existing object's bandwidth objects.
            processDomainInfoNew.BandwidthUp = processDomainInfoExisting.BandwidthUp;
            processDomainInfoNew.BandwidthDown = processDomainInfoExisting.BandwidthDown;


        }

        /// <summary>
        /// Merges by Name: known names are updated in place, new names added, and names absent from
        /// the list removed. Iterating from the end means a name listed twice is added from its
        /// later entry and then updated from its earlier one.
        /// </summary>
        private void UpdateDictionaryOfKnownProcessDomainInfos(List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // Snapshot of the dictionary before merging; whatever remains in it after the loop is
            // stale.
            Dictionary<string, IProcessDomainInfo> dictionaryTemp = new Dictionary<string, IProcessDomainInfo>(_dictionaryNameToProcessDomainInfo);
            for (int i = listProcessDomainInfo.Count - 1; i >= 0; i--)
            {
                IProcessDomainInfo processDomainInfoExisting = null;

                if (_dictionaryNameToProcessDomainInfo.TryGetValue(listProcessDomainInfo[i].Name, out processDomainInfoExisting))
                {
                    UpdateItem(processDomainInfoExisting, listProcessDomainInfo[i]);

                    // we remove from temp dictionary because we found it in the new dictionary
                    // all that's left in the temp dictionary are old ones we need to remove from
                    // the current dictionary
                    dictionaryTemp.Remove(listProcessDomainInfo[i].Name);


                }
                else
                    _dictionaryNameToProcessDomainInfo.Add(listProcessDomainInfo[i].Name, listProcessDomainInfo[i]);
            }
            foreach (IProcessDomainInfo p in dictionaryTemp.Values)
            {
                _dictionaryNameToProcessDomainInfo.Remove(p.Name);
            }
        }


        /// <summary>
        /// Runs with the dictionary lock held. Reports limit changes, merges the list, then sums
        /// each process's download rate to decide whether to report high usage.
        /// </summary>
        private void AnalyzeActivity()
        {
            int iPriorityReceivingTraffic = -1;
            bool bReceivingTrafficFromMultiplePriorities = false;
            long lNumberBytesPerSecondDownloadCurrentlyUsed = 0;


            long lDownload_BytesPerSec = -1;
            long lUpload_BytesPerSec = -1;
            // The return value is ignored, so either limit may still be -1 here.
            GetUploadDownloadLimits(out lUpload_BytesPerSec, out lDownload_BytesPerSec);

            TimeSpan ts = DateTime.Now - _dateTimeLastReported_BandwidthChanged;
            // A direction counts as changed only when both its old and new values are known, so
            // the first pass, whose previous values are -1, never reports.
            if (((_lDownloadLimit != -1 && lDownload_BytesPerSec != -1 && _lDownloadLimit != lDownload_BytesPerSec) ||
                (_lUploadLimit != -1 && lUpload_BytesPerSec != -1 && _lUploadLimit != lUpload_BytesPerSec))
                )
            {
                if (ts.TotalSeconds > SmartbyteActivityMonitor.GetSecondsReportingFrequency())
                {
                    if (_form != null)
                    {

                        _form.LogAndSendMessage(DellTelemetryWrapper.eEventID.SmartByte_SettingsChanged, 
                            Form1.StringArrayToDictionary(new string[] {"BandwidthChanged=True", "NewD="+ lDownload_BytesPerSec.ToString(), 
                            "NewU=" + lUpload_BytesPerSec.ToString()}));
                      // The timestamp moves only when a message is sent; a change within the
                      // interval is dropped, since the limits are overwritten just below.
                      _dateTimeLastReported_BandwidthChanged = DateTime.Now;
                    }
                }
            }

            // Stored on every pass, whether or not anything was reported.
            _lDownloadLimit = lDownload_BytesPerSec;
            _lUploadLimit = lUpload_BytesPerSec;

            UpdateDictionaryOfKnownProcessDomainInfos(_listProcessDomainInfo);
            foreach (IProcessDomainInfo processDomainInfo in _dictionaryNameToProcessDomainInfo.Values)
            {
                long lNumberBytesPerSecondDownload = processDomainInfo.BandwidthDown.Rate;
                // Processes with no download traffic affect neither the priority check nor the
                // sum.
                if (lNumberBytesPerSecondDownload > 0)
                {
                    int iPriority = processDomainInfo.Priority;
                    if (iPriority == -1)
                        iPriority = _iPriorityDefault;


                    // Compares with the last priority seen, not the first; once set, the flag
                    // stays true for the pass. Example: priorities 2, 2, 5 set it at the third
                    // process.
                    if (iPriorityReceivingTraffic != -1 && iPriorityReceivingTraffic != iPriority)
                    {
                        bReceivingTrafficFromMultiplePriorities = true;

                    }
                    iPriorityReceivingTraffic = iPriority;

                    // Each process adds at most the full limit, though several together can exceed
                    // it. Example: limit 1000 with rates 1500 and 400 sums to 1000 + 400 = 1400.
                    if (lDownload_BytesPerSec > 0 && processDomainInfo.BandwidthDown.Rate > lDownload_BytesPerSec)
                        lNumberBytesPerSecondDownloadCurrentlyUsed += lDownload_BytesPerSec;
                    else
                        lNumberBytesPerSecondDownloadCurrentlyUsed += processDomainInfo.BandwidthDown.Rate;

                }
            }
            if (lDownload_BytesPerSec > 0)
            {
                // Integer percentage, truncated: 1400 * 100 / 1000 = 140, while a sum of 905 gives
                // 90, which does not exceed the threshold.
                long lPercent = ((lNumberBytesPerSecondDownloadCurrentlyUsed * 100) / lDownload_BytesPerSec);
                ts = DateTime.Now - _dateTimeLastReported_Over90BandwidthPercentUsage;

                // A report needs usage above 90 percent, traffic from at least two priorities, a
                // form, and a full interval since the last report of this kind.
                if (lPercent > _lPercentDownloadToReport && bReceivingTrafficFromMultiplePriorities &&
                    _form != null && ts.TotalSeconds > SmartbyteActivityMonitor.GetSecondsReportingFrequency())
                {
                    _form.LogAndSendMessage(DellTelemetryWrapper.eEventID.Over90BandwidthPercentUsage, Form1.StringArrayToDictionary(new string[] {
                        "AdditionalData1=90%"}));
                    _dateTimeLastReported_Over90BandwidthPercentUsage = DateTime.Now;

                }
            }
        }
    }
}
