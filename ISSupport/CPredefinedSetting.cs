/*
 * Keeps one process-wide list of named ink-saving presets and maps the indexes of three different
 * pick lists onto it. The list is filled lazily on first read, from Predefined.xml in the per-user
 * settings folder or else the per-machine PagePath copy; if neither loads, built-in presets are
 * added. Each pick list puts extra entries before or after the preset names, and its matching
 * GetPredefinedSettingsFor* method subtracts the same offset before calling GetPredefinedSettings.
 * SetPredefinedSettingsList replaces the list and writes it back to the per-user file only.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ISSupport
{
    public class CPredefinedSetting
    {
        /// <summary>
        /// The same file name is used in both the per-user folder and the per-machine PagePath
        /// folder.
        /// </summary>
        private const String cPreDefinedFile = "Predefined.xml";
        /// <summary>
        /// Load swaps in a new list object, so code that kept a reference from before the first
        /// read would hold the old, empty list.
        /// </summary>
        protected static List<Common.NamedInkSavingSettings> mPredefinedList = new List<Common.NamedInkSavingSettings>();
        /// <summary>
        /// Set once on the first read of PredefinedList and never cleared, so Load runs at most
        /// once per process through that path.
        /// </summary>
        private static bool mPredefinedListInitialized = false;

        /// <summary>
        /// 「登録済み設定から選択」ダイアログで使う、一覧のリスト
        /// </summary>
        public static String[] GetPredefinedListForEdit()
        {
            return GetPredefinedList(true, "");
        }

        /// <summary>
        /// 「印刷確認ダイアログのドロップダウンメニューの、選択肢
        /// </summary>
        public static String[] GetPredefinedListForConfirm(String inApplicationName)
        {
            return GetPredefinedList(false, inApplicationName);
        }

        public static String[] GetPredefinedListForSelect()
        {
            return GetPredefinedList(false, "");
        }

        /// <summary>
        /// Example for edit mode with three presets A, B, C: the result is the leading select
        /// entry, A, B, C, then the edit entry, five items in all.
        /// </summary>
        private static String[] GetPredefinedList(bool inAddEditItem, String inApplicationName)
        {
            var names = new List<String>();
            if (inAddEditItem)
                names.Add("登録済み設定から選択");

            // The two application-related entries are added together and fill indexes 0 and 1,
            // which GetPredefinedSettingsForConfirm treats as special before subtracting 2 for the
            // presets.
            if (!String.IsNullOrEmpty(inApplicationName))
                names.Add("プリンタの標準設定");
            if (!String.IsNullOrEmpty(inApplicationName))
                names.Add("アプリケーションの標準設定");

            var l = PredefinedList;
            foreach (var s in l)
                names.Add(s.Name);

            if (inAddEditItem)
                names.Add("<編集...>");

            return names.ToArray();
        }

        /// <summary>
        /// Index 0 builds settings from the per-user printer settings for inPrinterName, index 1
        /// uses the application-linked setting, and index 2 and above select preset inNo - 2, so
        /// index 4 gives preset 2.
        /// </summary>
        public static Common.InkSavingSettings GetPredefinedSettingsForConfirm(int inNo, String inPrinterName, String inApplicationName)
        {
            if (inNo == 0)
            {
                var pps = Settings.PerUser.PrinterSettings(inPrinterName);
                return new Common.InkSavingSettings()
                {
                    InkLevel = pps.InkLevel,
                    ForceMonochrome = pps.ForceMonochrome,
                    Duplex = pps.Duplex,
                    NupCount = pps.NupCount,
                    PromptPerJob = pps.PromptPerJob,
                    UseInkSaver = pps.UseInkSaver,
                    SavingMethod = pps.SavingMethod,
                };
            }
            else if (inNo == 1)
            {
                var ret = new Common.InkSavingSettings();
                var cApp = new CAppLinkedSetting();
                var sett = cApp.GetByName(inApplicationName);
                // With no linked setting for this application, -1 is passed on purpose: it is out
                // of range, so GetPredefinedSettings returns reset defaults.
                if(sett != null)
                    ret.CopyFrom(sett);
                else
                    ret = GetPredefinedSettings(-1);

                return ret;
            }
            return GetPredefinedSettings(inNo - 2);
        }

        public static Common.NamedInkSavingSettings GetPredefinedSettingsForEdit(int inNo)
        {
            // Index 0 is the leading select entry, so index 1 is preset 0; the trailing edit entry
            // maps to Count, which is out of range and yields defaults.
            return GetPredefinedSettings(inNo - 1);
        }

        public static Common.NamedInkSavingSettings GetPredefinedSettingsForSelect(int inNo)
        {
            return GetPredefinedSettings(inNo);
        }

        private static List<Common.NamedInkSavingSettings> PredefinedList
        {
            get
            {
                if (!mPredefinedListInitialized)
                {
                    // The flag is set before loading because InitializePredefinedSettings reads
                    // PredefinedList itself. Setting it first makes that read return the same list
                    // instead of recursing.
                    mPredefinedListInitialized = true;

                    // When Load fails, the built-in presets are appended to the current list,
                    // which is still the initial empty list.
                    if (!Load())
                        InitializePredefinedSettings();
                }
                return mPredefinedList;
            }
        }

        /// <summary>
        /// Each entry is put into a new NamedInkSavingSettings through CopyFrom, so callers can
        /// edit the returned objects without touching the cached ones until they pass them to
        /// SetPredefinedSettingsList.
        /// </summary>
        public static List<Common.NamedInkSavingSettings> GetPredefinedSettingsList()
        {
            var l = new List<Common.NamedInkSavingSettings>();
            var pl = PredefinedList;
            foreach (var s in pl)
            {
                var ns = new Common.NamedInkSavingSettings();
                ns.CopyFrom(s);
                l.Add(ns);
            }

            return l;
        }

       /// <summary>
       /// Clears and refills the existing list object and stores the caller's objects themselves,
       /// then writes the per-user file.
       /// </summary>
       public static void SetPredefinedSettingsList(List<Common.NamedInkSavingSettings> inList)
        {
            mPredefinedList.Clear();
            mPredefinedList.AddRange(inList);
            Save();
        }

        /// <summary>
        /// Adds eleven presets: six with the ink saver on at 25, 50 and 75 percent, in color and in
        /// monochrome, and five with the ink saver off. Nothing is saved here, so the file is only
        /// written once SetPredefinedSettingsList runs.
        /// </summary>
        private static void InitializePredefinedSettings()
        {
            // Reads through PredefinedList, which returns mPredefinedList directly because the
            // flag is already set.
            var pl = PredefinedList;

            Common.NamedInkSavingSettings s = null;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "25%カラー印刷";
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "50%カラー印刷";
            s.InkLevel = 50;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "75%カラー印刷";
            s.InkLevel = 75;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "25%モノクロ印刷";
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = true;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "50%モノクロ印刷";
            s.InkLevel = 50;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = true;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "75%モノクロ印刷";
            s.InkLevel = 75;
            s.PromptPerJob = true;
            s.UseInkSaver = true;
            s.ForceMonochrome = true;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "メール用";
            s.UseInkSaver = false;
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "Web用";
            s.UseInkSaver = false;
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "個人資料用";
            s.UseInkSaver = false;
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "社内資料用";
            s.UseInkSaver = false;
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.ForceMonochrome = false;

            s = new Common.NamedInkSavingSettings();
            pl.Add(s);
            s.Name = "社外資料用";
            s.UseInkSaver = false;
            s.InkLevel = 25;
            s.PromptPerJob = true;
            s.ForceMonochrome = false;

        }
        
        /// <summary>
        /// Returns true only when the lambda reaches its end; the per-user file wins over the
        /// per-machine one when both exist.
        /// </summary>
        private static bool Load()
        {
            bool ret = false;

            String filename = GetPredefinedFilename();
            if (!File.Exists(filename))
            {
                filename = Path.Combine(Settings.PerMachine.PagePath, cPreDefinedFile);
            }

            if (File.Exists(filename))
            {
                Common.IgnoreError(() =>
                {
                    // Entries are collected in a separate list and swapped in only after every
                    // node has parsed, so a missing attribute or bad value never leaves a
                    // half-filled cache.
                    var nisl = new List<Common.NamedInkSavingSettings>();

                    var doc = new System.Xml.XmlDocument();
                    // With no resolver, external resources named in the document are not fetched
                    // while loading.
                    doc.XmlResolver = null;
                    doc.Load(filename);
                    // The "//" path matches InkSavingSetting elements at any depth, not only
                    // direct children of the root.
                    var nl = doc.SelectNodes("//InkSavingSetting");
                    foreach (System.Xml.XmlNode n in nl)
                    {
                        var nis = new Common.NamedInkSavingSettings();
                        // These five attributes must be present; Boolean.Parse reads the
                        // "True"/"False" text that Save writes with ToString.
                        nis.Name = n.Attributes["Name"].Value;
                        nis.UseInkSaver = Boolean.Parse(n.Attributes["UseInkSaver"].Value);
                        nis.PromptPerJob = Boolean.Parse(n.Attributes["PromptPerJob"].Value);
                        nis.ForceMonochrome = Boolean.Parse(n.Attributes["ForceMonochrome"].Value);
                        nis.InkLevel = Int32.Parse(n.Attributes["InkLevel"].Value);

                        // 1.0.9までではインク節約までしかなかったので、節約の設定がされていない可能性がある。
                        nis.SavingMethod = Common.GetXmlAttr(n, "SavingMethod", nis.SavingMethod);
                        
                        nisl.Add(nis);
                    }

                    mPredefinedList = nisl;
                    ret = true;
                });
            }
            return ret;
        }


        /// <summary>
        /// Always writes to the per-user folder, creating it if needed; the per-machine file is
        /// never written.
        /// </summary>
        private static void Save()
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><root />");

            foreach (var s in mPredefinedList)
            {
                var elm = doc.CreateElement("InkSavingSetting");
                elm.SetAttribute("Name", s.Name);
                elm.SetAttribute("UseInkSaver", s.UseInkSaver.ToString());
                elm.SetAttribute("InkLevel", s.InkLevel.ToString());
                elm.SetAttribute("PromptPerJob", s.PromptPerJob.ToString());
                elm.SetAttribute("ForceMonochrome", s.ForceMonochrome.ToString());
                elm.SetAttribute("SavingMethod", Common.SaveMethodToID(s.SavingMethod));

                doc.DocumentElement.AppendChild(elm);
            }

            String filename = GetPredefinedFilename();
            String dir = Path.GetDirectoryName(filename);

            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            doc.Save(filename);
        }

        static String GetPredefinedFilename()
        {
            String sfolder = Common.GetSettingsFolder();
            String filename = Path.Combine(sfolder, cPreDefinedFile);
            return filename;
        }

        /// <summary>
        /// Always returns a new object: a copy of the preset for 0 to Count - 1, and reset defaults
        /// for any other value, including negative ones.
        /// </summary>
        protected static Common.NamedInkSavingSettings GetPredefinedSettings(int inNo)
        {
            var st = new Common.NamedInkSavingSettings();
            var pl = PredefinedList;

            if (inNo >= 0 && inNo < pl.Count)
            {
                st.CopyFrom(pl[inNo]);
            }
            else
            {
                st.ResetToDefault();
            }

            return st;
        }
        
    }
}
