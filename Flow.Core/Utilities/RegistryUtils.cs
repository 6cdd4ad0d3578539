namespace Flow.Core.Utilities
{
    using Microsoft.Win32;
    using System;

    public static class RegistryUtils
    {
        /// <summary>
        /// True when HKLM AppSyncKey can be opened for writing; the key is created when missing.
        /// </summary>
        public static bool IsAvailable()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalDefinitions.AppSyncKey))
                {
                    return key != null;
                }
            }
            catch (Exception error)
            {
                FlowLog.Log("Flow.Core.Utilities.RegistryUtils.IsAvailable", Severity.Error, error);
                return false;
            }
        }

        /// <summary>
        /// False, and value untouched, when the key or the value is missing.
        /// </summary>
        public static bool ReadInt32(RegistryHive hive, string key, string name, ref int value)
        {
            object data = ReadValue(hive, key, name);
            if (data == null)
                return false;
            value = (int)data;
            return true;
        }

        /// <summary>
        /// Null when the key or the value is missing.
        /// </summary>
        internal static object ReadValue(RegistryHive hive, string key, string name)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                return subKey?.GetValue(name);
            }
        }

        public static void WriteInt32(RegistryHive hive, string key, string name, int value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.CreateSubKey(key))
            {
                subKey.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
