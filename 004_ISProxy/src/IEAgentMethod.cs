using Microsoft.Win32;
using ISSupportDll;

namespace ISProxy
{
    /// <summary>
    /// Names the operations an agent can be asked to run.
    /// </summary>
    public enum IEAgentMethod
    {
        /// <summary>
        /// すでに取得しているファイルをコピーする処理
        /// </summary>
        CopyBack,

        /// <summary>
        /// ログに何か書く処理
        /// </summary>
        WriteLog,

        /// <summary>
        /// Adds an application setting.
        /// </summary>
        AddAppSetting
    }
}
