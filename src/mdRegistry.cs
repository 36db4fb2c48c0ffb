/*
 * Reads string settings from the local machine registry and falls back to a given default.
 */
using Microsoft.Win32;

namespace torvaBex
{
    /// <summary>Settings kept under HKEY_LOCAL_MACHINE\SOFTWARE\torvaBex.</summary>
    public static class mdRegistry
    {
        public const string szRegKey = @"SOFTWARE\torvaBex";

        public static string mdRegGetLocalMachineString(string szName, string szDefault)
        {
            return mdRegGetString(szRegKey, szName, szDefault);
        }

        internal static string mdRegGetString(string szKey, string szName, string szDefault)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(szKey))
            {
                // A missing key (OpenSubKey gives null) and a missing value both yield szDefault;
                // a numeric value comes back as its text.
                object value = key == null ? null : key.GetValue(szName);
                return value == null ? szDefault : value.ToString();
            }
        }
    }
}
