using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using ISMainUI.Properties;
using ISSupport;

namespace ISMainUI
{
    /// <summary>
    /// The main form Program runs. It loads, so that Program's event thread finds it in
    /// Application.OpenForms, and hides as soon as it is shown: it holds the tray icon and opens the settings.
    /// </summary>
    public class frmMain : Form
    {
        private IContainer components = null;

        private NotifyIcon notifyIcon;
        private dlgCustomSavingSettings mSettingsDialog;

        public frmMain()
        {
            InitializeComponent();
            UpdateNotifyIcon();
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            Hide();
            if (Program.fStartFromPrograms != Program.StartType.Hide)
            {
                OpenSettingsWithoutBlocking();
            }
        }

        private static string GetDefaultPrinter()
        {
            return new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// Opens the settings of the default printer without waiting for them to close, or brings the
        /// open ones to the front.
        /// </summary>
        public void OpenSettingsWithoutBlocking()
        {
            if (mSettingsDialog != null)
            {
                mSettingsDialog.Activate();
                return;
            }

            string printer = GetDefaultPrinter();
            dlgCustomSavingSettings dialog = new dlgCustomSavingSettings();
            dialog.SavingSetting = CPredefinedSetting.GetPredefinedSettingsForConfirm(0, printer, null);
            // A dialog that is not modal is not closed by its buttons' DialogResult.
            foreach (Control control in dialog.Controls)
            {
                Button button = control as Button;
                if (button != null && button.DialogResult != DialogResult.None)
                {
                    button.Click += delegate { dialog.Close(); };
                }
            }
            dialog.FormClosed += delegate
            {
                mSettingsDialog = null;
                if (dialog.DialogResult == DialogResult.OK)
                {
                    Common.InkSavingSettings setting = dialog.SavingSetting;
                    Settings.PerUser.PerPrinter perPrinter = Settings.PerUser.PrinterSettings(printer);
                    perPrinter.UseInkSaver = setting.UseInkSaver;
                    perPrinter.InkLevel = setting.InkLevel;
                    perPrinter.PromptPerJob = setting.PromptPerJob;
                    perPrinter.ForceMonochrome = setting.ForceMonochrome;
                    perPrinter.Duplex = setting.Duplex;
                    perPrinter.NupCount = setting.NupCount;
                    perPrinter.SavingMethod = setting.SavingMethod;
                    Common.NotifySettingChanged();
                }
            };
            mSettingsDialog = dialog;
            dialog.Show();
        }

        /// <summary>
        /// The application icon while saving is on for the default printer, else the disabled one.
        /// </summary>
        public void UpdateNotifyIcon()
        {
            bool saving = Settings.PerUser.SavingStatus && Settings.PerUser.PrinterSettings(GetDefaultPrinter()).UseInkSaver;
            notifyIcon.Icon = saving ? Resources.IDI_ICON_APP_16 : Resources.IDI_ICON_DISABLE_INK;
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            OpenSettingsWithoutBlocking();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        this.components = new System.ComponentModel.Container();
        this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
        this.SuspendLayout();
        //
        //notifyIcon
        //
        this.notifyIcon.Visible = true;
        this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
        //
        //frmMain
        //
        this.ClientSize = new System.Drawing.Size(0, 0);
        this.Name = "frmMain";
        this.ShowInTaskbar = false;
        this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        this.Shown += new System.EventHandler(this.frmMain_Shown);
        this.ResumeLayout(false);

        }

        #endregion
    }
}
