/*
 * Exercises the main UI program in three ways: as a separate Mono process with its own temp
 * folder, as Program.Main running on an STA thread inside the test process, and through its forms
 * created directly. Helpers reach private fields and protected methods by reflection, poll
 * conditions for about thirty seconds, and compare icons by their saved bytes. Dispose restores
 * the normal start type, disposes every open form and deletes the shared config folder, so no test
 * inherits windows or files from the one before.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ISMainUI;
using ISSupport;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;
using static ISSupport.Settings.PerUser.PerPrinter;

namespace InkSaver.Tests
{
    public class MainUITests : IsolatedTest
    {
        private static readonly string MainUI = Built(@"ISMainUI/bin/Debug/net48/ISMainUI.exe");
        /// <summary>
        /// This shared config folder under common application data holds TSkipApp.txt and
        /// TSInkToner.txt. Tests create it as needed, and Dispose deletes it.
        /// </summary>
        private static readonly string TSConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"TSaver3\Config");
        /// <summary>
        /// Program is looked up by name in frmMain's assembly. SetStartType and the Main test reach
        /// it only through reflection.
        /// </summary>
        private static readonly Type ProgramType = typeof(frmMain).Assembly.GetType("ISMainUI.Program");

        public override void Dispose()
        {
            SetStartType(Program_Normal);
            // The open forms are copied into a list first, because disposing a form removes it
            // from Application.OpenForms while the loop runs.
            foreach (Form form in new System.Collections.Generic.List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
            {
                form.Dispose();
            }
            if (Directory.Exists(TSConfigFolder))
            {
                Directory.Delete(TSConfigFolder, true);
            }
            base.Dispose();
        }

        /// <summary>
        /// These are written into Program.fStartFromPrograms as enum values. With Program_Hide,
        /// frmMain shows only its tray icon, as the hidden-start test checks.
        /// </summary>
        private const int Program_Hide = 0, Program_Normal = 1;

        private static void SetStartType(int inType)
        {
            // GetField without binding flags finds only a public field, and the null target works
            // because the field is static. Enum.ToObject is needed because SetValue will not store
            // a plain int into an enum-typed field.
            FieldInfo field = ProgramType.GetField("fStartFromPrograms");
            field.SetValue(null, Enum.ToObject(field.FieldType, inType));
        }

        private static Process StartMainUI(string inArguments, string inTempFolder)
        {
            // The executable path is quoted so that spaces in it survive. UseShellExecute must be
            // false, or the environment variables set below cannot be passed to the child.
            var info = new ProcessStartInfo("mono", "\"" + MainUI + "\" " + inArguments) { UseShellExecute = false };
            // Mono takes the temp path from TMPDIR, so each started process gets its own temp
            // folder.
            info.EnvironmentVariables["TMPDIR"] = inTempFolder;
            return Process.Start(info);
        }

        private static bool WaitFor(Func<bool> inCondition)
        {
            // Polls every 100 ms for at most 300 tries, about 30 seconds. It then checks once
            // more, so a condition that turned true during the last sleep still passes.
            for (int i = 0; i < 300 && !inCondition(); i++)
            {
                Thread.Sleep(100);
            }
            return inCondition();
        }

        private static T Find<T>(Form inForm, string inName) where T : Control
        {
            // Searches nested containers too. The [0] throws when no control has that name, so a
            // misspelt name fails the test at this point.
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        private static T Field<T>(object inObject, string inName)
        {
            // Reads a non-public instance field declared on the object's runtime type. For an
            // unknown name GetField returns null, and the GetValue call then throws.
            return (T)inObject.GetType().GetField(inName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(inObject);
        }

        /// <summary>
        /// Icons are compared as their saved bytes because Icon has no value equality.
        /// </summary>
        private static byte[] IconBytes(Icon inIcon)
        {
            using (var stream = new MemoryStream())
            {
                inIcon.Save(stream);
                return stream.ToArray();
            }
        }

        private static byte[] ResourceIconBytes(string inName)
        {
            // Loads the named icon from ISMainUI's compiled resources, so the tray icon can be
            // matched against the exact resource.
            return IconBytes((Icon)new ResourceManager("ISMainUI.Properties.Resources", typeof(frmMain).Assembly).GetObject(inName));
        }

        private static T OpenForm<T>() where T : Form
        {
            // Returns null when no form of that type is open, which is how the tests check that
            // the settings dialog has closed.
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        private static dlgCustomSavingSettings OpenSettings()
        {
            // Pending messages on this thread are processed before the lookup, so a form shown
            // through queued work can appear in OpenForms first.
            Application.DoEvents();
            return OpenForm<dlgCustomSavingSettings>();
        }

        [Fact]
        public void StartFetchesDriverInfoWritesTheSkipListAndUpdatesWhenNewer()
        {
            string server = NewTempFolder();
            string temp = NewTempFolder();
            // A local folder serves as the server: ServerURL gets its file URI, and the program
            // reads DriverInfo.xml and Update.txt from it. Update.txt holds a version line
            // followed by the setup URL.
            File.WriteAllText(Path.Combine(server, "DriverInfo.xml"),
                "<DriverInfo><ExcludeTSApplication>a.exe</ExcludeTSApplication><ExcludeTSApplication>b.exe</ExcludeTSApplication></DriverInfo>");
            // With version 1.0 the first start must not update: it keeps running, which the
            // three-second wait below checks.
            File.WriteAllText(Path.Combine(server, "Update.txt"), "1.0\r\n" + new Uri(Path.Combine(server, "setup.exe")).AbsoluteUri + "\r\n");
            Directory.CreateDirectory(TSConfigFolder);
            // Lines outside the #ISBegin/#ISEnd block must survive. As asserted below, the block
            // is rebuilt from the DriverInfo exclusions and moved to the top, old.exe is dropped,
            // and keep.exe and keep2.exe follow the block.
            File.WriteAllLines(Path.Combine(TSConfigFolder, "TSkipApp.txt"), new[] { "keep.exe", "#ISBegin", "old.exe", "#ISEnd", "keep2.exe" });
            SetMachineValue("ServerURL", new Uri(server).AbsoluteUri);

            using (Process older = StartMainUI("", temp))
            {
                Assert.True(WaitFor(() => File.Exists(SettingsFile("DriverInfo.xml")) && File.Exists(Path.Combine(TSConfigFolder, "TSInkToner.txt"))));
                // Not exiting within three seconds shows that no update ran, so the process is
                // killed here.
                Assert.False(older.WaitForExit(3000));
                older.Kill();
            }
            Assert.Equal(File.ReadAllText(Path.Combine(server, "DriverInfo.xml")), File.ReadAllText(SettingsFile("DriverInfo.xml")));
            Assert.Equal("0:\"*\"\r\n", File.ReadAllText(Path.Combine(TSConfigFolder, "TSInkToner.txt")));
            Assert.Equal(new[] { "#ISBegin", "a.exe", "b.exe", "#ISEnd", "keep.exe", "keep2.exe" }, File.ReadAllLines(Path.Combine(TSConfigFolder, "TSkipApp.txt")));

            string installed = Path.Combine(temp, "installed.txt");
            // Compiles a setup.exe into the server folder whose only effect is to create
            // installed.txt. That file proves the program launched the installer named in
            // Update.txt.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(server, "setup.exe") },
                "class Setup { static void Main() { System.IO.File.WriteAllText(@\"" + installed + "\", \"\"); } }");
            Assert.Empty(compiled.Errors);
            // Version 99.0 is newer than the build, so this start has to run setup and exit on its
            // own.
            File.WriteAllText(Path.Combine(server, "Update.txt"), "99.0\r\n" + new Uri(Path.Combine(server, "setup.exe")).AbsoluteUri + "\r\n");
            using (Process newer = StartMainUI("", temp))
            {
                Assert.True(newer.WaitForExit(30000));
            }
            // The installer may finish after the program has exited, so its marker file is polled
            // for.
            Assert.True(WaitFor(() => File.Exists(installed)));
        }

        [Fact]
        public void HiddenStartEndsWithoutRunOnLoginAndElseShowsOnlyTheTrayIcon()
        {
            // With RunOnLogin set to 0, a start with the HIDE argument has nothing to do and must
            // exit by itself.
            using (var key = Registry.CurrentUser.CreateSubKey(UserKey))
            {
                key.SetValue("RunOnLogin", 0);
            }
            using (Process hidden = StartMainUI("HIDE", NewTempFolder()))
            {
                Assert.True(hidden.WaitForExit(30000));
            }

            // In-process with the hidden start type, frmMain opens no settings dialog, keeps its
            // own window hidden and shows only the tray icon.
            SetStartType(Program_Hide);
            using (var main = new frmMain())
            {
                main.Show();
                Assert.Null(OpenSettings());
                Assert.True(Field<NotifyIcon>(main, "notifyIcon").Visible);
                Assert.False(main.Visible);
            }
        }

        [Fact]
        public void SettingsOpenForTheDefaultPrinterAndOKWritesThemBack()
        {
            // These values go to the system default printer, which is the printer the settings
            // dialog opens for.
            var printer = Settings.PerUser.PrinterSettings(new System.Drawing.Printing.PrinterSettings().PrinterName);
            printer.InkLevel = 40;
            printer.Duplex = true;
            printer.SavingMethod = SavingMethodType.Tiling;

            using (var changed = Common.CreateNotifyEvent("jp.co.melvofen.InkSaver.Settings.Changed", EventResetMode.AutoReset))
            using (var main = new frmMain())
            {
                main.Show();
                dlgCustomSavingSettings dialog = OpenSettings();
                Assert.NotNull(dialog);
                // The track bar runs opposite to the level, consistent with value = 75 − level: 75
                // − 40 = 35 here, and 75 − 60 = 15 after typing 60 below.
                Assert.Equal(35, Find<TrackBar>(dialog, "tbInkLevel").Value);
                Assert.True(Find<CheckBox>(dialog, "chkDuplex").Checked);
                Assert.True(Find<RadioButton>(dialog, "rbMethodTiling").Checked);
                Assert.Equal(ResourceIconBytes("IDI_ICON_APP_16"), IconBytes(Field<NotifyIcon>(main, "notifyIcon").Icon));

                var text = Find<TextBox>(dialog, "txtInkLevel");
                text.Text = "60";
                // Validation copies the text into the track bar and redraws the sample image.
                dialog.ValidateChildren();
                Assert.Equal(15, Find<TrackBar>(dialog, "tbInkLevel").Value);
                Assert.Equal(Color.FromArgb(255 - 50, 255 - 50, 255 - 50).ToArgb(), ((Bitmap)Find<PictureBox>(dialog, "picSample").Image).GetPixel(0, 0).ToArgb());
                // Both 80 and an empty entry raise a message, and the box returns to the last
                // accepted value, 60.
                foreach (string wrong in new[] { "80", "" })
                {
                    text.Text = wrong;
                    Assert.Equal("InkSaver", MessageShownBy(dialog, () => dialog.ValidateChildren()));
                    Assert.Equal("60", text.Text);
                }

                // Turning ink saving off disables the level panel, the prompt and monochrome
                // options and every method button, while duplex stays enabled.
                Find<CheckBox>(dialog, "chkUseInkSaver").Checked = false;
                foreach (string name in new[] { "pnlInkLevel", "chkPrompt", "chkMonochrome", "rbMethodAuto", "rbMethodTiling", "rbMethodGDIPlusTiling", "rbMethodBlending" })
                {
                    Assert.False(Find<Control>(dialog, name).Enabled, name);
                }
                Assert.True(Find<CheckBox>(dialog, "chkDuplex").Enabled);
                // A checked n-up box is saved as NupCount 2.
                Find<CheckBox>(dialog, "chkNupCount").Checked = true;
                Find<RadioButton>(dialog, "rbMethodBlending").Checked = true;
                Find<Button>(dialog, "btnOK").PerformClick();
                Assert.Null(OpenSettings());

                Assert.False(printer.UseInkSaver);
                Assert.Equal(60, printer.InkLevel);
                Assert.Equal(2, printer.NupCount);
                Assert.True(printer.Duplex);
                Assert.Equal(SavingMethodType.Blending, printer.SavingMethod);
                // The auto-reset event is created before the form, so OK's signal is kept until
                // WaitOne(0) checks it without blocking.
                Assert.True(changed.WaitOne(0));

                // Calls NotifyIcon's protected OnDoubleClick to act as a tray double-click, which
                // reopens the settings dialog.
                typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<NotifyIcon>(main, "notifyIcon"), new object[] { EventArgs.Empty });
                dialog = OpenSettings();
                Find<TextBox>(dialog, "txtInkLevel").Text = "10";
                dialog.ValidateChildren();
                // Cancel discards the typed 10, so the stored level stays 60.
                Find<Button>(dialog, "btnCancel").PerformClick();
                Assert.Null(OpenSettings());
                Assert.Equal(60, printer.InkLevel);
            }
        }

        [Fact]
        public void TheStartedProgramFollowsSettingsChangesASecondStartAndTheExitEvent()
        {
            // WinForms needs an STA thread. A background thread keeps a Main that never returns
            // from holding the test process open.
            var program = new Thread(() => ProgramType.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)) { IsBackground = true };
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            try
            {
                Assert.True(WaitFor(() => OpenForm<dlgCustomSavingSettings>() != null), "the start opens the settings");
                frmMain main = OpenForm<frmMain>();
                Assert.NotNull(main);
                // The main form belongs to the program's thread, so its Visible property is read
                // through Invoke, as are the dialog changes below.
                Assert.False((bool)main.Invoke(new Func<bool>(() => main.Visible)));
                Func<string, bool> iconIs = name => ResourceIconBytes(name).SequenceEqual(IconBytes(Field<NotifyIcon>(main, "notifyIcon").Icon));
                // With no prefs service running, the tray shows the disabled icon until
                // SavingStatus is set and a settings change is announced.
                Assert.True(iconIs("IDI_ICON_DISABLE_INK"), "no prefs service: the licence counts as expired");

                Settings.PerUser.SavingStatus = true;
                Common.NotifySettingChanged();
                Assert.True(WaitFor(() => iconIs("IDI_ICON_APP_16")));

                dlgCustomSavingSettings dialog = OpenForm<dlgCustomSavingSettings>();
                dialog.Invoke(new Action(() =>
                {
                    Find<CheckBox>(dialog, "chkUseInkSaver").Checked = false;
                    Find<Button>(dialog, "btnOK").PerformClick();
                }));
                Assert.True(WaitFor(() => iconIs("IDI_ICON_DISABLE_INK")));
                Assert.Null(OpenForm<dlgCustomSavingSettings>());

                // Signalling the Open event, as a second start of the program would, must bring
                // the settings dialog back.
                Common.NotifyEvent("jp.co.melvofen.InkSaver.MainUI.Open");
                Assert.True(WaitFor(() => OpenForm<dlgCustomSavingSettings>() != null), "a second start opens the settings again");
            }
            finally
            {
                // Application.Exit closes every form. Mono sends its quit message to the process's first
                // WinForms thread, which in this test process is not always the program's, so the test
                // waits for the forms to close rather than for Main to return.
                Common.NotifyEvent("Global\\jp.co.melvofen.InkSaver.MainUI.Exit");
                Assert.True(WaitFor(() => Application.OpenForms.Count == 0), "the exit event ends the program");
            }
        }

        [Fact]
        public void AboutShowsTheRegistrationAtTheImagesSizeAndClosesOnAClick()
        {
            using (var about = new dlgAbout())
            {
                about.Show();
                Application.DoEvents();
                Assert.Equal(new Size(430, 411), about.ClientSize);
                Assert.Equal("InkSaver のバージョン情報", about.Text);
                Assert.Equal(ISSupport.Properties.Resources.IDS_STRING_COPYRIGHT, Field<Label>(about, "labelCopyright").Text);
                Assert.Equal(Environment.NewLine + Environment.NewLine + Environment.NewLine, Field<Label>(about, "labelUserName").Text);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Label>(about, "labelCopyright"), new object[] { EventArgs.Empty });
                Assert.False(about.Visible);
            }
        }
    }
}
