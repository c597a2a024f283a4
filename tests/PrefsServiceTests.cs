/*
 * Builds the prefs service object by reflection from the ISPrefsSvc assembly and checks its
 * licence answers. It also checks that dialog calls given a parent handle reach the library, which
 * shows up as the call names on native stderr. Per-application settings it stores are merged by
 * name without regard to case.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ISSupport;
using Xunit;

namespace InkSaver.Tests
{
    /// <summary>
    /// The service object as ISPrefsSvc.exe makes it, with the licence stand-in from stubs/bin.
    /// </summary>
    public class PrefsServiceTests : IsolatedTest
    {
        private static IPrefsService NewService()
        {
            Type type = System.Reflection.Assembly.Load("ISPrefsSvc").GetType("ISPrefsSvc.CPrefsService", true);
            // The true argument lets Activator use a non-public constructor.
            return (IPrefsService)Activator.CreateInstance(type, true);
        }

        [DllImport("libc")]
        private static extern int dup(int inFile);
        [DllImport("libc")]
        private static extern int dup2(int inFile, int inTarget);
        [DllImport("libc")]
        private static extern int open(string inPath, int inFlags, int inMode);
        [DllImport("libc")]
        private static extern int close(int inFile);

        /// <summary>
        /// Runs the action with the process's native stderr sent to a file, and gives back what was written.
        /// </summary>
        private static string NativeStderrOf(Action inAction)
        {
            string path = Path.Combine(NewTempFolder(), "stderr.txt");
            // A duplicate of descriptor 2 is kept so that stderr can be restored. dup2 then points
            // descriptor 2 at the file, so native writes land there.
            int saved = dup(2);
            int file = open(path, 0x241, 420);
            dup2(file, 2);
            try
            {
                inAction();
            }
            finally
            {
                // Restoring happens in finally even if the action throws. Both extra descriptors
                // are closed before the file is read.
                dup2(saved, 2);
                close(file);
                close(saved);
            }
            return File.ReadAllText(path);
        }

        [Fact]
        public void LicenceAnswersComeFromTheRefusingLibrary()
        {
            IPrefsService service = NewService();
            Assert.Equal("", service.GetRegisterUserName());
            Assert.True(service.IsTrialMode());
            Assert.True(service.IsExpired());
            Assert.False(service.IsShowRegCode());
            Assert.False(service.ClearRegistrationInfo());
            Assert.Contains("stand-in", service.GetRegistrationDesc());
            Assert.Contains("stand-in", service.GetCertDesc());
            Assert.Contains("stand-in", service.GetProdVersion());
            Assert.Contains("stand-in", service.GetExpiryCountOrRegKey());
        }

        [Fact]
        public void DialogCallsWithAParentReachTheLibrary()
        {
            IPrefsService service = NewService();
            // The flag starts true, so the assertion proves that PopUpNagUI really returned false.
            bool nagged = true;
            string written = NativeStderrOf(() =>
            {
                // A non-zero parent handle is passed to each call. Each call's name must then
                // appear in the captured stderr.
                service.ShowExpiredDlg(new IntPtr(1));
                service.AskForRegistrationCode(new IntPtr(1));
                nagged = service.PopUpNagUI(new IntPtr(1));
            });
            Assert.False(nagged);
            Assert.Contains("ShowExpiredDlg", written);
            Assert.Contains("AskForRegistrationCode", written);
            Assert.Contains("PopUpNagUI", written);
        }

        [Fact]
        public void ApplicationSettingsAreSavedAndUpdatedByName()
        {
            IPrefsService service = NewService();
            service.SetAppDefinedSettingByName(new Common.NamedInkSavingSettings { Name = "Word.exe", InkLevel = 40 });
            // The same name in different case replaces the first entry, so one item remains with
            // level 55 and duplex on.
            service.SetAppDefinedSettingByName(new Common.NamedInkSavingSettings { Name = "WORD.EXE", InkLevel = 55, Duplex = true });

            // A new CAppLinkedSetting reads back what the service saved.
            var saved = new CAppLinkedSetting();
            Assert.Single(saved.Items);
            Assert.Equal(55, saved.GetByName("word.exe").InkLevel);
            Assert.True(saved.GetByName("word.exe").Duplex);
        }
    }
}
