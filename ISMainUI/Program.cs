/*
 * Starts the tray side of the product. It reads the switches, refreshes driver info and the shared
 * Config folder files, starts the helper agents, then runs one hidden main form per session. The
 * first instance owns a named mutex and starts a background thread that waits on named events:
 * exit ends the message loop, open shows the settings, and a settings change refreshes the tray
 * icon, each run on the form's thread through Invoke. A second instance only sets the open event
 * and quits. The config helpers rewrite INI sections and text files in place and keep the lines
 * they do not own.
 */
namespace ISMainUI
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
	using ISSupport;
	using System.IO;
	using System.Security.AccessControl;
    using System.Security.Principal;

	static class Program
	{
        internal const string MUTEX_NAME = "833F90F5-CAA2-4939-A518-67B65C803D8C";
        internal const string kHideParam = "hide";
        internal const string kRebootParam = "reboot";

		public enum StartType
		{
			Hide = 0,
			Normal = 1,
			Reboot = 2
		}
		/// <summary>
		/// Read by frmMain when it is shown, where Hide keeps the settings from opening.
		/// ProcessArguments sets it, and the last hide or reboot switch on the command line wins.
		/// </summary>
		public static StartType fStartFromPrograms = StartType.Normal;
		private class NativeMethods
		{
			[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
			internal static extern uint GetPrivateProfileSection(string lpAppName, 
				char[] lpReturnedString, int nSize, string lpFileName);
			
			[DllImport("kernel32.dll")]
			internal static extern bool WritePrivateProfileSection(string lpAppName, 
				string lpString, string lpFileName);
		}


		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ChangeWindowMessageFilter(UInt32 message, UInt32 dwFlag);

		/// <summary>
		/// Looks first for a top-level window of any class with this title, then for one of the
		/// standard dialog class #32770; when neither exists nothing happens.
		/// </summary>
		static void FindAndForegroundWindow(string inTitle)
		{
			IntPtr window = FindWindow(null, inTitle);
			if (window == IntPtr.Zero) window = FindWindow("#32770", inTitle);
			if (window != IntPtr.Zero)
			{
				SetForegroundWindow(window);
			}
		}


		
		/// <summary>
		/// Private messages numbered from WM_USER; EnableWindowMessages lets each of them through
		/// from processes of lower integrity.
		/// </summary>
		internal const uint WM_USER = 0x0400;
		internal const uint WM_SYSTEM_TRAY = WM_USER + 0x0001;
		internal const uint WM_PRNTDEMO_RESET = WM_USER + 0x0002;

        internal const uint WM_RESTART = WM_USER + 0x0003;

        internal const uint WM_PERJOBVALUERESET = WM_USER + 0x0004;
		internal const uint WM_DESTROYIS = WM_USER+ 0x0005;

		internal const uint SYSTEM_TRAY_ICON_ID = 1000;

		const int MSGFLT_ADD = 1;

		/// <summary>
		/// An exception from any call is swallowed and skips the calls after it, so the filter
		/// never stops startup.
		/// </summary>
		static void EnableWindowMessages()
		{
			Common.IgnoreError(delegate() {
				ChangeWindowMessageFilter(WM_SYSTEM_TRAY, MSGFLT_ADD);
				ChangeWindowMessageFilter(WM_PRNTDEMO_RESET, MSGFLT_ADD);
				ChangeWindowMessageFilter(WM_RESTART, MSGFLT_ADD);
				ChangeWindowMessageFilter(WM_PERJOBVALUERESET, MSGFLT_ADD);
				ChangeWindowMessageFilter(WM_DESTROYIS, MSGFLT_ADD);
			});
		}

		/// <summary>
		/// Adds an allow rule for the well-known group to the folder's existing access list,
		/// keeping the rules already there; subfolders and files inherit it.
		/// </summary>
		private static void AddUserRightsToFolder(string inFolder, WellKnownSidType inSid, FileSystemRights inRights)
		{
			DirectorySecurity folderSecurity = Directory.GetAccessControl(inFolder);
			FileSystemAccessRule rule = new FileSystemAccessRule(
				new SecurityIdentifier(inSid, null),
				inRights,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow);
			folderSecurity.AddAccessRule(rule);
			Directory.SetAccessControl(inFolder, folderSecurity);
		}
		

		[STAThread]
		static void Main()
		{
			ProcessArguments();

			Common.LoadDriverInfoFromServer();

			string configPath = PrepareTSConfigFolder();
			UpdateTSConfigForR4Later(configPath);
			UpdateTSConfig(configPath);
            
            Common.UpdateTSDriverLoaded();
            ISSupport.ISPrefs.SetupSavingStatus();


            // When started hidden without run-at-login, only the agents are started, and no tray
            // form or mutex is created.
            if (Program.fStartFromPrograms == Program.StartType.Hide && ISSupport.Settings.PerUser.RunOnLogin == false)
            {
                Program.StartAllAgents();
                return;
            }

            // False means the update check started an installer, and the tray then does not open.
            if (StartAllAgents() == false)
            {
                return;
            }

            using (Mutex mutex = new Mutex(false, MUTEX_NAME))
			{
				// With a zero timeout, when another instance holds the mutex, this one only asks
				// it to open its settings and exits.
				if (!mutex.WaitOne(0, false))
				{
					Common.NotifyEvent("jp.co.melvofen.InkSaver.MainUI.Open");
				}
				else
				{
					ThreadStart ts = delegate() {
				        using (EventWaitHandle configurationChanged = Common.CreateNotifyEvent("jp.co.melvofen.InkSaver.Settings.Changed", EventResetMode.AutoReset))
				        using (EventWaitHandle exitEvent = Common.CreateNotifyEvent("Global\\jp.co.melvofen.InkSaver.MainUI.Exit", EventResetMode.ManualReset))
				        using (EventWaitHandle openEvent = Common.CreateNotifyEvent("jp.co.melvofen.InkSaver.MainUI.Open", EventResetMode.AutoReset))
				        {
				            while (true)
				            {
				                // WaitAny reports the lowest signalled index, so exit wins over
				                // open and change when several are set together.
				                switch (WaitHandle.WaitAny(new WaitHandle[] { exitEvent, openEvent, configurationChanged }))
				                {
				                    case WaitHandle.WaitTimeout:
				                        return;
				                    case 0:
				                        Application.Exit();
				                        return;
				                    case 1:
				                        {
				                            var mainForm = GetMainForm();
				                            if (mainForm != null)
				                            {
				                                Action action = mainForm.OpenSettingsWithoutBlocking;
				                                // Invoke runs the call on the thread that created
				                                // the form and blocks this thread until it finishes.
				                                mainForm.Invoke(action);
				                                openEvent.Reset();
				                            }
				                        }
				                        break;
                                    case 2 :
                                        {
                                            var mainForm = GetMainForm();
                                            if (mainForm != null)
                                            {
                                                Action action = mainForm.UpdateNotifyIcon;
                                                mainForm.Invoke(action);
                                            }
                                        }
                                        break;
				                }
				            }
				        }
				    };
					// Marked as background so the thread does not keep the process alive after
					// Application.Run returns.
					Thread thr = new Thread(ts) {IsBackground = true};
					thr.Start();
					ProcessArguments();

					EnableWindowMessages();

					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					Application.Run(new frmMain());
				}
			}
		}
		
		/// <summary>
		/// Returns the Config path even when creating it or changing its rights fails, because
		/// result is set first; only a failure before that leaves it empty.
		/// </summary>
		private static string PrepareTSConfigFolder()
		{
			const string TSConfigFolder = @"TSaver3\Config";
            string result = "";
			Common.IgnoreError(delegate() {
				string commonAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
				string configFolder = Path.Combine(commonAppDataFolder, TSConfigFolder);
                result = configFolder;
				Directory.CreateDirectory(configFolder);
				AddUserRightsToFolder(configFolder, WellKnownSidType.BuiltinUsersSid, FileSystemRights.FullControl);
			});
            return result;
		}

		private static void UpdateTSConfig(string inConfigPath)
		{
			const string line = "\"*\"";
			const string head = "#ISBegin";
			const string tail = "#ISEnd";

			Common.IgnoreError(delegate() {

				{
					string configFile = Path.Combine(inConfigPath, "TSInkToner.txt");
					Directory.CreateDirectory(Path.GetDirectoryName(configFile));
					File.WriteAllText(configFile, "0:" + line + "\r\n", Encoding.ASCII);
				}

				{
					string configFile = Path.Combine(inConfigPath, "TSkipApp.txt");
					List<string> newContent = Common.ExcludeTSApplicationList();
					newContent.Insert(0, head);
					newContent.Add(tail);

					if (File.Exists(configFile))
					{
						string[] currentContent = File.ReadAllLines(configFile);
						// Lines of any earlier block, from #ISBegin through #ISEnd, are dropped,
						// and all other lines follow the new block in their old order. Example: a,
						// #ISBegin, x, #ISEnd, b with list [p] gives #ISBegin, p, #ISEnd, a, b. An
						// #ISBegin with no #ISEnd drops every line after it.
						bool skipping = false;
						foreach (var l in currentContent)
						{
							if (skipping)
							{
								if (l == tail)
								{
									skipping = false;
								}
								continue;
							}
							if (l == head)
							{
								skipping = true;
								continue;
							}
							
							newContent.Add(l);
						}
					}
					
					File.WriteAllLines(configFile, newContent.ToArray(), Encoding.ASCII);
				}
			});
		}

		private static void UpdateTSConfigForR4Later(string inConfigPath)
		{
			Common.IgnoreError(delegate() {
				string configFile = Path.Combine(inConfigPath, "TSConfig.ini");
				Directory.CreateDirectory(Path.GetDirectoryName(configFile));

				// The section comes back as key=value strings separated by null characters. The
				// entry 0:"*" is put first only when no item already starts with it, so repeated
				// runs add it once.
				char[] ret = new char[5000];
				uint retLen = NativeMethods.GetPrivateProfileSection("inktoner", ret, ret.Length, configFile);
				string org = new string(ret, 0, (int)retLen);
				string[] items = org.Trim('\0').Split('\0');
				if (Array.Exists(items, delegate(string X) { return X.StartsWith("entry=0:\"*\""); }) == false)
				{
					NativeMethods.WritePrivateProfileSection("inktoner", "entry=0:\"*\"\0" + org, configFile);
				}

				// The skipapp section gets one skip= key per excluded application, and each
				// special driver section gets one entry= key per listed application.
				CopyDriverInfoToTSConfig(configFile, Common.ExcludeTSApplicationList(), "skipapp", "skip");

				foreach (var item in Common.SpecialDriverApplicationList())
				{
					CopyDriverInfoToTSConfig(configFile, item.Value, item.Key, "entry");
				}

			});
		}

		/// <summary>
		/// Replaces every inKeyName= line of the section with one line per non-empty item, placed
		/// after the section's other lines, and writes only when the comma-joined result differs.
		/// Example: the section skip=a, x=1 with list [a] becomes x=1, skip=a and is written; the
		/// next run reads x=1, skip=a, rebuilds the same lines and writes nothing.
		/// </summary>
		private static void CopyDriverInfoToTSConfig(string inConfigFile, List<string> inInfoList, string inSectionName, string inKeyName)
		{
			string keyName = inKeyName + "=";

			char[] ret = new char[5000];
			List<string> items = new List<string>();
			uint retLen = NativeMethods.GetPrivateProfileSection(inSectionName, ret, ret.Length, inConfigFile);
			string org = "";
			if (retLen > 0)
			{
				string exist = new string(ret, 0, (int)retLen);
				items.AddRange(exist.Trim('\0').Split('\0'));
				org = string.Join(",", items.ToArray());
				items.RemoveAll(delegate(string X) { return X.StartsWith(keyName); });
			}

			foreach (var item in inInfoList)
			{
				if (String.IsNullOrEmpty(item) == false)
				{
					string appInfo = keyName + item;
					items.Add(appInfo);
				}
			}

			if (org != string.Join(",", items.ToArray()))
			{
				// Items are joined by null characters and ended by two. An empty result is written
				// only when the section had lines, and then it empties the section.
				NativeMethods.WritePrivateProfileSection(inSectionName, string.Join("\0", items.ToArray()) + "\0\0", inConfigFile);
			}
		}
		
		/// <summary>
		/// Starts each agent found beside this program, then runs the update check. It returns
		/// false only when that check started an installer.
		/// </summary>
		public static bool StartAllAgents()
		{
            bool bSucceeded = true;
			StartAgent("ISApExtSvc32.exe");
			StartAgent("ISApExtSvc64.exe");
			StartAgent("x86\\ISApExtSvc32.exe");
			StartAgent("PHLauncher.exe");

            if (Common.UpdateCheck(false) == Common.UpdateResult.UpdateStarted)
            {
                bSucceeded = false;
            }
            return bSucceeded;
		}

        private static void StartAgent(string inAgent)
		{
			Common.IgnoreError(delegate() {
				// A missing agent is skipped, and a failing start is ignored.
				string exe = Path.Combine(Application.StartupPath, inAgent); 
				if (File.Exists(exe))
				{
					System.Diagnostics.Process.Start(exe);
				}
			});
		}

		private static frmMain GetMainForm()
		{
			// Called from the event thread: unlike enumerating it, the collection's name lookup
			// locks against the UI thread opening or closing a form meanwhile.
			return Application.OpenForms["frmMain"] as frmMain;
		}

        private static void ProcessArguments()
        {
            // Resets to Normal first, so a command line with no switch clears an earlier result;
            // matching ignores case.
            fStartFromPrograms = StartType.Normal;
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (String.Compare(arg, kHideParam, true) == 0)
                {
                    fStartFromPrograms = StartType.Hide;
                }
                else if (String.Compare(arg, kRebootParam, true) == 0)
                {
                    fStartFromPrograms = StartType.Reboot;
                }

            }
        }
	}
}
