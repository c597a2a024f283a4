using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
 using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ISSupport;

namespace ISProxy
{
    /// <summary>
    /// ISBeginPrintメソッドの返り値
    /// </summary>
    [ComVisible(true)]
    public enum ISBeginPrintResult
    {
        /// <summary>
        /// インク節約処理を行う
        /// </summary>
        SavingEnabled,
        /// <summary>
        /// インク節約処理を行わない
        /// </summary>
        SavingDisabled,
        /// <summary>
        /// 印刷をキャンセルする
        /// </summary>
        PrintCanceled


    };

    /// <summary>
    /// 3値Boolを超える気持ちがするが，とりあえずThree State Boolean
    /// </summary>
    [ComVisible(true)]
    public enum IS3State
    {
        /// <summary>
        /// Default leaves the choice to the existing setting; True and False override it. Member
        /// order fixes the numeric values COM callers see, so keep it.
        /// </summary>
        Default,
        True,
        False
        
    };
    
    /// <summary>
    /// Every call is keyed by a DC handle passed as long, so one instance can serve several device
    /// contexts at once. Callers are expected to call AddContext before the other calls for that
    /// handle and RemoveContext when the job ends.
    /// </summary>
    [ComVisible(true)]
    public interface IExports
    {
        /// <summary>
        /// インク節約しつつ印刷を行う
        /// </summary>
        /// <param name="inDC">
        /// 対象DCのハンドル
        /// </param>
        void InkSaving(long inDC);

        /// <summary>
        /// ドキュメントが既に印刷中かどうかを返します。
        /// </summary>
        /// <param name="inDC">DCハンドル</param>
        /// <returns>印刷中ならtrue, そうでないならfalse</returns>
        bool IsSaving(long inDC);

        /// <summary>
        /// BeginPrintDocument用コールバック
        /// </summary>
        /// <param name="inDC">
        /// 対象DCのハンドル
        /// </param>
        /// <param name="inDocumentName">
        /// ドキュメント名
        /// </param>
        ISBeginPrintResult BeginPrint(long inDC, string inDocumentName);

        /// <summary>
        /// モノクロ印刷?
        /// </summary>
        bool IsMonochrome(long inDC);

        /// <summary>
        /// 仮想DCとスプールを追加します。
        /// </summary>
        /// <param name="inPrinterName">インク節約を行うプリンタの名称</param>
        /// <param name="canMonochrome">カラープリンタタかどうか </param>
        /// <param name="inMediaType">DEVMODEのdmMediaTypeパラメータ</param>
        /// <param name="inOverrideEnable">inMediaTypeによって自動判別を切り替えるか</param>
        /// <param name="inDC">仮想DCのおアドレス</param>
        void AddContext(long inDC, string inPrinterName, bool canMonochrome, int inMediaType, IS3State inOverrideEnable);

        /// <summary>
        /// 仮想DCと関連付けられたスプールを解放します。
        /// </summary>
        void RemoveContext(long inDC);

        /// <summary>
        /// ログファイルに書き出す
        /// </summary>
        /// <param name="inDC">DCハンドル</param>
        /// <param name="inPageCount">ページ数</param>
        void WriteLog(long inDC, int inPageCount, bool inMaybeMonochrome, int result);

        /// <summary>
        /// インクの濃淡を調節する
        /// </summary>
        /// <param name="inDC">対象DCのハンドル</param>
        /// <param name="value">インクの濃淡</param>
        void SetInkLevel(long inDC, int value);

        /// <summary>
        /// プリンタドライバのモノクロ強制設定
        /// </summary>
        /// <param name="inDC">対象DCのハンドル</param>
        /// <param name="value">モノクロを強制するかどうか</param>
        void SetForceMonochrome(long inDC, bool value);

        /// <summary>
        /// Sets whether the user is prompted for each job on the given DC.
        /// </summary>
        void SetPromptPerJob(long inDC, bool value);

        /// <summary>
        /// Logs paper saved for a document, identified by both its id and its name.
        /// </summary>
        void WritePaperSavingLog(long inDC, int inPageCount, string inDocumentId, string inDocumentName);

        /// <summary>
        /// Prepares the DC for ink saving; the interface shows no required order relative to
        /// InkSaving.
        /// </summary>
        void PrepareInkSaving(long inDC);

        /// <summary>
        /// Adds pages to the N-in-1 count kept for the given document id.
        /// </summary>
        void AddNin1PageCount(long inDC, string inDocumentId, int inPageCount);

        void SetDuplex(long inDC, bool inDuplex);

        void SetSaveSettings(long inDC, bool inValue);

        void SetAppPath(long inDC, string inAppPath);

        /// <summary>
        /// The method is passed as a plain int, so callers and implementation must agree on its
        /// values.
        /// </summary>
        void SetSavingMethod(long inDC, int inMethod);

    }
}
