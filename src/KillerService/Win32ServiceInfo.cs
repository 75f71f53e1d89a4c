/*
 * Read-only description of one Windows service: name, description, status text, and the
 * ServiceType and ServiceState enums. The assembly-internal constructor stores these unchecked,
 * and the private setters keep them fixed afterwards. Outside code therefore sees them only
 * through IWin32ServiceInfo.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    public interface IWin32ServiceInfo
    {
        string Name { get; }
        string Description { get; }
        string Status { get; }
        ServiceType ServiceType { get; }
        ServiceState ServiceState { get; }
    }

    internal class Win32ServiceInfo : IWin32ServiceInfo
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Status { get; private set; }
        public ServiceType ServiceType { get; private set; }
        public ServiceState ServiceState { get; private set; }

        internal Win32ServiceInfo(string strName, string strDescription, string strStatus, ServiceType eServiceType, ServiceState eServiceState)
        {
            Name = strName;
            Description = strDescription;
            Status = strStatus;
            ServiceType = eServiceType;
            ServiceState = eServiceState;
        }
    }
}
