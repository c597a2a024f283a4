using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using static ISSupport.Settings.PerUser.PerPrinter;

namespace ISSupport
{
    public static class Common
    {
        private const string cAppShortName = "InkSaver";
        private const string cDriverInfoFile = "DriverInfo.xml";

        public delegate void Action();

        /// <summary>
        /// Runs the action and swallows any exception it throws.
        /// </summary>
        public static void IgnoreError(Action inAction)
        {
            try
            {
                inAction();
            }
            catch
            {
                // ignore
            }
        }

        [Serializable]
        public class InkSavingSettings
        {
            public bool UseInkSaver;
            public int InkLevel;
            public bool PromptPerJob;
            public bool ForceMonochrome;
            public bool Duplex;
            public int NupCount;
            public SavingMethodType SavingMethod;

            public InkSavingSettings()
            {
                ResetToDefault();
            }

            /// <summary>
            /// The settings of a printer or application with none stored.
            /// </summary>
            public void ResetToDefault()
            {
                UseInkSaver = true;
                InkLevel = 25;
                PromptPerJob = true;
                ForceMonochrome = false;
                Duplex = false;
                NupCount = 1;
                SavingMethod = SavingMethodType.Undefined;
            }

            public void CopyFrom(InkSavingSettings inSource)
            {
                UseInkSaver = inSource.UseInkSaver;
                InkLevel = inSource.InkLevel;
                PromptPerJob = inSource.PromptPerJob;
                ForceMonochrome = inSource.ForceMonochrome;
                Duplex = inSource.Duplex;
                NupCount = inSource.NupCount;
                SavingMethod = inSource.SavingMethod;
            }
        }

        [Serializable]
        public class NamedInkSavingSettings : InkSavingSettings
        {
            public string Name;

            public void CopyFrom(NamedInkSavingSettings inSource)
            {
                base.CopyFrom(inSource);
                Name = inSource.Name;
            }

            public void CopyWithoutNameFrom(InkSavingSettings inSource)
            {
                base.CopyFrom(inSource);
            }
        }

        public enum ScreenName
        {
            About,
            CustomSaving,
            旧製品からのバージョンアップ
        }

        public enum FunctionName
        {
            OK,
            Cancel
        }

        public enum UIName
        {
            DialogButton
        }

        public enum UpdateResult
        {
            NoUpdate,
            UpdateStarted,
            Failed
        }

        /// <summary>
        /// Per-user data folder; it is not created here.
        /// </summary>
        public static string GetSettingsFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelsaFen", "InkSaver");
        }

        public static string SaveMethodToID(SavingMethodType inMethod)
        {
            return inMethod.ToString();
        }

        /// <summary>
        /// An absent or unknown attribute gives inDefault.
        /// </summary>
        public static SavingMethodType GetXmlAttr(XmlNode inNode, string inName, SavingMethodType inDefault)
        {
            XmlAttribute attr = inNode.Attributes[inName];
            SavingMethodType method;
            if (attr != null && Enum.TryParse(attr.Value, out method) && Enum.IsDefined(typeof(SavingMethodType), method))
            {
                return method;
            }
            return inDefault;
        }

        /// <summary>
        /// The InkSaver 5 serial number check. Its algorithm is in none of these files, so every key
        /// is refused.
        /// </summary>
        public static bool CheckKeyVer5(ref string ioKey)
        {
            return false;
        }

        /// <summary>
        /// The InkSaver 4 registration code check. Its algorithm is in none of these files, so every
        /// key is refused.
        /// </summary>
        public static bool CheckKeyVer4(ref string ioKey)
        {
            return false;
        }

        public static void GAScreen(Form inForm, ScreenName inScreen)
        {
            GoogleAnalyticsApi.TrackEvent(inScreen.ToString(), "Screen", "Show", inForm.Name, null);
        }

        public static void GAUserAction(ScreenName inScreen, FunctionName inFunction, UIName inUI)
        {
            GoogleAnalyticsApi.TrackEvent(inScreen.ToString(), "UserAction", inFunction.ToString(), inUI.ToString(), null);
        }

        /// <summary>
        /// Creates the named event, or opens it when it exists already.
        /// </summary>
        public static EventWaitHandle CreateNotifyEvent(string inName, EventResetMode inMode)
        {
            bool createdNew;
            return new EventWaitHandle(false, inMode, inName, out createdNew);
        }

        /// <summary>
        /// Sets the named event; nothing happens when nobody has created it.
        /// </summary>
        public static void NotifyEvent(string inName)
        {
            EventWaitHandle notifyEvent;
            if (EventWaitHandle.TryOpenExisting(inName, out notifyEvent))
            {
                using (notifyEvent)
                {
                    notifyEvent.Set();
                }
            }
        }

        public static void NotifySettingChanged()
        {
            NotifyEvent("jp.co.melvofen.InkSaver.Settings.Changed");
        }

        /// <summary>
        /// A registry key name cannot hold '\', so ',' stands for it.
        /// </summary>
        public static string EncodeSharedPrinter(string inPrinter)
        {
            return inPrinter.Replace('\\', ',');
        }

        public static string DecodeSharedPrinter(string inKeyName)
        {
            return inKeyName.Replace(',', '\\');
        }

        public static string ReplaceAppMacro(string inText)
        {
            return inText.Replace("$(AppShortName)", cAppShortName);
        }

        public static void ReplaceAllControlsMacro(Control inControl)
        {
            inControl.Text = ReplaceAppMacro(inControl.Text);
            foreach (Control child in inControl.Controls)
            {
                ReplaceAllControlsMacro(child);
            }
        }

        private static string GetDriverInfoFilename()
        {
            return Path.Combine(GetSettingsFolder(), cDriverInfoFile);
        }

        /// <summary>
        /// The address of a file on the update server; null when no server is set.
        /// </summary>
        private static string GetServerFileUrl(string inName)
        {
            string serverUrl = Settings.PerMachine.ServerURL;
            return string.IsNullOrEmpty(serverUrl) ? null : serverUrl.TrimEnd('/') + "/" + inName;
        }

        /// <summary>
        /// Copies DriverInfo.xml from the server into the settings folder; the old copy stays when
        /// no server is set or the fetch fails.
        /// </summary>
        public static void LoadDriverInfoFromServer()
        {
            string url = GetServerFileUrl(cDriverInfoFile);
            if (url == null)
            {
                return;
            }
            IgnoreError(() =>
            {
                using (WebClient client = new WebClient())
                {
                    byte[] data = client.DownloadData(url);
                    Directory.CreateDirectory(GetSettingsFolder());
                    File.WriteAllBytes(GetDriverInfoFilename(), data);
                }
            });
        }

        private static XmlDocument LoadDriverInfo()
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            IgnoreError(() => xml.Load(GetDriverInfoFilename()));
            return xml;
        }

        public static List<string> ExcludeTSApplicationList()
        {
            List<string> list = new List<string>();
            foreach (XmlNode node in LoadDriverInfo().SelectNodes("/DriverInfo/ExcludeTSApplication"))
            {
                list.Add(node.InnerText);
            }
            return list;
        }

        /// <summary>
        /// TSConfig.ini section name to the applications listed under it.
        /// </summary>
        public static Dictionary<string, List<string>> SpecialDriverApplicationList()
        {
            var result = new Dictionary<string, List<string>>();
            foreach (XmlElement driver in LoadDriverInfo().SelectNodes("/DriverInfo/SpecialDriver"))
            {
                List<string> applications = new List<string>();
                foreach (XmlNode node in driver.SelectNodes("Application"))
                {
                    applications.Add(node.InnerText);
                }
                result[driver.GetAttribute("Section")] = applications;
            }
            return result;
        }

        public static void UpdateTSDriverLoaded()
        {
            string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"TSaver3\Config", "TSConfig.ini");
            Settings.PerMachine.TSDriverLoaded = File.Exists(configFile);
        }

        /// <summary>
        /// Update.txt on the server holds the newest version on its first line and the installer's
        /// address on its second. A newer version than this program's is fetched and started.
        /// </summary>
        public static UpdateResult UpdateCheck(bool inManual)
        {
            string url = GetServerFileUrl("Update.txt");
            if (url == null)
            {
                return UpdateResult.NoUpdate;
            }
            UpdateResult result = UpdateResult.Failed;
            IgnoreError(() =>
            {
                using (WebClient client = new WebClient())
                {
                    string[] lines = client.DownloadString(url).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    Version running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                    if (new Version(lines[0].Trim()) <= running)
                    {
                        result = UpdateResult.NoUpdate;
                        return;
                    }
                    string installerUrl = lines[1].Trim();
                    string installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(installerUrl).LocalPath));
                    client.DownloadFile(installerUrl, installer);
                    Process.Start(installer);
                    result = UpdateResult.UpdateStarted;
                }
            });
            return result;
        }
    }
}
