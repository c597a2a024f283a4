/*
 * Defines a three-member enum of named operations, whose members take the default values 0, 1 and
 * 2.
 */
using Microsoft.Win32;
using ISSupport;

namespace ISProxy
{
    public enum IEAgentMethod
    {
        /// <summary>
        /// すでに取得しているファイルをコピーする処理
        /// </summary>
        CopyBackIERegistry,

        /// <summary>
        /// ログに何か書く処理
        /// </summary>
        WriteLogFromIERegistry,

        /// <summary>
        /// This member has value 2, so new members added after it leave the existing numeric values
        /// unchanged.
        /// </summary>
        WriteAppSettingsFromIERegistry
    }
}
