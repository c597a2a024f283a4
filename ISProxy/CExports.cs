using System.IO;
using System.Xml;
using ISSupport;

namespace ISProxy
{
    public class CExports
    {
        private const string cLogFile = "Log.xml";

        /// <summary>
        /// Appends one log entry, written by a protected session, to the print log in the settings
        /// folder. Malformed XML throws, so the caller can keep the entry for a later run.
        /// </summary>
        public static void WriteLogFromXml(string inXml)
        {
            XmlDocument entry = new XmlDocument();
            entry.XmlResolver = null;
            entry.LoadXml(inXml);

            string filename = Path.Combine(Common.GetSettingsFolder(), cLogFile);
            XmlDocument log = new XmlDocument();
            log.XmlResolver = null;
            if (File.Exists(filename))
            {
                log.Load(filename);
            }
            else
            {
                log.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Log />");
            }
            log.DocumentElement.AppendChild(log.ImportNode(entry.DocumentElement, true));

            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            log.Save(filename);
        }
    }
}
