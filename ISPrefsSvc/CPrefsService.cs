/*
 * Exposes registration, trial and licensing queries and dialogs from a native preferences library
 * as a remotable service object. Each public method wraps one native call in Common.IgnoreError
 * and returns a default when the delegate does not finish its assignment: an empty string for text
 * queries, false for flag queries. Text queries give the native side a 500-character StringBuilder
 * and read back whatever it wrote. Dialog methods use the foreground window when no parent handle
 * is given.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Web;
using System.Diagnostics.CodeAnalysis;
using ISSupport;

namespace ISPrefsSvc
{
  /// <summary>
  /// Deriving from MarshalByRefObject means callers across a remoting boundary receive a proxy
  /// rather than a copy, so every native call runs in this service's process.
  /// </summary>
  internal class CPrefsService :
    MarshalByRefObject,
    IPrefsService
  {
    /// <summary>
    /// Entry points are bound by export ordinal, so the C# method names need not match the
    /// library's export names.
    /// </summary>
    private class Import
    {
      internal const int cBufferSize = 500;

      [DllImport("ISPrefs.dll", EntryPoint = "#47", CallingConvention = CallingConvention.Cdecl)]
      internal static extern bool PopUpNagUI(IntPtr hWnd);
      [DllImport("ISPrefs.dll", EntryPoint = "#48", CallingConvention = CallingConvention.Cdecl)]
      internal static extern void PopUpNagPrint(IntPtr hWnd);
      [DllImport("ISPrefs.dll", EntryPoint = "#49", CallingConvention = CallingConvention.Cdecl)]
      internal static extern void AskForRegistrationCode(IntPtr hwnd);
      [DllImport("ISPrefs.dll", EntryPoint = "#54", CallingConvention = CallingConvention.Cdecl)]
      internal static extern void ShowExpiredDlg(IntPtr hwnd);
      [DllImport("ISPrefs.dll", EntryPoint = "#63", CallingConvention = CallingConvention.Cdecl)]
      internal static extern void ShowProductGuideDlg(IntPtr hwnd);
      [DllImport("ISPrefs.dll", EntryPoint = "#64", CallingConvention = CallingConvention.Cdecl)]
      internal static extern bool IsLimitedMode();
      /// <summary>
      /// Text exports fill a caller-owned Unicode buffer whose size is given in characters, and
      /// marshalling copies the written text back into the StringBuilder after the call.
      /// </summary>
      [DllImport("ISPrefs.dll", EntryPoint = "#58", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      internal static extern int GetRegistrationDesc(StringBuilder pszDesc, int nSize);
      [DllImport("ISPrefs.dll", EntryPoint = "#50", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      internal static extern int GetCertDesc(StringBuilder pszDesc, int nSize);
      [DllImport("ISPrefs.dll", EntryPoint = "#56", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      internal static extern int GetProdVersion(StringBuilder pszProdVersion, int inProdVersionCount);
      [DllImport("ISPrefs.dll", EntryPoint = "#57", CallingConvention = CallingConvention.Cdecl)]
      public static extern bool IsShowRegCode();
      [DllImport("ISPrefs.dll", EntryPoint = "#53", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      internal static extern void GetExpiryCountOrRegKey(StringBuilder pszExpOrRegKey, int inExpOrRegKey);
      [DllImport("ISPrefs.dll", EntryPoint = "#52", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
      internal static extern int GetRegisterUserName(System.Text.StringBuilder pszUserName);
      /// <summary>
      /// This returns an int rather than a bool, and IsExpired treats any nonzero value as expired.
      /// </summary>
      [DllImport("ISPrefs.dll", EntryPoint = "#51", CallingConvention = CallingConvention.Cdecl)]
      internal static extern int IsTrialExpired();
      [DllImport("ISPrefs.dll", EntryPoint = "#63", CallingConvention = CallingConvention.Cdecl)]
      public static extern bool ClearRegistrationInfo();

    }

    private class Native
    {
      /// <summary>
      /// Only ValidateParentHWND uses this, to choose a parent window when the caller passes none.
      /// </summary>
      [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
      public static extern IntPtr GetForegroundWindow();
    }

    public string GetRegisterUserName()
    {
      // If the native call does not write before IgnoreError returns, ToString yields an empty
      // string, and IsTrialMode reads that as trial mode.
      StringBuilder builder = new StringBuilder(500);
      Common.IgnoreError(delegate {
        Import.GetRegisterUserName(builder);
      });
      return builder.ToString();
    }

    public string GetRegistrationDesc()
    {
      StringBuilder builder = new StringBuilder(500);
      Common.IgnoreError(delegate {
        // Passing Capacity as the size keeps it in step with the constructor argument, so
        // StringBuilder(500) passes 500.
        Import.GetRegistrationDesc(builder, builder.Capacity);
      });
      return builder.ToString();
    }

    public string GetExpiryCountOrRegKey()
    {
      StringBuilder builder = new StringBuilder(500);
      Common.IgnoreError(delegate {
        Import.GetExpiryCountOrRegKey(builder, builder.Capacity);
      });
      return builder.ToString();
    }

    public string GetCertDesc()
    {
      StringBuilder builder = new StringBuilder(500);
      Common.IgnoreError(delegate {
        Import.GetCertDesc(builder, builder.Capacity);
      });
      return builder.ToString();
    }

    public string GetProdVersion()
    {
      StringBuilder builder = new StringBuilder(500);
      Common.IgnoreError(delegate
      {
        Import.GetProdVersion(builder, builder.Capacity);
      });
      return builder.ToString();
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1804:RemoveUnusedLocals", MessageId = "error", Justification="<保留中>")]
    public void ShowExpiredDlg(IntPtr inParent)
    {
      Common.IgnoreError(delegate {
        // A zero handle is replaced with the foreground window before the dialog opens, so the
        // dialog still gets an owner.
        Import.ShowExpiredDlg(ValidateParentHWND(inParent));
      });
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1804:RemoveUnusedLocals", MessageId = "error", Justification="<保留中>")]
    public void AskForRegistrationCode(IntPtr inParent)
    {
      Common.IgnoreError(delegate {
        Import.AskForRegistrationCode(ValidateParentHWND(inParent));
      });
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1804:RemoveUnusedLocals", MessageId = "error", Justification="<保留中>")]
    public bool PopUpNagUI(IntPtr inParent)
    {
      // The value stays false unless the delegate reaches the assignment, so a failed call reads
      // the same as a false result.
      bool rc = false;
      Common.IgnoreError(delegate {
        rc = Import.PopUpNagUI(ValidateParentHWND(inParent));
      });
      return rc;
    }

    /// <summary>
    /// Any nonzero handle passes through unchanged. Only IntPtr.Zero is swapped for the current
    /// foreground window, and that can itself be zero when no window has focus.
    /// </summary>
    private static IntPtr ValidateParentHWND(IntPtr inParent)
    {
      IntPtr outParent = inParent;
      if (inParent == IntPtr.Zero) {
        outParent = Native.GetForegroundWindow();
      }
      return outParent;
    }

    public bool IsExpired()
    {
      bool result = false;
      Common.IgnoreError(delegate {
        // Any nonzero return counts as expired, so 1 and -1 both give true, and only 0 gives
        // false.
        result = (Import.IsTrialExpired() != 0);
      });
      return result;
    }

    public bool IsTrialMode()
    {
      // Trial mode is judged from the registered user name alone. An empty name means trial,
      // including the empty string returned when the native lookup fails, and any non-empty name
      // means registered.
      return string.IsNullOrEmpty(GetRegisterUserName());
    }

    public bool IsShowRegCode()
    {
      bool result = false;
      Common.IgnoreError(delegate {
        result = Import.IsShowRegCode();
      });
      return result;
    }

    public bool ClearRegistrationInfo()
    {
      bool result = false;
      Common.IgnoreError(delegate {
        result = Import.ClearRegistrationInfo();
      });
      return result;
    }

    public void SetAppDefinedSettingByName(
      Common.NamedInkSavingSettings inSetting
    )
    {
      Common.IgnoreError(delegate {
        // A fresh CAppLinkedSetting is built on every call, so this service keeps no setting state
        // between calls.
        CAppLinkedSetting setting = new CAppLinkedSetting();
        setting.SetByNameAndSave(inSetting);
      });
    }

    public void SendToTwitter(string tweet)
    {
      Common.IgnoreError(delegate {
        // The tweet is URL-encoded before it is appended as the status query value, so spaces and
        // reserved characters survive. Process.Start then hands the URL to the system's default
        // handler.
        System.Diagnostics.Process.Start("http://twitter.com/?status=" + HttpUtility.UrlEncode(tweet));
      });
    }
  }
}
