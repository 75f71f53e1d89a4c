/*
 * Acts as the single entry point to the network service. The factory builds an object that relays
 * the controller's connection-state changes to its own subscribers and hands out one lazily
 * created manager of each kind. Initialize, Shutdown, version and connection queries all pass
 * through to the static BWCServiceController. The constructor subscribes to the controller's
 * static event, Initialize subscribes again after first removing the handler, and Shutdown removes
 * it before shutting the controller down.
 */
using System;
using KillerNetworkServiceLib;

namespace KillerService
{
	//
	// This is the main interface for using the Killer Network Service's functionality.
	//
	public class KillerNetworkServiceFactory
	{
		/// <summary>
		/// Each call builds a separate service object with its own set of managers. Each one
		/// subscribes its own handler to the shared static event.
		/// </summary>
		public static IKillerNetworkService CreateService()
		{
			return new KillerNetworkService();
		}
	}

	//
	// This is the concrete class created when calling KillerNetworkServiceFactory::CreateService() and typed as IKillerNetworkService.
	//
	internal class KillerNetworkService : IKillerNetworkService
	{
		public event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

		/// <summary>
		/// Re-raises the controller's event to this object's subscribers with a null sender instead
		/// of the original one, and passes the event arguments through unchanged. With no
		/// subscribers, nothing is raised.
		/// </summary>
		private void BWCServiceController_ServiceConnectionChangedState(object sender, ServiceConnectionStateEventArgs connectionStateEventArgs)
		{
			if (ServiceConnectionChangedState != null)
			{
				ServiceConnectionChangedState(null, connectionStateEventArgs);
			}
		}

		internal KillerNetworkService()
		{
			// Shutdown removes the subscription, so the static event no longer keeps this instance
			// reachable, and Initialize makes it again.
			BWCServiceController.ServiceConnectionChangedState += new EventHandler<ServiceConnectionStateEventArgs>(BWCServiceController_ServiceConnectionChangedState);
		}

		/// <summary>
		/// Builds the manager on first access and returns that same object afterwards. Every
		/// manager property below follows this pattern, so state kept inside a manager lasts for
		/// the life of this service object.
		/// </summary>
		public ICategoriesManager CategoriesManager
		{
			get
			{
				if (_ICategoriesManager == null)
				{
					_ICategoriesManager = new CategoriesManager();
				}
				return _ICategoriesManager;
			}
		}
		private ICategoriesManager _ICategoriesManager = null;

		public IConfigurationFileManager ConfigurationFileManager
		{
			get
			{
				if (_IConfigurationFileManager == null)
				{
					_IConfigurationFileManager = new ConfigurationFileManager();
				}
				return _IConfigurationFileManager;
			}
		}
		private IConfigurationFileManager _IConfigurationFileManager = null;

		public IConfigurationManager ConfigurationManager
		{
			get
			{
				if (_IConfigurationManager == null)
				{
					_IConfigurationManager = new ConfigurationManager();
				}
				return _IConfigurationManager;
			}
		}
		private IConfigurationManager _IConfigurationManager = null;

		public INetworkManager NetworkManager
		{
			get
			{
				if (_INetworkManager == null)
				{
					_INetworkManager = new NetworkManager();
				}
				return _INetworkManager;
			}
		}
		private INetworkManager _INetworkManager = null;

		public IRulesManager RulesManager
		{
			get
			{
				if (_IRulesManager == null)
				{
					_IRulesManager = new RulesManager();
				}
				return _IRulesManager;
			}
		}
		private IRulesManager _IRulesManager = null;

		public IServiceManager ServiceManager
		{
			get
			{
				if (_IServiceManager == null)
				{
					_IServiceManager = new ServiceManager();
				}
				return _IServiceManager;
			}
		}
		private IServiceManager _IServiceManager = null;

		public ISpeedTestManager SpeedTestManager
		{
			get
			{
				if (_ISpeedTestManager == null)
				{
					_ISpeedTestManager = new SpeedTestManager();
				}
                return _ISpeedTestManager;
			}
		}
		private ISpeedTestManager _ISpeedTestManager = null;

        public ISettingsManager SettingsManager
        {
            get
            {
                if(_ISettingsManager == null)
                {
                    _ISettingsManager = new SettingsManager();
                }
                return _ISettingsManager;
            }
        }
        /// <summary>
        /// Unlike the other backing fields, this one has no explicit initializer, but a reference
        /// field still starts as null, so the lazy check behaves the same.
        /// </summary>
        private ISettingsManager _ISettingsManager;

        // Multi interface  
        public IMultiInterfaceManager MultiInterfaceManager
        {
            get
            {
                if (_IMultiInterfaceManager == null)
                {
                    _IMultiInterfaceManager = new MultiInterfaceManager();
                }
                return _IMultiInterfaceManager;
            }
        }
        private IMultiInterfaceManager _IMultiInterfaceManager = null;

        public IActivityManager ActivityManager
        {
            get
            {
                if (_IActivityManager == null)
                {
                    _IActivityManager = new ActivityManager();
                }
                return _IActivityManager;
            }
        }
        private IActivityManager _IActivityManager = null;

        public IGroupBoostManager GroupBoostManager
        {
            get
            {
                if (_IGroupBoostManager == null)
                {
                    _IGroupBoostManager = new GroupBoostManager();
                }
                return _IGroupBoostManager;
            }
        }
        private IGroupBoostManager _IGroupBoostManager = null;

        public bool GetVersion(out int iVersionMajor, out int iVersionMinor)
		{
			return BWCServiceController.GetVersion(out iVersionMajor, out iVersionMinor);
		}

		/// <summary>
		/// Removing the handler before adding it keeps exactly one subscription. That holds after
		/// the constructor's subscription, after a Shutdown, and after repeated Initialize calls.
		/// Removing a handler that is not subscribed does nothing.
		/// </summary>
		public bool Initialize()
		{
			BWCServiceController.ServiceConnectionChangedState -= BWCServiceController_ServiceConnectionChangedState;
			BWCServiceController.ServiceConnectionChangedState += BWCServiceController_ServiceConnectionChangedState;
			return BWCServiceController.Initialize();
		}

		/// <summary>
		/// The handler is removed before the controller shuts down. From that point,
		/// connection-state events raised by the controller are no longer forwarded to this
		/// object's subscribers.
		/// </summary>
		public void Shutdown()
		{
			BWCServiceController.ServiceConnectionChangedState -= BWCServiceController_ServiceConnectionChangedState;
			BWCServiceController.Shutdown();
		}

		public bool ServiceConnected()
		{
			return BWCServiceController.ServiceConnected();
		}

		public bool ServiceVersionMismatch()
		{
			return BWCServiceController.ServiceVersionMismatch();
		}
	}
}
