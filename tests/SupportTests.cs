/*
 * Tests the support library directly. It covers app-linked settings saved to AppDefault.xml and
 * found again without regard to case, the predefined presets and where confirm-time settings come
 * from, and the analytics client id. It also covers prefs answers with no service running,
 * saving-method XML attributes, shared printer name encoding, and the defaults read when nothing
 * is stored. The tests rely on IsolatedTest's helpers SettingsFile, SetMachineValue and
 * NewTempFolder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ISSupport;
using Xunit;
using static ISSupport.Settings.PerUser.PerPrinter;

namespace InkSaver.Tests
{
    public class SupportTests : IsolatedTest
    {
        private static Common.NamedInkSavingSettings App(string inName, int inLevel)
        {
            // NupCount 2 and Blending are set so a reload can be checked for more than the ink
            // level.
            return new Common.NamedInkSavingSettings { Name = inName, InkLevel = inLevel, NupCount = 2, SavingMethod = SavingMethodType.Blending };
        }

        [Fact]
        public void AppLinkedSettingsAreSavedAndFoundAgainIgnoringCase()
        {
            var setting = new CAppLinkedSetting();
            setting.SetByNameAndSave(App("Word.exe", 40));
            setting.SetByNameAndSave(App("Excel.exe", 60));

            // SetByNameAndSave writes AppDefault.xml into the settings folder.
            Assert.True(File.Exists(SettingsFile("AppDefault.xml")));
            var reloaded = new CAppLinkedSetting();
            Assert.Equal(2, reloaded.Items.Count);
            var word = reloaded.GetByName("WORD.EXE");
            Assert.Equal(40, word.InkLevel);
            Assert.Equal(2, word.NupCount);
            Assert.Equal(SavingMethodType.Blending, word.SavingMethod);
            Assert.Equal(60, reloaded.GetByName("excel.exe").InkLevel);
        }

        [Fact]
        public void AppLinkedSettingsFallBackToPagePathAndSurviveAMalformedFile()
        {
            string pagePath = NewTempFolder();
            // With no per-user file, settings are read from AppDefault.xml in the machine's
            // PagePath. That file has no SavingMethod attribute, so the method reads as Undefined.
            SetMachineValue("PagePath", pagePath);
            File.WriteAllText(Path.Combine(pagePath, "AppDefault.xml"),
                "<root><InkSavingSetting ExeName=\"Paint.exe\" UseInkSaver=\"False\" InkLevel=\"70\" Duplex=\"True\" NupCount=\"1\" PromptPerJob=\"True\" ForceMonochrome=\"False\" /></root>");
            var machine = new CAppLinkedSetting().GetByName("paint.exe");
            Assert.Equal(70, machine.InkLevel);
            Assert.False(machine.UseInkSaver);
            Assert.Equal(SavingMethodType.Undefined, machine.SavingMethod);

            Directory.CreateDirectory(Common.GetSettingsFolder());
            // A truncated per-user file loads as an empty list instead of throwing, and the valid
            // PagePath file is not used in its place.
            File.WriteAllText(SettingsFile("AppDefault.xml"), "<root><InkSavingSetting ExeName=\"x.exe\"");
            Assert.Empty(new CAppLinkedSetting().Items);
        }

        private static void ResetPredefinedCache()
        {
            var type = typeof(CPredefinedSetting);
            // CPredefinedSetting caches its list in static fields. Resetting them makes each test
            // load the list anew instead of using what an earlier test left.
            type.GetField("mPredefinedListInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            type.GetField("mPredefinedList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<Common.NamedInkSavingSettings>());
        }

        [Fact]
        public void PredefinedListsHoldTheBuiltInPresets()
        {
            ResetPredefinedCache();
            string[] edit = CPredefinedSetting.GetPredefinedListForEdit();
            // 13 entries = a leading prompt + 11 presets + a trailing edit item, matching the 11
            // entries of the select list.
            Assert.Equal(13, edit.Length);
            Assert.Equal("登録済み設定から選択", edit.First());
            Assert.Equal("<編集...>", edit.Last());
            string[] confirm = CPredefinedSetting.GetPredefinedListForConfirm("word.exe");
            // The confirm list starts with the printer default and the application default before
            // the presets, so confirm index 4 is the third preset.
            Assert.Equal(new[] { "プリンタの標準設定", "アプリケーションの標準設定", "25%カラー印刷" }, confirm.Take(3));
            Assert.Equal(11, CPredefinedSetting.GetPredefinedListForSelect().Length);
            Assert.Equal(75, CPredefinedSetting.GetPredefinedSettingsForConfirm(4, "p", "a").InkLevel);
        }

        [Fact]
        public void ConfirmSettingsComeFromThePrinterOrTheApplication()
        {
            var printer = Settings.PerUser.PrinterSettings(@"\\server\printer");
            printer.InkLevel = 60;
            printer.ForceMonochrome = true;
            printer.SavingMethod = SavingMethodType.Tiling;
            // Index 0 returns the named printer's stored settings.
            var fromPrinter = CPredefinedSetting.GetPredefinedSettingsForConfirm(0, @"\\server\printer", "word.exe");
            Assert.Equal(60, fromPrinter.InkLevel);
            Assert.True(fromPrinter.ForceMonochrome);
            Assert.Equal(SavingMethodType.Tiling, fromPrinter.SavingMethod);

            // Index 1 returns the application's settings. That is 25 while no entry is stored, and
            // 45 once Word.exe is saved.
            Assert.Equal(25, CPredefinedSetting.GetPredefinedSettingsForConfirm(1, "p", "word.exe").InkLevel);
            new CAppLinkedSetting().SetByNameAndSave(App("Word.exe", 45));
            Assert.Equal(45, CPredefinedSetting.GetPredefinedSettingsForConfirm(1, "p", "word.exe").InkLevel);
        }

        [Fact]
        public void PredefinedSettingsAreWrittenAndLoadBack()
        {
            ResetPredefinedCache();
            var list = CPredefinedSetting.GetPredefinedSettingsList();
            // Only the first preset is kept and Mine is added. Saving writes Predefined.xml, and
            // the reset below forces a reload from that file.
            list.RemoveRange(1, list.Count - 1);
            list.Add(App("Mine", 33));
            CPredefinedSetting.SetPredefinedSettingsList(list);
            Assert.True(File.Exists(SettingsFile("Predefined.xml")));

            ResetPredefinedCache();
            Assert.Equal(new[] { "25%カラー印刷", "Mine" }, CPredefinedSetting.GetPredefinedListForSelect());
            var mine = CPredefinedSetting.GetPredefinedSettingsForSelect(1);
            Assert.Equal(33, mine.InkLevel);
            Assert.Equal(SavingMethodType.Blending, mine.SavingMethod);
            // Edit index 0 is the first preset even though the edit list's strings start with a
            // prompt.
            Assert.Equal(25, CPredefinedSetting.GetPredefinedSettingsForEdit(0).InkLevel);
        }

        [Fact]
        public void AnalyticsHitsNeedGAEnabledAndReuseOneClientId()
        {
            // Sending would need the network: hits go to a closed port on this machine.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            using (var form = new Form())
            {
                Common.GAScreen(form, Common.ScreenName.About);
                // While GAEnabled is unset, GAScreen creates no client id. After it is enabled,
                // the first hit creates one and later hits reuse it.
                Assert.Equal("", Settings.PerMachine.GACID);

                SetMachineValue("GAEnabled", 1);
                Common.GAScreen(form, Common.ScreenName.About);
                string clientId = Settings.PerMachine.GACID;
                Assert.NotEmpty(clientId);
                Common.GAUserAction(Common.ScreenName.CustomSaving, Common.FunctionName.OK, Common.UIName.DialogButton);
                Assert.Equal(clientId, Settings.PerMachine.GACID);
            }
        }

        [Fact]
        public void PrefsAnswerEmptyAndSavingTurnsOffWithoutAService()
        {
            Settings.PerUser.SavingStatus = true;
            // With no service answering, SetupSavingStatus turns SavingStatus off, and every
            // getter gives an empty string or false.
            ISPrefs.SetupSavingStatus();
            Assert.False(Settings.PerUser.SavingStatus);
            Assert.Equal("", ISPrefs.GetRegisterUserName());
            Assert.Equal("", ISPrefs.GetCertDesc());
            Assert.Equal("", ISPrefs.GetProdVersion());
            Assert.Equal("", ISPrefs.GetExpiryCountOrRegKey());
            Assert.Equal("", ISPrefs.GetRegistrationDesc());
            Assert.False(ISPrefs.IsShowRegCode());
            Assert.False(ISPrefs.IsTrialMode());
        }

        [Fact]
        public void SavingMethodIdsRoundTripAndFallBackToTheDefault()
        {
            var doc = new XmlDocument();
            // Attribute A holds the id for GDIPlusTiling. Unknown text, the number 9 and a missing
            // attribute all give back the default passed in.
            doc.LoadXml("<s A=\"" + Common.SaveMethodToID(SavingMethodType.GDIPlusTiling) + "\" B=\"Nonsense\" C=\"9\" />");
            Assert.Equal(SavingMethodType.GDIPlusTiling, Common.GetXmlAttr(doc.DocumentElement, "A", SavingMethodType.Undefined));
            Assert.Equal(SavingMethodType.Tiling, Common.GetXmlAttr(doc.DocumentElement, "B", SavingMethodType.Tiling));
            Assert.Equal(SavingMethodType.Tiling, Common.GetXmlAttr(doc.DocumentElement, "C", SavingMethodType.Tiling));
            Assert.Equal(SavingMethodType.Blending, Common.GetXmlAttr(doc.DocumentElement, "D", SavingMethodType.Blending));
        }

        [Fact]
        public void SharedPrinterNamesBecomeKeyNamesAndBack()
        {
            // Backslashes become commas because registry key names cannot contain backslashes, and
            // decoding restores them.
            Assert.Equal(",,server,printer", Common.EncodeSharedPrinter(@"\\server\printer"));
            Assert.Equal(@"\\server\printer", Common.DecodeSharedPrinter(",,server,printer"));
        }

        [Fact]
        public void AbsentSettingsReadAsDefaults()
        {
            var printer = Settings.PerUser.PrinterSettings("Any");
            Assert.True(printer.UseInkSaver);
            Assert.Equal(25, printer.InkLevel);
            Assert.True(printer.PromptPerJob);
            Assert.False(printer.ForceMonochrome);
            Assert.False(printer.Duplex);
            Assert.Equal(1, printer.NupCount);
            Assert.Equal(SavingMethodType.Undefined, printer.SavingMethod);
            Assert.True(Settings.PerUser.RunOnLogin);
            Assert.True(Settings.PerUser.SavingStatus);
            Assert.False(Settings.PerMachine.GAEnabled);
            Assert.Equal("", Settings.PerMachine.ServerURL);
            // With nothing stored, PagePath falls back to the application's base directory.
            Assert.Equal(System.AppDomain.CurrentDomain.BaseDirectory, Settings.PerMachine.PagePath);
        }
    }
}
