/*
 * Reads and writes user interface settings stored as named configuration attributes, for example
 * sort order, notification counters and a browser process list. The caching mode is fixed at
 * construction. When caching, the constructor loads every attribute once, and the getters return
 * the in-memory fields. When not caching, each getter reads the store again on every call. Setters
 * always update the field and then write to the store. Per-network counters live in a dictionary
 * keyed by a prefixed attribute name. Initialize clears that dictionary after loading.
 */
using System.Collections.Generic;
using KillerNetworkServiceLib;

namespace KillerService
{
	//
	// This class is internal and users of this service should not directly create one of these.
	//
	// This class is simply repsonsible for reading and writing the user's Network Manager Killer settings.
	//
	internal class KillerSettings : IKillerSettings
	{
		//
		// Constant attribute names used for accessing Configuration.dat entries for attributes
		//
		private static readonly string _strDomainNoRulePinned					= "DomainNoRulePinned";
		/// <summary>
		/// Each string here is the exact attribute name used in the store. Renaming one makes
		/// existing stored values unreachable, and reads then fall back to defaults.
		/// </summary>
		private static readonly string _strShowAllApplicationsDomains			= "ShowAllApplicationsDomains";
		private static readonly string _strSortAscending						= "SortAscending";
		private static readonly string _strSortColumnNumber						= "SortColumnNumber";
		private static readonly string _strDisplayItemLifeTimeCleanupDelay		= "DisplayItemLifeTimeCleanupDelay";
		private static readonly string _strMaxNumberTimesToDisplayUserNeedsBandwidthValues	= "MaxNumberTimesToDisplayUserNeedsBandwidthValues";
		private static readonly string _strNumberTimesDisplayedMultiInterfaceNotificationOnEnable	= "NumberTimesDisplayedMultiInterfaceNotificationOnEnable";
		private static readonly string _strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange	= "NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange";
		/// <summary>
		/// The full attribute name is this prefix plus the network name. For network "Home" the key
		/// becomes "NumberTimesDisplayedUserNeedsBandwidthValues_Home".
		/// </summary>
		private static readonly string _NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix = "NumberTimesDisplayedUserNeedsBandwidthValues_";
		private static readonly string _strProcessesPrefixedWithOther			= "ProcessesPrefixedWithOther";
		private static readonly string _strAutomaticPriorityMapping				= "AutomaticPriorityMapping";
		private static readonly string _strBrowserProcessesList_Config			= "BrowserProcessesList";

		//
		// Constant values used for default numeric Configuration.dat entries
		//
		private static readonly int _iDisplayItemLifeTimeCleanupDelay_DefaultValue = 60;  // In seconds
		private static readonly int _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue = 5;  // 5 Times
		private static readonly int _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue = 0;  // 0 times
		private static readonly int _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue = 0;  // 0 times
		private static readonly int _NumberTimesDisplayedUserNeedsBandwidthValues_DefaultValue = 0; // 0 Times
		private static readonly bool _bProcessesPrefixedWithOther_DefaultValue = false;  // false
		private static readonly bool _bAutomaticPriorityMapping_DefaultValue = true;  // true

		//
		// Constant values used for default string Configuration.dat entries
		//
		private static readonly string _strBrowserProcessesList_DefaultValue = "chrome.exe,iexplore.exe,microsoftedge.exe,microsoftedgecp.exe,firefox.exe,safari.exe,opera.exe";

		//
		// Private member variable
		//
		private bool _bCached = true;

		//
		// Cached values
		//
		private bool _bDomainNoRulePinned = false;
		private bool _bShowAllApplicationsDomains = false;
		private bool _bSortAscending = true;
		private bool _bProcessesPrefixedWithOther = _bProcessesPrefixedWithOther_DefaultValue;
		private bool _bAutomaticPriorityMapping = _bAutomaticPriorityMapping_DefaultValue;
		/// <summary>
		/// The default sort column is 3. Initialize passes this field's current value as the
		/// default for the sort column, and the uncached getter uses a literal 3, so both paths
		/// agree only while this initializer stays 3.
		/// </summary>
		private int _iSortColumnNumber = 3;
		private int _iDisplayItemLifeTimeCleanupDelay = _iDisplayItemLifeTimeCleanupDelay_DefaultValue;
		private int _iMaxNumberTimesToDisplayUserNeedsBandwidthValues = _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue;
		private int _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue;
		private int _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue;
		private string _strBrowserProcessesList = _strBrowserProcessesList_DefaultValue;
		/// <summary>
		/// Holds the per-network display counters, keyed by the full prefixed attribute name rather
		/// than the bare network name. Entries are added on reads and writes in both modes, but
		/// lookups use it only in cached mode.
		/// </summary>
		private Dictionary<string, int> _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork = new Dictionary<string, int>();

		/// <summary>
		/// Returns bDefault whenever the controller reports failure. The out argument is
		/// overwritten by the callee, so the early assignment alone does not preserve the default,
		/// and the explicit reset after the call does. The int and string overloads below work the
		/// same way.
		/// </summary>
		private bool GetConfigurationAttribute(string strAttributeName, bool bDefault)
		{
			bool bValue = bDefault;

			if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out bValue, true))
			{
				bValue = bDefault;
			}

			return bValue;
		}

		private int GetConfigurationAttribute(string strAttributeName, int iDefault)
		{
			int iValue = iDefault;

			if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out iValue, true))
			{
				iValue = iDefault;
			}

			return iValue;
		}

		private string GetConfigurationAttribute(string strAttributeName, string strDefault)
		{
			string strValue = strDefault;

			if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out strValue, true))
			{
				strValue = strDefault;
			}

			return strValue;
		}

		/// <summary>
		/// Loads every scalar attribute in one pass, each with its own default. Only the cached
		/// constructor calls it. The per-network counters are not loaded here. They fill in one at
		/// a time on first request.
		/// </summary>
		private void Initialize()
		{
			_bDomainNoRulePinned = GetConfigurationAttribute(_strDomainNoRulePinned, false);
			_bShowAllApplicationsDomains = GetConfigurationAttribute(_strShowAllApplicationsDomains, false);
			_bSortAscending = GetConfigurationAttribute(_strSortAscending, true);
			_iSortColumnNumber = GetConfigurationAttribute(_strSortColumnNumber, _iSortColumnNumber);
			_iDisplayItemLifeTimeCleanupDelay = GetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, _iDisplayItemLifeTimeCleanupDelay_DefaultValue);
			_iMaxNumberTimesToDisplayUserNeedsBandwidthValues = GetConfigurationAttribute(_strMaxNumberTimesToDisplayUserNeedsBandwidthValues, _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue);
			_iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue);
			_iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue);
			_bProcessesPrefixedWithOther = GetConfigurationAttribute(_strProcessesPrefixedWithOther, _bProcessesPrefixedWithOther_DefaultValue);
			_bAutomaticPriorityMapping = GetConfigurationAttribute(_strAutomaticPriorityMapping, _bAutomaticPriorityMapping_DefaultValue);
			_strBrowserProcessesList = GetConfigurationAttribute(_strBrowserProcessesList_Config, _strBrowserProcessesList_DefaultValue);

			// Forget about any stored values
			_dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork.Clear();
		}

		//
		// Pass true into bCached if this object will cache the attributes for fast lookups but at the risk that data may be out of sync.
		//
		internal KillerSettings(bool bCached)
		{
			// With bCached false, the fields keep their initializer values and are never loaded.
			// Setters still write to them, but the getters ignore them.
			_bCached = bCached;
			if (_bCached)
			{
				Initialize();
			}
		}

		public bool DomainNoRulePinned
		{
			get
			{
				if (_bCached)
				{
					return _bDomainNoRulePinned;
				}
				return GetConfigurationAttribute(_strDomainNoRulePinned, false);
			}

			// Updates the field first, then writes to the store. The controller's return value is
			// not checked, so a failed write still leaves the new value in the cached field. All
			// setters in this class follow this pattern.
			set
			{
				_bDomainNoRulePinned = value;
				BWCServiceController.SetConfigurationAttribute(_strDomainNoRulePinned, value, true);
			}
		}

		public bool ShowAllApplicationsDomains
		{
			get
			{
				if (_bCached)
				{
					return _bShowAllApplicationsDomains;
				}
				return GetConfigurationAttribute(_strShowAllApplicationsDomains, false);
			}

			set
			{
				_bShowAllApplicationsDomains = value;
				BWCServiceController.SetConfigurationAttribute(_strShowAllApplicationsDomains, value, true);
			}
		}

		public bool SortAscending
		{
			get
			{
				if (_bCached)
				{
					return _bSortAscending;
				}
				return GetConfigurationAttribute(_strSortAscending, true);
			}

			set
			{
				_bSortAscending = value;
				BWCServiceController.SetConfigurationAttribute(_strSortAscending, value, true);
			}
		}

		public int SortColumnNumber
		{
			get
			{
				if (_bCached)
				{
					return _iSortColumnNumber;
				}
				return GetConfigurationAttribute(_strSortColumnNumber, 3);
			}

			set
			{
				_iSortColumnNumber = value;
				BWCServiceController.SetConfigurationAttribute(_strSortColumnNumber, value, true);
			}
		}

		public int DisplayItemLifeTimeCleanupDelay
		{
			get
			{
				if (_bCached)
				{
					return _iDisplayItemLifeTimeCleanupDelay;
				}
				return GetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, _iDisplayItemLifeTimeCleanupDelay_DefaultValue);
			}

			set
			{
				_iDisplayItemLifeTimeCleanupDelay = value;
				BWCServiceController.SetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, value, true);
			}
		}

		/// <summary>
		/// Read-only. It falls back to 5 when the attribute is missing or unreadable.
		/// </summary>
		public int MaxNumberTimesToDisplayUserNeedsBandwidthValues
		{
			get
			{
				if (_bCached)
				{
					return _iMaxNumberTimesToDisplayUserNeedsBandwidthValues;
				}
				return GetConfigurationAttribute(_strMaxNumberTimesToDisplayUserNeedsBandwidthValues, _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue);
			}
		}

		/// <summary>
		/// In cached mode the dictionary is checked first, and a hit skips the store. A miss reads
		/// the store with a default of 0 and records the result. In uncached mode the lookup is
		/// skipped, so the store is read every time. A null strNetwork makes the key the bare
		/// prefix.
		/// </summary>
		public int GetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork)
		{
			int iNumberTimesDisplayed = 0;
			bool bFoundInCache = false;
			if (_bCached)
			{
				bFoundInCache = _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork.TryGetValue(_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork, out iNumberTimesDisplayed);
			}
			if (!bFoundInCache)
			{
				iNumberTimesDisplayed = GetConfigurationAttribute(_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork, _NumberTimesDisplayedUserNeedsBandwidthValues_DefaultValue);
				// Cache the value for next time
				_dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork[_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork] = iNumberTimesDisplayed;
			}
			return iNumberTimesDisplayed;
		}

		/// <summary>
		/// Writes the dictionary before the store, so a cached reader sees the new count at once
		/// even if the store write fails.
		/// </summary>
		public void SetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork, int iTimes)
		{
			// Cache the value
			_dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork[_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork] = iTimes;
			// Store it
			BWCServiceController.SetConfigurationAttribute(_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork, iTimes, true);
		}


		/// Multi-Interface stuff

		public int NumberTimesDisplayedMultiInterfaceNotificationOnEnable
		{
			get
			{
				if (_bCached)
				{
					return _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable;
				}
				return GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue);
			}

			set
			{
				_iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = value;
				BWCServiceController.SetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, value, true);
			}
		}

		public int NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange
		{
			get
			{
				if (_bCached)
				{
					return _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange;
				}
				return GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue);
			}

			set
			{
				_iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = value;
				BWCServiceController.SetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, value, true);
			}
		}

		/// <summary>
		/// Read-only here.
		/// </summary>
		public bool ProcessesPrefixedWithOther
		{
			// No setter exists, so this value can only change through the store and is seen here
			// only after a new object is built, or on every read when uncaching.
			get
			{
				if (_bCached)
				{
					return _bProcessesPrefixedWithOther;
				}
				return GetConfigurationAttribute(_strProcessesPrefixedWithOther, _bProcessesPrefixedWithOther_DefaultValue);
			}
		}

        public bool AutomaticPriorityMapping
        {
            get
            {
                if (_bCached)
                {
                    return _bAutomaticPriorityMapping;
                }
                return GetConfigurationAttribute(_strAutomaticPriorityMapping, _bAutomaticPriorityMapping_DefaultValue);
            }

            set
            {
                _bAutomaticPriorityMapping = value;
                BWCServiceController.SetConfigurationAttribute(_strAutomaticPriorityMapping, value, true);
            }
        }

        /// <summary>
        /// Read-only. It returns the stored comma-separated list, or the default list when the
        /// attribute cannot be read. No parsing happens here.
        /// </summary>
        public string BrowserProcessesList
		{
			get
			{
				if (_bCached)
				{
					return _strBrowserProcessesList;
				}
				return GetConfigurationAttribute(_strBrowserProcessesList_Config, _strBrowserProcessesList_DefaultValue);
			}
		}
	}
}
