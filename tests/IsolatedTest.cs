/*
 * Base for tests that work on the real registry and the per-user settings folder, with helpers
 * that find built programs, write machine values, make scratch folders and catch message boxes.
 * Parallel runs are turned off for the whole assembly because every test shares the same keys and
 * folders, and one test's cleanup would wipe another's data.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ISSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InkSaver.Tests
{
    /// <summary>
    /// Each test starts and ends with none of the program's registry keys or files.
    /// </summary>
    public abstract class IsolatedTest : IDisposable
    {
        /// <summary>
        /// The same path Settings uses; tests build protected-area and machine keys from it.
        /// </summary>
        protected const string UserKey = @"Software\WelsaFen\InkSaver";

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so cleanup runs
        /// before and after every test.
        /// </summary>
        protected IsolatedTest()
        {
            Clean();
        }

        public virtual void Dispose()
        {
            Clean();
        }

        protected static string SettingsFile(string inName)
        {
            return Path.Combine(Common.GetSettingsFolder(), inName);
        }

        /// <summary>
        /// A file of the checkout, such as a built program.
        /// </summary>
        protected static string Built(string inRelativePath)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder at a time. TrimEnd drops a trailing '/' that would make
            // GetDirectoryName return the same folder: for example, .../bin/Debug/ becomes
            // .../bin/Debug and then gives .../bin.
            while (!File.Exists(Path.Combine(folder, "InkSaver.sln")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return Path.Combine(folder, inRelativePath);
        }

        /// <summary>
        /// Runs the action and gives back the caption of the message box it shows over the dialog,
        /// closing it.
        /// </summary>
        protected static string MessageShownBy(Form inDialog, Action inAction)
        {
            string caption = null;
            using (var timer = new Timer { Interval = 100 })
            {
                // A Forms timer ticks on the UI thread, and it still fires while inAction blocks
                // because the modal box runs its own message loop.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Every 100 ms it looks for the first modal form other than inDialog; if
                        // none appears, the caption stays null.
                        if (form != inDialog && form.Modal)
                        {
                            caption = form.Text;
                            form.Close();
                            timer.Stop();
                            break;
                        }
                    }
                };
                timer.Start();
                inAction();
            }
            return caption;
        }

        protected static void SetMachineValue(string inName, object inValue)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(UserKey))
            {
                // For PerMachine values that have no setter, such as ServerURL.
                key.SetValue(inName, inValue);
            }
        }

        protected static string NewTempFolder()
        {
            // Inside InkSaverTest, which Clean deletes.
            string folder = Path.Combine(Path.GetTempPath(), "InkSaverTest", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void Clean()
        {
            // With false, a missing key is no error; the InternetRegistry tree is the protected
            // area that AgentTests seeds.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\WelsaFen", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\InternetRegistry", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\WelsaFen", false);
            // The parent of the settings folder, so the whole WelsaFen folder in the user's
            // application data is removed.
            string folder = Path.GetDirectoryName(Common.GetSettingsFolder());
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            string temp = Path.Combine(Path.GetTempPath(), "InkSaverTest");
            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }
        }
    }
}
