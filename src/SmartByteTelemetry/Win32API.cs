using System;
using System.Runtime.InteropServices;

namespace SmartByteTelemetry
{
    /// <summary>
    /// This class holds all the  Win32API's that we call
    /// in this code. These are functions that are located in
    /// DLL's belonging to the operating system
    /// </summary>
    public static class Win32API
    {
        #region User32

        private const string USER32 = "user32.dll";

        /// <summary>
        /// Returns a message ID that is unique system-wide for this string, or 0 on failure; in
        /// that case Marshal.GetLastWin32Error holds the cause.
        /// </summary>
        [DllImport(USER32, EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern UInt32 RegisterWindowMessage(string lpString);

        #endregion

    }
}
