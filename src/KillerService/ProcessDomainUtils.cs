using System.Text.RegularExpressions;

namespace RNUtils
{
    /// <summary>
    /// Builds the patterns the service matches rules with.
    /// </summary>
    internal static class ProcessDomainUtils
    {
        /// <summary>
        /// A process rule matches its image name in any folder, in any case: "chrome.exe" matches
        /// "C:\Program Files\Chrome\chrome.exe".
        /// </summary>
        internal static string ProcessToRegex(string strProcess)
        {
            return @"(?i)(^|[\\/])" + Regex.Escape(strProcess) + "$";
        }

        /// <summary>
        /// A domain rule matches the domain and all its subdomains: "example.com" matches
        /// "www.example.com" but not "badexample.com".
        /// </summary>
        internal static string DomainToRegex(string strDomain)
        {
            return @"(?i)(^|\.)" + Regex.Escape(strDomain) + "$";
        }
    }
}
