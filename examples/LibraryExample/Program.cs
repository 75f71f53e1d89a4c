/*
 * Drives the library end to end from one Main: it creates the service through the factory, exits
 * with code 1 if Initialize reports no connection, then prints the version, networks and
 * categories, writes one configuration attribute and reads it back, and calls Shutdown before
 * returning 0.
 */
using System;
using System.Collections.Generic;
using KillerService;

namespace LibraryExample
{
    /// <summary>
    /// Uses the library as a program does: connect, read, write one setting, shut down.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
            if (!service.Initialize())
            {
                Console.WriteLine("The network service is not connected.");
                return 1;
            }
            int iMajor, iMinor;
            service.GetVersion(out iMajor, out iMinor);
            Console.WriteLine("Service version {0}.{1}", iMajor, iMinor);

            foreach (INetworkInfo networkInfo in service.NetworkManager.GetNetworkInfoList())
            {
                Console.WriteLine("Network {0} ({1}), connected: {2}", networkInfo.DisplayName, networkInfo.MACAddress, networkInfo.Connected);
            }

            List<ICategoryInfo> listCategoryInfo = null;
            // The list starts as null and is passed by ref, so the foreach below relies on this
            // call to set it.
            service.CategoriesManager.GetCategoryList(ref listCategoryInfo);
            foreach (ICategoryInfo categoryInfo in listCategoryInfo)
            {
                Console.WriteLine("Category {0}, priority {1}", categoryInfo.Name, categoryInfo.Priority);
            }

            service.ConfigurationManager.SetConfigurationAttribute("SortColumnNumber", 5);
            int iSortColumnNumber;
            // The value printed is the one read back here, not the 5 passed to the setter.
            service.ConfigurationManager.GetConfigurationAttribute("SortColumnNumber", out iSortColumnNumber);
            Console.WriteLine("SortColumnNumber is {0}", iSortColumnNumber);

            service.Shutdown();
            return 0;
        }
    }
}
