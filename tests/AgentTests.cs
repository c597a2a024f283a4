/*
 * Checks ISIEAgent.exe end to end. Each test seeds registry values under the user's protected
 * area, runs the built agent in a separate process with one or more commands, and then reads the
 * results through Settings, Log.xml or CAppLinkedSetting. It also checks what the agent left
 * behind in the protected area. Through IsolatedTest the keys and folders are wiped around every
 * test, so seeded data never carries over into the next one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using ISSupport;
using Xunit;

namespace InkSaver.Tests
{
    /// <summary>
    /// Runs the built ISIEAgent.exe as the README does, on what a protected session left behind.
    /// </summary>
    public class AgentTests : IsolatedTest
    {
        private static readonly string Agent = Built(@"ISIEAgent/bin/Debug/net48/ISIEAgent.exe");

        private static string ProtectedArea()
        {
            // GetCurrentUserSIDString is not public, so it is reached by reflection on the agent's
            // own assembly; calling the agent's method makes the test build the same path the
            // agent reads.
            MethodInfo sid = Assembly.LoadFrom(Agent).GetType("ISIEAgent.Program").GetMethod("GetCurrentUserSIDString", BindingFlags.NonPublic | BindingFlags.Static);
            return @"Software\Microsoft\Internet Explorer\InternetRegistry\REGISTRY\USER\" + sid.Invoke(null, null) + @"\" + UserKey;
        }

        internal static void Run(string inProgram, string inArguments)
        {
            // The path is quoted so that a checkout folder with spaces stays one argument; the
            // agent's exit code is not checked, only that it ends within 60 seconds.
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + inProgram + "\" " + inArguments) { UseShellExecute = false }))
            {
                Assert.True(process.WaitForExit(60000));
            }
        }

        [Fact]
        public void CopyBackMovesPrinterSettingsIntoTheUsersOwn()
        {
            string area = ProtectedArea();
            using (var printers = Registry.CurrentUser.CreateSubKey(area + @"\ISPrinters"))
            {
                // The encoded form of \\server\printer, so the copy should land where
                // PrinterSettings(@"\\server\printer") looks.
                using (var shared = printers.CreateSubKey(",,server,printer"))
                {
                    shared.SetValue("InkLevel", 60);
                    shared.SetValue("ForceMonochrome", 1);
                }
                using (var local = printers.CreateSubKey("Local"))
                {
                    local.SetValue("UseInkSaver", 0);
                }
                // With its path, this name is too long for Mono's registry: its copy fails, so it must stay.
                using (var failing = printers.CreateSubKey(new string('p', 240)))
                {
                    failing.SetValue("InkLevel", 40);
                }
            }

            Run(Agent, "copybackieregistry");

            var shared2 = Settings.PerUser.PrinterSettings(@"\\server\printer");
            Assert.Equal(60, shared2.InkLevel);
            Assert.True(shared2.ForceMonochrome);
            // UseInkSaver was never seeded for the shared printer, so it reads as the default,
            // true.
            Assert.True(shared2.UseInkSaver);
            Assert.False(Settings.PerUser.PrinterSettings("Local").UseInkSaver);
            using (var printers = Registry.CurrentUser.OpenSubKey(area + @"\ISPrinters"))
            {
                // Keys whose copy succeeded are gone from the protected area; only the one whose
                // copy failed remains.
                Assert.Equal(new[] { new string('p', 240) }, printers.GetSubKeyNames());
            }
        }

        [Fact]
        public void LogEntriesAreAppendedAndMalformedOnesKept()
        {
            string area = ProtectedArea();
            using (var log = Registry.CurrentUser.CreateSubKey(area + @"\Log"))
            {
                log.SetValue("1", "<Job Document=\"a.doc\" Pages=\"2\" />");
                // Cut-off XML: WriteLogFromXml throws on it, so the agent is expected to leave
                // this value in place.
                log.SetValue("2", "<Job Document=");
            }

            // No ISPrinters key was left: the copy-back fails, and the log is still written.
            Run(Agent, "CopyBackIERegistry WriteLogFromIERegistry");

            var doc = new XmlDocument();
            doc.Load(SettingsFile("Log.xml"));
            // Only the appended entry is checked, not the name of the root element.
            Assert.Equal("a.doc", ((XmlElement)doc.SelectSingleNode("/*/Job")).GetAttribute("Document"));
            using (var log = Registry.CurrentUser.OpenSubKey(area + @"\Log"))
            {
                Assert.Equal(new[] { "2" }, log.GetValueNames());
            }
        }

        [Fact]
        public void ApplicationSettingsAreMergedByExeName()
        {
            // An existing entry whose name differs from the protected one only in case.
            new CAppLinkedSetting().SetByNameAndSave(new Common.NamedInkSavingSettings { Name = "Word.exe", InkLevel = 10 });
            string area = ProtectedArea();
            using (var key = Registry.CurrentUser.CreateSubKey(area))
            {
                // Two elements with no common root, one for each application.
                key.SetValue("AppSettings",
                    "<InkSavingSetting ExeName=\"WORD.EXE\" UseInkSaver=\"True\" InkLevel=\"50\" Duplex=\"False\" NupCount=\"1\" PromptPerJob=\"True\" ForceMonochrome=\"False\" />" +
                    "<InkSavingSetting ExeName=\"Excel.exe\" UseInkSaver=\"False\" InkLevel=\"30\" Duplex=\"True\" NupCount=\"2\" PromptPerJob=\"False\" ForceMonochrome=\"True\" SavingMethod=\"Tiling\" />");
            }

            Run(Agent, "WriteAppSettingsFromIERegistry");

            var settings = new CAppLinkedSetting();
            Assert.Equal(2, settings.Items.Count);
            // There is one item for Word rather than two, and the protected level 50 replaced 10,
            // so names are matched regardless of case.
            Assert.Equal(50, settings.GetByName("word.exe").InkLevel);
            Assert.Equal(2, settings.GetByName("excel.exe").NupCount);
            using (var key = Registry.CurrentUser.OpenSubKey(area))
            {
                // The value is removed once it has been merged.
                Assert.Null(key.GetValue("AppSettings"));
            }
        }
    }
}
