/*
 * Declares the client's stored preferences: list sorting, pinning, cleanup delay, counts of shown
 * notifications, and process options.
 */
namespace KillerService
{
    public interface IKillerSettings
    {
        bool DomainNoRulePinned { get; set; }
        bool ShowAllApplicationsDomains { get; set; }
        bool SortAscending { get; set; }
        int SortColumnNumber { get; set; }
        int DisplayItemLifeTimeCleanupDelay { get; set; }
        int MaxNumberTimesToDisplayUserNeedsBandwidthValues { get; }
        /// <summary>
        /// The count of shown bandwidth prompts is kept per network name;
        /// MaxNumberTimesToDisplayUserNeedsBandwidthValues is the read-only limit to compare it
        /// against.
        /// </summary>
        int GetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork);
        void SetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork, int iTimes);
        int NumberTimesDisplayedMultiInterfaceNotificationOnEnable { get; set; }
        int NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange { get; set; }
        bool ProcessesPrefixedWithOther { get; }
        bool AutomaticPriorityMapping { get; set; }
        string BrowserProcessesList { get; }
    }
}
