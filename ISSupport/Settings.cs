/*
 * Reads and writes the program's settings as registry values under Software\WelsaFen\InkSaver:
 * per-user ones under HKEY_CURRENT_USER, machine-wide ones under HKEY_LOCAL_MACHINE, and each
 * printer's under an ISPrinters subkey of the user's path. Every property goes through GetValue
 * and SetValue, so nothing is cached and a value written by another process is seen on the next
 * read. An absent key or value gives the property's default, and booleans are stored as 1 or 0.
 */
using System;
using Microsoft.Win32;

namespace ISSupport
{
    /// <summary>
    /// Settings kept in the registry: each value is read on get and written on set.
    /// </summary>
    public static class Settings
    {
        private const string cRegistryPath = @"Software\WelsaFen\InkSaver";

        /// <summary>
        /// OpenSubKey never creates the key, so reading on a fresh profile leaves the registry as
        /// it is. Convert.ChangeType turns the stored object into T: a DWORD 1 read as bool gives
        /// true and 0 gives false, while a value that can't be converted to T throws instead of
        /// falling back to inDefault.
        /// </summary>
        private static T GetValue<T>(RegistryKey inRoot, string inPath, string inName, T inDefault)
        {
            using (RegistryKey key = inRoot.OpenSubKey(inPath))
            {
                object value = (key == null) ? null : key.GetValue(inName);
                return (value == null) ? inDefault : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        private static void SetValue(RegistryKey inRoot, string inPath, string inName, object inValue)
        {
            // Handed a bool, RegistryKey.SetValue would store the string "True" or "False";
            // storing 1 or 0 keeps a DWORD that GetValue converts back to bool.
            if (inValue is bool)
            {
                inValue = (bool)inValue ? 1 : 0;
            }
            // CreateSubKey creates any keys missing along the path, or opens the existing one for
            // writing.
            using (RegistryKey key = inRoot.CreateSubKey(inPath))
            {
                key.SetValue(inName, inValue);
            }
        }

        /// <summary>
        /// Values of the current user, all under HKEY_CURRENT_USER.
        /// </summary>
        public static class PerUser
        {
            public static string PrefServiceChannel
            {
                get { return GetValue(Registry.CurrentUser, cRegistryPath, "PrefServiceChannel", ""); }
                set { SetValue(Registry.CurrentUser, cRegistryPath, "PrefServiceChannel", value); }
            }

            public static bool RunOnLogin
            {
                get { return GetValue(Registry.CurrentUser, cRegistryPath, "RunOnLogin", true); }
                set { SetValue(Registry.CurrentUser, cRegistryPath, "RunOnLogin", value); }
            }

            public static bool SavingStatus
            {
                get { return GetValue(Registry.CurrentUser, cRegistryPath, "SavingStatus", true); }
                set { SetValue(Registry.CurrentUser, cRegistryPath, "SavingStatus", value); }
            }

            public static PerPrinter PrinterSettings(string inPrinter)
            {
                // Shared printer names lose their backslashes here: \\server\printer becomes the
                // subkey ISPrinters\,,server,printer.
                return new PerPrinter(cRegistryPath + @"\ISPrinters\" + Common.EncodeSharedPrinter(inPrinter));
            }

            /// <summary>
            /// One printer's settings; an absent value reads as InkSavingSettings' default.
            /// </summary>
            public class PerPrinter
            {
                /// <summary>
                /// SavingMethod stores these as numbers, so their order matters: Undefined is 0 and
                /// Blending is 3, and reordering them would change what stored values mean.
                /// </summary>
                public enum SavingMethodType
                {
                    Undefined,
                    Tiling,
                    GDIPlusTiling,
                    Blending
                }

                /// <summary>
                /// These must match the value names the properties below use, because
                /// CopyFromRegistry copies only the names in this list.
                /// </summary>
                private static readonly string[] cValueNames = { "UseInkSaver", "InkLevel", "PromptPerJob", "ForceMonochrome", "Duplex", "NupCount", "SavingMethod" };
                /// <summary>
                /// Every per-printer default comes from here: for example, an absent InkLevel reads
                /// as 25 and an absent UseInkSaver as true.
                /// </summary>
                private static readonly Common.InkSavingSettings cDefaults = new Common.InkSavingSettings();
                private readonly string mPath;

                internal PerPrinter(string inPath)
                {
                    mPath = inPath;
                }

                private T Get<T>(string inName, T inDefault)
                {
                    return GetValue(Registry.CurrentUser, mPath, inName, inDefault);
                }

                private void Set(string inName, object inValue)
                {
                    SetValue(Registry.CurrentUser, mPath, inName, inValue);
                }

                public bool UseInkSaver
                {
                    get { return Get("UseInkSaver", cDefaults.UseInkSaver); }
                    set { Set("UseInkSaver", value); }
                }

                public int InkLevel
                {
                    get { return Get("InkLevel", cDefaults.InkLevel); }
                    set { Set("InkLevel", value); }
                }

                public bool PromptPerJob
                {
                    get { return Get("PromptPerJob", cDefaults.PromptPerJob); }
                    set { Set("PromptPerJob", value); }
                }

                public bool ForceMonochrome
                {
                    get { return Get("ForceMonochrome", cDefaults.ForceMonochrome); }
                    set { Set("ForceMonochrome", value); }
                }

                public bool Duplex
                {
                    get { return Get("Duplex", cDefaults.Duplex); }
                    set { Set("Duplex", value); }
                }

                public int NupCount
                {
                    get { return Get("NupCount", cDefaults.NupCount); }
                    set { Set("NupCount", value); }
                }

                public SavingMethodType SavingMethod
                {
                    // Read and written as an int: Tiling is stored as 1.
                    get { return (SavingMethodType)Get("SavingMethod", (int)cDefaults.SavingMethod); }
                    set { Set("SavingMethod", (int)value); }
                }

                /// <summary>
                /// Copies whichever of this printer's values the key holds.
                /// </summary>
                public void CopyFromRegistry(RegistryKey inKey)
                {
                    // Each value keeps the registry type it has in inKey, so DWORDs stay DWORDs;
                    // names missing from inKey leave this printer's own values as they are.
                    foreach (string name in cValueNames)
                    {
                        object value = inKey.GetValue(name);
                        if (value != null)
                        {
                            Set(name, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Machine-wide values under HKEY_LOCAL_MACHINE; only GACID and TSDriverLoaded can be
        /// written from this code, and the rest are only read.
        /// </summary>
        public static class PerMachine
        {
            private static T Get<T>(string inName, T inDefault)
            {
                return GetValue(Registry.LocalMachine, cRegistryPath, inName, inDefault);
            }

            private static void Set(string inName, object inValue)
            {
                SetValue(Registry.LocalMachine, cRegistryPath, inName, inValue);
            }

            public static string PagePath
            {
                // With no stored value, the folder the running program was loaded from.
                get { return Get("PagePath", AppDomain.CurrentDomain.BaseDirectory); }
            }

            public static bool GAEnabled
            {
                get { return Get("GAEnabled", false); }
            }

            public static string GACID
            {
                get { return Get("GACID", ""); }
                set { Set("GACID", value); }
            }

            public static string GATrackingID
            {
                get { return Get("GATrackingID", ""); }
            }

            public static string RegistrationNo
            {
                get { return Get("RegistrationNo", ""); }
            }

            public static string ServerURL
            {
                get { return Get("ServerURL", ""); }
            }

            public static bool TSDriverLoaded
            {
                get { return Get("TSDriverLoaded", false); }
                set { Set("TSDriverLoaded", value); }
            }
        }
    }
}
