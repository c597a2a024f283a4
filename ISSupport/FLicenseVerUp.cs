/*
 * Shows a dialog that asks for an earlier product's key, either a version 5 serial number or a
 * version 4 registration code, and accepts it only if it passes a check. The radio buttons choose
 * which masked box is editable. On show, version 5 is selected and its box is prefilled from the
 * per-machine registration number when a registered user name exists. OK first checks the length,
 * then hands the key to the matching Common check, and closes with DialogResult.OK only on
 * success. On load the screen view is reported unless in design mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ISSupport
{
	/// <summary>
	/// 旧製品用のシリアル番号、登録コードを検証するクラスです。
	/// </summary>
	public class FLicenseVerUp : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.MaskedTextBox textLicenseKeyV4;
        private MaskedTextBox textLicenseKeyV5;
        private RadioButton rbtnV4;
        private RadioButton rbtnV5;

		/// <summary>
		/// フォームの生成とションの初期化をします。
		/// </summary>
		public FLicenseVerUp()
		{
			InitializeComponent();
		}

        private void FLicenseVerUp_Shown(object sender, EventArgs e)
        {
            rbtnV5.Checked = true;
            // Both handlers are called directly so the Enabled state of each box matches the
            // radios even when setting Checked raised no event, for example when rbtnV5 was
            // already checked.
            rbtnV5_CheckedChanged(rbtnV5, new System.EventArgs());
            rbtnV4_CheckedChanged(rbtnV5, new System.EventArgs());
            if(!string.IsNullOrEmpty(ISPrefs.GetRegisterUserName()))
            {
                string serialNo = ISSupport.Settings.PerMachine.RegistrationNo;
                // The prefill happens only when both a registered user name and a non-empty stored
                // number exist.
                if(serialNo.Length > 0)
                {
                    textLicenseKeyV5.Text = serialNo;
                }
            }
        }

        private void rbtnV5_CheckedChanged(object sender, EventArgs e)
        {
            this.textLicenseKeyV5.Enabled = this.rbtnV5.Checked;
        }

        private void rbtnV4_CheckedChanged(object sender, EventArgs e)
        {
            this.textLicenseKeyV4.Enabled = this.rbtnV4.Checked;
        }

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
            MaskedTextBox textBox = this.rbtnV5.Checked ? this.textLicenseKeyV5: this.textLicenseKeyV4;
            string mes1 = this.rbtnV5.Checked ? "シリアル番号" : "登録コード";
            string resultString = this.rbtnV5.Checked ? this.textLicenseKeyV5.Text : this.textLicenseKeyV4.Text;
            // These minimums are the full mask widths including hyphens: 8+1+6 = 15 for version 5,
            // and 6×5+4 = 34 for version 4.
            int kLengthMin = this.rbtnV5.Checked ? 15 : 34;
            string checkString = resultString;
            bool k;
		    // Short input shows a message and refocuses the active box, leaving the dialog open.
		    if (resultString.Length < kLengthMin)
			{
				string mes = string.Format("短い [{0}] が入力されました。\r\n正しい [{0}] は英数字{1}文字です(ハイフンを含む)", mes1, kLengthMin);
				MessageBox.Show(this, mes, "InkSaver 6 Pro");
				textBox.Focus();
				return ;
			}
			if (this.rbtnV5.Checked)
			{
                // Only the version 5 key has its hyphens and outer spaces removed before the
                // check; the version 4 code is passed as typed.
                checkString = resultString.Replace("-", "").Trim();
                k = Common.CheckKeyVer5(ref checkString);
			}
			else
			{
                k = Common.CheckKeyVer4(ref checkString);
			}
			if (k)
			{
				DialogResult = DialogResult.OK;
				Close();
				return ;
			}
            // A failed check keeps the dialog open, so the user can correct the key and press OK
            // again.
            string mes2 = string.Format("入力した [{0}] が認証できませんでした。入力に間違いが無いかお確かめください。", mes1);
            MessageBox.Show(this, mes2, this.ProductName);
			return ;
		}

        private void FLicenseVerUp_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                ISSupport.Common.GAScreen(this, Common.ScreenName.旧製品からのバージョンアップ);
            }
        }

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container holds designer-created non-control parts and is disposed
			// only on an explicit dispose.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.textLicenseKeyV4 = new System.Windows.Forms.MaskedTextBox();
            this.textLicenseKeyV5 = new System.Windows.Forms.MaskedTextBox();
            this.rbtnV4 = new System.Windows.Forms.RadioButton();
            this.rbtnV5 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(519, 33);
            this.label1.TabIndex = 10;
            this.label1.Text = "お客様が入力されたシリアル番号は旧製品からのバージョンアップ専用ライセンスです。InkSaver 5の" +
                "シリアル番号あるいは、InkSaver 4以前の登録コードを入力してください。";
            // 
            // btnOK
            // 
            this.btnOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnOK.Location = new System.Drawing.Point(356, 213);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 36);
            this.btnOK.TabIndex = 16;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCancel.Location = new System.Drawing.Point(437, 213);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 36);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // textLicenseKeyV4
            // 
            this.textLicenseKeyV4.Font = new System.Drawing.Font("ＭＳ ゴシック", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textLicenseKeyV4.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textLicenseKeyV4.Location = new System.Drawing.Point(32, 154);
            this.textLicenseKeyV4.Mask = "AAAAAA-AAAAAA-AAAAAA-AAAAAA-AAAAAA";
            this.textLicenseKeyV4.Name = "textLicenseKeyV4";
            this.textLicenseKeyV4.PromptChar = ' ';
            this.textLicenseKeyV4.Size = new System.Drawing.Size(458, 33);
            this.textLicenseKeyV4.TabIndex = 18;
            // 
            // textLicenseKeyV5
            // 
            this.textLicenseKeyV5.Font = new System.Drawing.Font("ＭＳ ゴシック", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textLicenseKeyV5.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textLicenseKeyV5.Location = new System.Drawing.Point(32, 76);
            this.textLicenseKeyV5.Mask = "AAAAAAAA-AAAAAA";
            this.textLicenseKeyV5.Name = "textLicenseKeyV5";
            this.textLicenseKeyV5.PromptChar = ' ';
            this.textLicenseKeyV5.Size = new System.Drawing.Size(243, 33);
            this.textLicenseKeyV5.TabIndex = 23;
            // 
            // rbtnV4
            // 
            this.rbtnV4.AutoSize = true;
            this.rbtnV4.Font = new System.Drawing.Font("MS UI Gothic", 11F);
            this.rbtnV4.Location = new System.Drawing.Point(34, 132);
            this.rbtnV4.Name = "rbtnV4";
            this.rbtnV4.Size = new System.Drawing.Size(245, 19);
            this.rbtnV4.TabIndex = 36;
            this.rbtnV4.TabStop = true;
            this.rbtnV4.Text = "InkSaver 4以前 登録コード（6桁x5）";
            this.rbtnV4.UseVisualStyleBackColor = true;
            this.rbtnV4.CheckedChanged += new System.EventHandler(this.rbtnV4_CheckedChanged);
            // 
            // rbtnV5
            // 
            this.rbtnV5.AutoSize = true;
            this.rbtnV5.Font = new System.Drawing.Font("MS UI Gothic", 11F);
            this.rbtnV5.Location = new System.Drawing.Point(32, 53);
            this.rbtnV5.Name = "rbtnV5";
            this.rbtnV5.Size = new System.Drawing.Size(242, 19);
            this.rbtnV5.TabIndex = 35;
            this.rbtnV5.TabStop = true;
            this.rbtnV5.Text = "InkSaver 5 シリアル番号（8桁+6桁）";
            this.rbtnV5.UseVisualStyleBackColor = true;
            this.rbtnV5.CheckedChanged += new System.EventHandler(this.rbtnV5_CheckedChanged);
            // 
            // FLicenseVerUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 261);
            this.Controls.Add(this.rbtnV4);
            this.Controls.Add(this.rbtnV5);
            this.Controls.Add(this.textLicenseKeyV5);
            this.Controls.Add(this.textLicenseKeyV4);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FLicenseVerUp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "InkSaver 旧製品からのバージョンアップ";
            this.Load += new System.EventHandler(this.FLicenseVerUp_Load);
            this.Shown += new System.EventHandler(this.FLicenseVerUp_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
