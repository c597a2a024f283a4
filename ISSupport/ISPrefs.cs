using System;

namespace ISSupport
{
    /// <summary>
    /// Asks the prefs service; when it can't be reached each answer is "" or false.
    /// </summary>
    public static class ISPrefs
    {
        private static T Call<T>(Func<IPrefsService, T> inCall, T inDefault)
        {
            T result = inDefault;
            Common.IgnoreError(() => { result = inCall(PrefsService.GetPrefService()); });
            return result;
        }

        public static string GetRegisterUserName() { return Call(s => s.GetRegisterUserName(), ""); }
        public static string GetCertDesc() { return Call(s => s.GetCertDesc(), ""); }
        public static string GetProdVersion() { return Call(s => s.GetProdVersion(), ""); }
        public static string GetExpiryCountOrRegKey() { return Call(s => s.GetExpiryCountOrRegKey(), ""); }
        public static string GetRegistrationDesc() { return Call(s => s.GetRegistrationDesc(), ""); }
        public static bool IsShowRegCode() { return Call(s => s.IsShowRegCode(), false); }
        public static bool IsTrialMode() { return Call(s => s.IsTrialMode(), false); }

        /// <summary>
        /// Saving is on only while the service says the licence has not expired; a service that
        /// can't be reached, or throws, counts as expired.
        /// </summary>
        public static void SetupSavingStatus()
        {
            Settings.PerUser.SavingStatus = !Call(s => s.IsExpired(), true);
        }
    }
}
