using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ISMainUI.Properties;
using ISSupport;

namespace ISMainUI
{
    /// <summary>
    /// Borderless about box that takes the size of its background image. A click on the form or
    /// either label, or any key, closes it.
    /// </summary>
    public class dlgAbout : Form
    {
        private IContainer components = null;

        protected internal Label labelUserName;
        protected internal Label labelCopyright;

        public dlgAbout()
        {
            InitializeComponent();
        }

        private void dlgAbout_Load(object sender, EventArgs e)
        {
            // Skipped in the designer, which would otherwise call the analytics and preference
            // reads below.
            if (DesignMode)
            {
                return;
            }
            Common.GAScreen(this, Common.ScreenName.About);

            this.Visible = false;    // 大きさを調べるときにちらつくので一時的に見えなくする
            //回転体のときは画像サイズは1倍か2倍になるので、ClientSizeにサイズが合っていないことがある
            Text = Common.ReplaceAppMacro(ISSupport.Properties.Resources.IDS_STR_ABOUT_DLG_HEADER);
            // Sizing comes before centering, so the form is centered at its final size.
            ClientSize = BackgroundImage.Size;

            //中央へ
            CenterToScreen();
            this.Visible = true;

            StringBuilder sb = new StringBuilder();

            var registerUserName = ISPrefs.GetRegisterUserName();
            var certDesc = ISPrefs.GetCertDesc();
            var prodVersion = ISPrefs.GetProdVersion();
            var expiryCountOrRegKey = ISPrefs.GetExpiryCountOrRegKey();
            var registrationDesc = ISPrefs.GetRegistrationDesc();

            // The registration line is left out for these two user names.
            if (registerUserName != "-" && registerUserName != "MN00-abcd")
            {
                sb.AppendLine(registrationDesc + registerUserName);
            }

            // Order of lines: with the code shown, the key line (bare in trial mode) comes before
            // the version. Otherwise the version comes first, then the certificate line, then the
            // expiry count or key.
            if (ISPrefs.IsShowRegCode()) {

                if (ISPrefs.IsTrialMode())
                {
                    sb.AppendLine(expiryCountOrRegKey);
                }
                else
                {
                    sb.AppendLine("シリアル番号：" + expiryCountOrRegKey);
                }

                sb.AppendLine(prodVersion);

            }
            else
            {
                sb.AppendLine(prodVersion);
                // A blank certificate description adds no line at all, not an empty one.
                if (!string.IsNullOrEmpty(certDesc))
                {
                    sb.AppendLine(certDesc);
                }

                sb.AppendLine(expiryCountOrRegKey);
            }

            labelUserName.Text = sb.ToString();

            labelCopyright.Text = ISSupport.Properties.Resources.IDS_STRING_COPYRIGHT;
        }

        private void dlgAbout_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void dlgAbout_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dlgAbout_KeyDown(object sender, KeyEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The labels cover part of the form, and a click on a child control does not raise the
        /// form's Click. So each label closes the dialog itself.
        /// </summary>
        private void labelUserName_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void labelCopyright_Click(object sender, EventArgs e)
        {
            Close();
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
        this.labelUserName = new System.Windows.Forms.Label();
        this.labelCopyright = new System.Windows.Forms.Label();
        this.SuspendLayout();
        //
        //labelUserName
        //
        this.labelUserName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.labelUserName.BackColor = System.Drawing.Color.Transparent;
        this.labelUserName.Location = new System.Drawing.Point(141, 9);
        this.labelUserName.Name = "labelUserName";
        this.labelUserName.Size = new System.Drawing.Size(277, 78);
        this.labelUserName.TabIndex = 0;
        this.labelUserName.TextAlign = System.Drawing.ContentAlignment.TopRight;
        this.labelUserName.Click += new System.EventHandler(this.labelUserName_Click);
        //
        //labelCopyright
        //
        this.labelCopyright.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
        this.labelCopyright.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
        this.labelCopyright.Location = new System.Drawing.Point(12, 321);
        this.labelCopyright.Name = "labelCopyright";
        this.labelCopyright.Size = new System.Drawing.Size(406, 81);
        this.labelCopyright.TabIndex = 1;
        this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
        this.labelCopyright.Click += new System.EventHandler(this.labelCopyright_Click);
        //
        //dlgAbout
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackgroundImage = global::ISMainUI.Properties.Resources.IDB_ABOUT_IS_SE;
        this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this.ClientSize = new System.Drawing.Size(430, 411);
        this.Controls.Add(this.labelCopyright);
        this.Controls.Add(this.labelUserName);
        this.DoubleBuffered = true;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = "dlgAbout";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.dlgAbout_Load);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.dlgAbout_FormClosed);
        this.Click += new System.EventHandler(this.dlgAbout_Click);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgAbout_KeyDown);
        this.ResumeLayout(false);

        }

        #endregion
    }
}
