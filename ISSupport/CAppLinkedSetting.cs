/*
 * Keeps a list of named ink-saving settings, one per application name. The list is loaded from an
 * XML file in the settings folder the first time Items is read, and Save writes it back. If that
 * file is absent, Load reads a copy under the per-machine page path instead, but Save only ever
 * writes to the settings folder. Each setting maps to one InkSavingSetting element:
 * LoadInkSavingSettingsFromElement reads its attributes and SaveInkSavingSettingsToElement writes
 * them. Name lookups ignore case, and SetByName changes only memory until Save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace ISSupport
{
    public class CAppLinkedSetting
    {
        protected const string cAppDefaultFile = "AppDefault.xml";

        protected List<Common.NamedInkSavingSettings> mAppDefaultList = new List<Common.NamedInkSavingSettings>();

        private bool mAppDefaultListInitialized = false;

        static string GetFilename()
        {
            var folder = Common.GetSettingsFolder();
            var filename = Path.Combine(folder, cAppDefaultFile);

            return filename;
        }

        public List<Common.NamedInkSavingSettings> Items
        {
            get
            {
                if (!mAppDefaultListInitialized)
                {
                    // The flag is set before Load so a missing or unreadable file is not retried
                    // on every read; Items then returns the existing list, which starts empty.
                    mAppDefaultListInitialized = true;

                    Load();
                }

                return mAppDefaultList;
            }
        }

        public void CopyItems(List<Common.NamedInkSavingSettings> outList)
        {
            // Fills outList with new objects via CopyFrom and appends them without clearing
            // outList first.
            foreach (var setting in Items)
            {
                var n = new Common.NamedInkSavingSettings();
                n.CopyFrom(setting);

                outList.Add(n);
            }
        }

        public void SetList(List<Common.NamedInkSavingSettings> inList)
        {
            // Marking the list initialized keeps a later Items read from calling Load and
            // replacing the supplied list with the file's contents.
            mAppDefaultListInitialized = true;

            mAppDefaultList.Clear();
            mAppDefaultList.AddRange(inList);

            Save();
        }


        public Common.NamedInkSavingSettings GetByName(string inName)
        {
            // List.Find returns null when no name matches.
            var n = Items.Find(X => string.Equals(X.Name, inName, StringComparison.OrdinalIgnoreCase));
            return n;
        }

        public void SetByName(Common.NamedInkSavingSettings inSetting)
        {
            var n = Items.Find(X => string.Equals(X.Name, inSetting.Name, StringComparison.OrdinalIgnoreCase));

            if (n != null)
            {
                // have an existing item for this app, modify it
                n.CopyFrom(inSetting);
            }
            else
            {
                // Add new setting
                var item = new Common.NamedInkSavingSettings();
                Items.Add(item);
                item.CopyFrom(inSetting);
            }
        }

        public void SetByNameAndSave(Common.NamedInkSavingSettings inSetting)
        {
            SetByName(inSetting);
            Save();
        }

        private bool Load()
        {
            bool result = false;

            var filename = GetFilename();

            // Falls back to a copy stored with the page files when no per-user settings file
            // exists yet.
            if (!File.Exists(filename))
            {
                filename = Path.Combine(Settings.PerMachine.PagePath, cAppDefaultFile);
            }

            if (File.Exists(filename))
            {
                Common.IgnoreError(() =>
                {
                    // The list is built locally and assigned only after every element is parsed,
                    // so a failure partway leaves mAppDefaultList as it was and result false.
                    var list = new List<Common.NamedInkSavingSettings>();

                    var xml = new XmlDocument();
                    // Without a resolver, the XmlDocument does not fetch external DTDs or entities
                    // while loading.
                    xml.XmlResolver = null;
                    xml.Load(filename);

                    // The // path matches InkSavingSetting elements at any depth, not only direct
                    // children of root.
                    var elemSettings = xml.SelectNodes("//InkSavingSetting");

                    foreach (XmlNode elem in elemSettings)
                    {
                        var newSetting = LoadInkSavingSettingsFromElement(elem);
                        
                        list.Add(newSetting);
                    }

                    mAppDefaultList = list;

                    result = true;
                });
            }

            return result;
        }


        public static Common.NamedInkSavingSettings LoadInkSavingSettingsFromElement(XmlNode elem)
        {
            var newSetting = new Common.NamedInkSavingSettings();

            // A missing attribute makes Attributes[...] null, so .Value throws; bool.Parse accepts
            // the "True"/"False" text that Save writes.
            newSetting.Name = elem.Attributes["ExeName"].Value;
            newSetting.UseInkSaver = bool.Parse(elem.Attributes["UseInkSaver"].Value);
            newSetting.PromptPerJob = bool.Parse(elem.Attributes["PromptPerJob"].Value);
            newSetting.ForceMonochrome = bool.Parse(elem.Attributes["ForceMonochrome"].Value);
            newSetting.Duplex = bool.Parse(elem.Attributes["Duplex"].Value);

            // Unlike InkLevel below, a bad NupCount does not throw: TryParse leaves it 0.
            int.TryParse(elem.Attributes["NupCount"].Value, out newSetting.NupCount);

            newSetting.InkLevel = int.Parse(elem.Attributes["InkLevel"].Value);
            newSetting.SavingMethod = Common.GetXmlAttr(elem, "SavingMethod", newSetting.SavingMethod);

            return newSetting;
        }


        public void Save()
        {
            var xml = new XmlDocument();
            // Starts from an empty root each time, so the file is replaced wholesale with the
            // current Items.
            xml.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><root />");

            // Reading Items here runs Load if nothing has been read yet, so saving first keeps the
            // file's existing entries.
            foreach (var setting in Items)
            {
                var elem = SaveInkSavingSettingsToElement(xml, setting);
                xml.DocumentElement.AppendChild(elem);
            }

            string filename = GetFilename();
            {
                var folder = Path.GetDirectoryName(filename);

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                xml.Save(filename);
            }
        }

        /// <summary>
        /// Writes the same attribute names Load reads; bool and int values go through ToString, so
        /// they parse back unchanged.
        /// </summary>
        public static XmlElement SaveInkSavingSettingsToElement(XmlDocument xml, Common.NamedInkSavingSettings setting)
        {
            var elem = xml.CreateElement("InkSavingSetting");
            elem.SetAttribute("ExeName", setting.Name);
            elem.SetAttribute("UseInkSaver", setting.UseInkSaver.ToString());
            elem.SetAttribute("InkLevel", setting.InkLevel.ToString());
            elem.SetAttribute("Duplex", setting.Duplex.ToString());
            elem.SetAttribute("NupCount", setting.NupCount.ToString());
            elem.SetAttribute("PromptPerJob", setting.PromptPerJob.ToString());
            elem.SetAttribute("ForceMonochrome", setting.ForceMonochrome.ToString());
            elem.SetAttribute("SavingMethod", Common.SaveMethodToID(setting.SavingMethod));

            return elem;
        }
    }
}
