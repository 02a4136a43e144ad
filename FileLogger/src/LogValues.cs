/*
 * Gives the logger its folder and registry settings: a logs folder under the user's Documents
 * folder, and registry values that turn trace logging on, set its level and name its file.
 * Registry reads use the per-user key when it holds a TraceLog value, and the machine key
 * otherwise. ReleaseSuffix is appended to the folder name and to every key path.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace FileLogger
{
    public static class LogValues
    {
        public static class Paths
        {
            /// <summary>
            /// Must stay above LogsFolder, because static initializers run in textual order. Placed
            /// below it, this field would still be null when LogsFolder is built, and the folder
            /// name would be only the suffix.
            /// </summary>
            private static string _zenberiaFolderName = "ZenbeRia";
            /// <summary>
            /// Built once, when Paths is first used. With a suffix of "_X" it becomes
            /// Documents\ZenbeRia_X\Logs, and a later change to ReleaseSuffix leaves it as it is
            /// unless it is reassigned.
            /// </summary>
            public static string LogsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ZenbeRiaFolderName, LogsFolderName);

            public const string LogsFolderName = "Logs";
            public static string ZenbeRiaFolderName
            { get { return _zenberiaFolderName + Registry.ReleaseSuffix; } }
            public const string TraceLog_FileName = "ZenbeRia.txt";
        }

        /// <summary>
        /// This class is designated for *multiple* sources to be able to reference this single place for the expected registry keys.
        /// </summary>
        public static class Registry
        {
            #region Registry Constants

            private const string REGISTRY_PROPERTY_TRACELOG = "TraceLog";
            private const string REGISTRY_PROPERTY_TRACEFILE = "TraceFile";
            private const string _registryKey_ZenbeRia = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZenbeRia";
            private const string _registryKey_ZenbeRia_Wow32 = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ZenbeRia";
            private const string _registryKey_ZenbeRia_User = @"HKEY_CURRENT_USER\SOFTWARE\ZenbeRia";

            public static string RegistryKey_ZenbeRia
            {
                get
                {
                    // The nested Registry class hides Microsoft.Win32.Registry, hence the global::
                    // calls. A missing key gives null, which Convert.ToString turns into an empty
                    // string, so a missing key also falls back to the machine key.
                    string registryKey = _registryKey_ZenbeRia_User;
                    // If user doesn't have ZenbeRia value in Current User, use Local Machine value
                    if (string.IsNullOrWhiteSpace(Convert.ToString(global::Microsoft.Win32.Registry.GetValue(registryKey + ReleaseSuffix, REGISTRY_PROPERTY_TRACELOG, null))))
                        registryKey = _registryKey_ZenbeRia;
                    return registryKey + ReleaseSuffix;
                }
            }
            public static string RegistryKey_ZenbeRia_Wow32
            {
                get
                {
                    string registryKey = _registryKey_ZenbeRia_User;
                    // If user doesn't have ZenbeRia value in Current User, use Local Machine value
                    if (string.IsNullOrWhiteSpace(Convert.ToString(global::Microsoft.Win32.Registry.GetValue(registryKey + ReleaseSuffix, REGISTRY_PROPERTY_TRACELOG, null))))
                        registryKey = _registryKey_ZenbeRia_Wow32;
                    return registryKey + ReleaseSuffix;
                }
            }

            #endregion


            /// <summary>
            /// Any non-blank text counts as enabled, even "0".
            /// </summary>
            public static bool IsTraceLogEnabled
            { get { return !string.IsNullOrWhiteSpace(Convert.ToString(global::Microsoft.Win32.Registry.GetValue(RegistryKey_ZenbeRia, REGISTRY_PROPERTY_TRACELOG, null))); } }

            public static string TraceLogLevel
            {
                get { return Convert.ToString(global::Microsoft.Win32.Registry.GetValue(RegistryKey_ZenbeRia, REGISTRY_PROPERTY_TRACELOG, null)); }
                // In a 64-bit process the value is also written to the WOW6432Node path. When the
                // per-user key was chosen, that second write goes to the same user key again.
                set
                {
                    global::Microsoft.Win32.Registry.SetValue(RegistryKey_ZenbeRia, REGISTRY_PROPERTY_TRACELOG, value);
                    if (Environment.Is64BitProcess)
                        global::Microsoft.Win32.Registry.SetValue(RegistryKey_ZenbeRia_Wow32, REGISTRY_PROPERTY_TRACELOG, value);
                }
            }

            /// <summary>
            /// The key is chosen by the TraceLog value, so a per-user TraceFile is ignored while
            /// the per-user TraceLog is blank.
            /// </summary>
            public static string TraceLogFile
            { get { return Convert.ToString(global::Microsoft.Win32.Registry.GetValue(RegistryKey_ZenbeRia, REGISTRY_PROPERTY_TRACEFILE, null)); } }

            public static string ReleaseSuffix { get; set; } = string.Empty;
        }
    }
}
