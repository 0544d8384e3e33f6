/*
 * Reads and writes string values under one fixed registry key, in the 64-bit view of either the
 * local-machine or the current-user hive, chosen per call.
 */
using Microsoft.Win32;

namespace DimIQ.AppSettingsDB
{
    /// <summary>
    /// The add-in's settings in the registry, machine-wide or for the current user.
    /// </summary>
    public static class AppSettings
    {
        private const string BASEREGKEY = "SOFTWARE\\DordaFen\\Dim IQ";

        public static string GetRegValueString(string name, bool machineWide)
        {
            // OpenSubKey gives null when the key is absent, so a missing key reads as null instead
            // of throwing.
            var key = OpenBaseKey(machineWide).OpenSubKey(BASEREGKEY);
            return (string)key?.GetValue(name);
        }

        public static void SetRegValue(string name, string value, bool machineWide)
        {
            var key = OpenBaseKey(machineWide).CreateSubKey(BASEREGKEY);
            // CreateSubKey opens the key for writing and creates it first when it does not exist.
            key.SetValue(name, value);
        }

        private static RegistryKey OpenBaseKey(bool machineWide)
        {
            return RegistryKey.OpenBaseKey(machineWide ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64);
        }
    }
}
