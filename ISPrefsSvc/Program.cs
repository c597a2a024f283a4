/*
 * Runs the preferences service as a single-instance Windows Forms process with no window. A named
 * mutex lets only the first instance continue. That instance registers CPrefsService, starts a
 * background thread that calls Application.Exit when a global quit event is signalled, and runs a
 * message loop without a form until then.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ISSupport;

namespace ISPrefsSvc
{
  static class Program
  {
    internal const string MUTEX_NAME = "{C5394A95-324E-4e12-9813-275131119936}";

    private static ThreadStart gApplicationExitThread;

    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    [STAThread]
    static void Main()
    {
      using (Mutex mutex = new Mutex(
        false, Program.MUTEX_NAME
      )) {
        // A second instance fails this zero-timeout wait and returns from Main at once.
        if (mutex.WaitOne(0, false)) {
          // IsBackground lets the process end even while this thread is still waiting.
          new Thread(() => {
            using (EventWaitHandle quitEvent =
              Common.CreateNotifyEvent(@"Global\jp.co.melvofen.InkSaver.QuitSignal", EventResetMode.ManualReset)
            ) {
              while (true) {
                int quitTargetIndex =
                  WaitHandle.WaitAny(new WaitHandle[] {
                quitEvent
              });
                if (quitTargetIndex == WaitHandle.WaitTimeout) { // 確認対象のシグナルが来なければ、ループを抜ける
                  break;
                }
                // Index 0 is quitEvent, the only handle in the array.
                if (quitTargetIndex == 0) { // 終了が指示された
                  Application.Exit();
                  break;
                }
              }
            }
          }) { IsBackground = true }.Start();

          PrefsService.RegisterPrefService(typeof(CPrefsService));
          Application.EnableVisualStyles();
          Application.SetCompatibleTextRenderingDefault(false);
          // There is no main form, so this loop ends only through Application.Exit.
          Application.Run();
        }
      }
    }
  }
}
