/*
 * Forwards driver-state, service-list and diagnostics queries to the matching static members of
 * BWCServiceController and returns the controller's success flag. Each call adds true as the last
 * argument, and the results reach the caller only through the out parameters.
 */
using System.Collections.Generic;

namespace KillerService
{
    public interface IServiceManager
    {
        bool GetDriverState(out KillerNetworkServiceLib.ServiceState eDriverState);
        bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo);
        bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults);
    }

    internal class ServiceManager : IServiceManager
    {
        public bool GetDriverState(out KillerNetworkServiceLib.ServiceState eDriverState)
        {
            return BWCServiceController.GetDriverState(out eDriverState, true);
        }

        public bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo)
        {
            return BWCServiceController.GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfo, true);
        }

        public bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults)
        {
            // iAction and the three parameters are handed on unchecked; what they mean is left to
            // the controller.
            return BWCServiceController.Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults, true);
        }
    }
}
