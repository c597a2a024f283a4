/*
 * Declares the preferences, registration and nag operations a remote service exposes; PrefsService
 * publishes an implementation over TCP remoting and hands out proxies typed by this interface.
 */
using System;

namespace ISSupport
{
    public interface IPrefsService
    {
        string GetRegisterUserName();
        string GetCertDesc();
        string GetProdVersion();
        string GetExpiryCountOrRegKey();
        string GetRegistrationDesc();

        bool IsShowRegCode();
        bool IsTrialMode();
        bool IsExpired();
        void ShowExpiredDlg(IntPtr inParent);

        bool ClearRegistrationInfo();
        void AskForRegistrationCode(IntPtr inParent);
        bool PopUpNagUI(IntPtr inParent);
        void SetAppDefinedSettingByName(Common.NamedInkSavingSettings inSetting);
        void SendToTwitter(string tweet);
    }
}
