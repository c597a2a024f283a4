/*
 * Moves settings and log entries that were left in a per-user registry area under Internet
 * Explorer's InternetRegistry key into the application's own stores. Each recognised command-line
 * switch runs one transfer: printer settings, log entries or app settings. HKCUForIE finds the
 * source key from the current user's SID. Each transfer removes an entry only after that entry has
 * been written to its target, so entries that fail stay in the registry.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using ISProxy;
using ISSupport;

namespace ISIEAgent
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Common.IgnoreError(delegate()
			{
				foreach (var arg in Environment.GetCommandLineArgs())
				{
					// Switches match case-insensitively against the enum names, and every matching
					// argument runs its action in command-line order; a failing action, such as one
					// whose key the protected session never made, does not stop the ones after it.
					if (string.Compare(arg, IEAgentMethod.CopyBackIERegistry.ToString(), true) == 0)
					{
						Common.IgnoreError(CopyBackIERegistry);
					}
					else if (string.Compare(arg, IEAgentMethod.WriteLogFromIERegistry.ToString(), true) == 0)
					{
						Common.IgnoreError(WriteLogFromIERegistry);
					}
					else if (string.Compare(arg, IEAgentMethod.WriteAppSettingsFromIERegistry.ToString(), true) == 0)
					{
						Common.IgnoreError(WriteAppSettingsFromIERegistry);
					}
				}
			});
		}

		private class Native
		{
			public enum SID_NAME_USE
			{
				SidTypeUser = 1,
				SidTypeGroup,
				SidTypeDomain,
				SidTypeAlias,
				SidTypeWellKnownGroup,
				SidTypeDeletedAccount,
				SidTypeInvalid,
				SidTypeUnknown,
				SidTypeComputer
			}

			[System.Runtime.InteropServices.DllImport("advapi32.dll",
				 SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public static extern bool LookupAccountName(
				string lpSystemName, string lpAccountName,
				[System.Runtime.InteropServices.MarshalAs(
					 System.Runtime.InteropServices.UnmanagedType.LPArray)]
				byte[] Sid,
				ref uint cbSid,
				System.Text.StringBuilder ReferencedDomainName,
				ref uint cchReferencedDomainName,
				out SID_NAME_USE peUse);

			[System.Runtime.InteropServices.DllImport("advapi32",
				 CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern bool ConvertSidToStringSid(
				[System.Runtime.InteropServices.MarshalAs(
					 System.Runtime.InteropServices.UnmanagedType.LPArray)]
				byte[] pSID,
				out IntPtr ptrSid);


			[System.Runtime.InteropServices.DllImport("kernel32.dll")]
			public static extern IntPtr LocalFree(IntPtr hMem);
		}

		/// <summary>
		/// Uses the two-call pattern: the first call passes a null buffer and a zero size, fails
		/// with 122, and reports the sizes the second call needs. Returns an empty string if either
		/// lookup or the conversion fails.
		/// </summary>
		private static string GetCurrentUserSIDString()
		{
			string accountName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			string ret = "";
			byte[] Sid = null;
			uint cbSid = 0;
			System.Text.StringBuilder referencedDomainName = new System.Text.StringBuilder();
			// Starts at the builder's default capacity. The first call overwrites this with the
			// length the domain name actually needs.
			uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;
			Native.SID_NAME_USE sidUse;
			int err = 0;
			if (!Native.LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
			{
				err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				if (err == 122) // ERROR_INSUFFICIENT_BUFFER
				{
					// Buffer is small: Allocate buffer of correct size and recall LookupAccountName
					Sid = new byte[cbSid];
					referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);
					err = 0;
					if (!Native.LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
						err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				}
			}
			if (err == 0)
			{
				IntPtr ptrSid;
				if (!Native.ConvertSidToStringSid(Sid, out ptrSid))
				{
					err = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				}
				else
				{
					ret = System.Runtime.InteropServices.Marshal.PtrToStringAuto(ptrSid);
					// ConvertSidToStringSid allocates the string with LocalAlloc. It is copied
					// into a managed string first and then freed here.
					Native.LocalFree(ptrSid);
				}
			}

			return ret;
		}

		private static string HKCUForIE()
		{
			// The SID is part of the path, so each user reads only the entries stored under their
			// own account.
			return string.Format("Software\\Microsoft\\Internet Explorer\\InternetRegistry\\REGISTRY\\USER\\{0}\\Software\\WelsaFen\\InkSaver",
				GetCurrentUserSIDString());
		}

		private static void CopyBackIERegistry()
		{
			string regkey = HKCUForIE() + "\\ISPrinters";
			// Opened writable so that subkeys can be deleted. If the key is absent, OpenSubKey
			// returns null and the next line throws; the IgnoreError in Main absorbs that.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regkey, true))
			{
				// Names are captured into an array first, so deleting subkeys does not disturb the
				// loop.
				string[] printers = key.GetSubKeyNames();
				foreach (var subkey in printers)
				{
					// Each subkey name holds the printer name in encoded form and is decoded here.
					string printer = Common.DecodeSharedPrinter(subkey);
					// A failure on one printer is ignored so that the remaining printers are still
					// copied; the subkey is deleted only after its settings are copied, so a failed
					// one stays in place for a later run.
					Common.IgnoreError(delegate()
					{
						Settings.PerUser.PerPrinter appPerPrinterSetting = Settings.PerUser.PrinterSettings(printer);
						using (RegistryKey k = key.OpenSubKey(subkey))
						{
							appPerPrinterSetting.CopyFromRegistry(k);
						}
						key.DeleteSubKey(subkey);
					});
				}
			}
			// Runs after the loop even if individual printers failed. It is skipped if opening or
			// listing the key threw.
			Common.NotifySettingChanged();
		}

		private static void WriteLogFromIERegistry()
		{
			string regkey = HKCUForIE() + "\\Log";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regkey, true))
			{
				string[] valueNames = key.GetValueNames();
				foreach (var valueName in valueNames)
				{
					// Each value holds one XML log record. A value that fails to read here throws
					// outside the per-value handler, which ends the loop for the remaining values.
					string xml = key.GetValue(valueName).ToString();
					Common.IgnoreError(delegate()
					{
						CExports.WriteLogFromXml(xml);
						// Deleted only after WriteLogFromXml returns, so a record that failed to
						// write is kept for a later run.
						key.DeleteValue(valueName);
					});
				}
			}

		}

		private static void WriteAppSettingsFromIERegistry()
		{
			string regkey = HKCUForIE();
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regkey, true))
			{
				// The stored value holds a sequence of elements, not a full document. Wrapping it
				// in a root element lets several top-level elements parse together.
				string xmlstr = key.GetValue("AppSettings").ToString();
				Common.IgnoreError(delegate()
				{
					CAppLinkedSetting appLinkedSetting = new CAppLinkedSetting();
					XmlDocument xmlDoc = new XmlDocument();
					// A null resolver stops the parser from fetching any external DTDs or
					// entities.
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><root>" + xmlstr + "</root>");

					// The // axis matches InkSavingSetting elements at any depth, not just
					// directly under the root.
					XmlNodeList xmlnodes = xmlDoc.SelectNodes("//InkSavingSetting");
					foreach (XmlNode node in xmlnodes)
					{
						Common.NamedInkSavingSettings inkSettings = CAppLinkedSetting.LoadInkSavingSettingsFromElement(node);
						appLinkedSetting.SetByName(inkSettings);
					}
					// All named settings are collected into one object and saved once. The source
					// value is removed only if loading, parsing and saving all succeed.
					appLinkedSetting.Save();
					key.DeleteValue("AppSettings");
				});
			}
		}

	}
}
