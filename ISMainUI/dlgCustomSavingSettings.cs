/*
 * Shows a modal dialog that edits one ink-saving settings object held in mSetting. The caller
 * assigns SavingSetting, Load copies those values into the check boxes, radio buttons and a
 * vertical slider, and FormClosed copies the controls back into the same object only when the
 * dialog ends with OK. The saving level lives on the slider as 75 minus the level, and it is
 * mirrored in a two-digit text box and a sample picture; validation moves typed text onto the
 * slider. IsControlEnabled and UpdateControlEnabledAll tie most controls to the use-ink-saver
 * check box, and usage events are logged on load and on close.
 */
namespace ISMainUI
{
    using ISMainUI.Properties;
    using ISSupport;
    using static ISSupport.Settings.PerUser.PerPrinter;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class dlgCustomSavingSettings : Form
    {
        /// <summary>
        /// Created here and never replaced, so the object handed out by SavingSetting is the same
        /// one that Load reads and FormClosed writes.
        /// </summary>
        private Common.NamedInkSavingSettings mSetting = new Common.NamedInkSavingSettings();
        private IContainer components;
        private Button btnOK;
        protected internal GroupBox groupBox2;
        protected internal Panel pnlInkLevel;
        protected internal PictureBox picSample;
        protected internal TrackBar tbInkLevel;
        protected internal Label label10;
        protected internal Label lblInkLevel;
        protected internal Label label9;
        protected internal TextBox txtInkLevel;
        protected internal Label label8;
        protected internal Label label6;
        protected internal Label label7;
        private Button btnCancel;
        protected internal GroupBox groupBox3;
        private CheckBox chkMonochrome;
        private TextBox textBox2;
        protected internal CheckBox chkPrompt;
        protected internal CheckBox chkUseInkSaver;
        private GroupBox gbMethod;
        private RadioButton rbMethodTiling;
        private RadioButton rbMethodBlending;
        private RadioButton rbMethodGDIPlusTiling;
        private RadioButton rbMethodAuto;
        private GroupBox groupBox12;
        private TextBox textBox1;
        protected internal CheckBox chkDuplex;
        protected internal CheckBox chkNupCount;

        public dlgCustomSavingSettings()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the text parses as 0–75 and has been moved onto the slider. Text
        /// such as "07" becomes 7, and if that moves the slider, ValueChanged rewrites the box as
        /// "7". Empty text or "80" fails: a message appears and the box is refilled, for example
        /// with "25" while the slider Value is 50. If anything inside throws, IgnoreError swallows
        /// it and the result stays false.
        /// </summary>
        private bool ApplyInkLevelTextToSlider()
        {
            bool applied = false;
            Common.IgnoreError(() => {
                int n;
                // KeyPress blocks non-digits and MaxLength is 2, but pasted text can still hold
                // anything, hence the parse and range check.
                if (int.TryParse(txtInkLevel.Text, out n) && (n >= 0) && (n <= 75))
                {
                    this.SetInkLevelToSlider(n);
                    applied = true;
                }
                else
                {
                    MessageBox.Show(this, ISSupport.Properties.Resources.IDS_STRING_ERROR_VALUE_OUT_OF_RANGE_SAVINGS, this.ProductName);
                    // On rejection the box is refilled from the slider, so the text and the slider
                    // never disagree after validation.
                    txtInkLevel.Text = (75 - tbInkLevel.Value).ToString();
                }
            });
            return applied;
        }

        /// <summary>
        /// Fires only when the check actually changes, so Load also calls UpdateControlEnabledAll
        /// itself.
        /// </summary>
        private void chkUseInkSaver_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateControlEnabledAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after the form has closed, so the controls still hold the user's last values but
        /// nothing can be cancelled here.
        /// </summary>
        private void dlgCustomSavingSettings_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // The slider is read rather than the text box, so typed text only counts once
                // validation has moved it onto the slider.
                int level = 75 - tbInkLevel.Value;
                mSetting.UseInkSaver = chkUseInkSaver.Checked;
                mSetting.InkLevel = level;    
                mSetting.PromptPerJob = chkPrompt.Checked;
                mSetting.ForceMonochrome = chkMonochrome.Checked;
                mSetting.Duplex = chkDuplex.Checked;
                // Two-up maps to 2 and anything else to 1, matching the Load test against 2.
                mSetting.NupCount = chkNupCount.Checked ? 2 : 1;
                if (rbMethodBlending.Checked)
                {
                    mSetting.SavingMethod = SavingMethodType.Blending;
                }
                else if (rbMethodTiling.Checked)
                {
                    mSetting.SavingMethod = SavingMethodType.Tiling;
                }
                else if (rbMethodGDIPlusTiling.Checked)
                {
                    mSetting.SavingMethod = SavingMethodType.GDIPlusTiling;
                }
                else
                {
                    mSetting.SavingMethod = SavingMethodType.Undefined;
                }

                Common.GAUserAction(Common.ScreenName.CustomSaving, Common.FunctionName.OK, Common.UIName.DialogButton);
            }
            else
            {
                // Every close that is not OK, including the window's close box, is logged as
                // Cancel.
                Common.GAUserAction(Common.ScreenName.CustomSaving, Common.FunctionName.Cancel, Common.UIName.DialogButton);
            }
        }

        private void dlgCustomSavingSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void dlgCustomSavingSettings_Load(object sender, EventArgs e)
        {
            Common.ReplaceAllControlsMacro(this);

            Common.IgnoreError(() =>{

                // GA 
                if (!DesignMode)
                {
                    Common.GAScreen(this, Common.ScreenName.CustomSaving);
                }

                // Setting the check raises CheckedChanged only if it differs from the current
                // state, which is why enabling is refreshed again further down.
                chkUseInkSaver.Checked = mSetting.UseInkSaver;
                // When this moves the slider, ValueChanged refreshes the text box and picture. An
                // out-of-range stored level leaves the slider and text box as they were, which
                // with the designer values is level 25.
                this.SetInkLevelToSlider(mSetting.InkLevel);
                chkPrompt.Checked = mSetting.PromptPerJob;

                // A disabled box keeps its current check instead of the stored value, and OK then
                // saves that check.
                if(chkMonochrome.Enabled)
                {
                    chkMonochrome.Checked = mSetting.ForceMonochrome;                    
                }
                chkDuplex.Checked = mSetting.Duplex;
                // Any stored count other than 2 leaves the box unchecked, and OK then saves 1.
                chkNupCount.Checked = (mSetting.NupCount == 2);

                switch (mSetting.SavingMethod)
                {
                    case SavingMethodType.Blending:
                        rbMethodBlending.Checked = true;
                        break;
                    case SavingMethodType.Tiling:
                        rbMethodTiling.Checked = true;
                        break;
                    case SavingMethodType.GDIPlusTiling:
                        rbMethodGDIPlusTiling.Checked = true;
                        break;
                    default:
                        // Undefined and any unlisted method select Auto, and Auto is saved back as
                        // Undefined.
                        rbMethodAuto.Checked = true;
                        break;
                }

                // The method group is hidden in the designer and only shown once the form loads.
                gbMethod.Visible = true;

                // This runs after the monochrome test above. With the base IsControlEnabled that
                // box is still enabled when tested, because the only earlier update comes from
                // checking the saver box, and that enables it.
                UpdateControlEnabledAll();
                // Called directly because ValueChanged does not fire when the stored level equals
                // the current slider value. For example, a stored 25 leaves the designer image at
                // the 12 icon until this call.
                UpdateSample();
            });
        }

        /// <summary>
        /// chkDuplex and chkNupCount fall through to true here, so they stay enabled even when
        /// saving is off.
        /// </summary>
        protected virtual bool IsControlEnabled(Control inControl)
        {
            // Controls that match none of the branches stay enabled. A disabled pnlInkLevel also
            // disables the slider, text box and picture inside it, because WinForms children
            // follow their parent's Enabled state.
            bool   bEnabled   = true;

            if(inControl == pnlInkLevel)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == chkPrompt)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == chkMonochrome)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == rbMethodAuto)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == rbMethodBlending)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == rbMethodGDIPlusTiling)
            {
                bEnabled = chkUseInkSaver.Checked;
            }
            else if(inControl == rbMethodTiling)
            {
                bEnabled = chkUseInkSaver.Checked;
            }

            return bEnabled;
        }

        /// <summary>
        /// The slider and text box start out in agreement at level 25 (Value 50, Text "25"). The
        /// ValueChanged handler is attached only after Value is set, so no event fires during
        /// setup. gbMethod starts hidden with Auto checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new Button();
            this.groupBox2 = new GroupBox();
            this.pnlInkLevel = new Panel();
            this.picSample = new PictureBox();
            this.tbInkLevel = new TrackBar();
            this.label10 = new Label();
            this.lblInkLevel = new Label();
            this.label9 = new Label();
            this.txtInkLevel = new TextBox();
            this.label8 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.btnCancel = new Button();
            this.groupBox3 = new GroupBox();
            this.chkMonochrome = new CheckBox();
            this.textBox2 = new TextBox();
            this.chkPrompt = new CheckBox();
            this.chkUseInkSaver = new CheckBox();
            this.gbMethod = new GroupBox();
            this.rbMethodTiling = new RadioButton();
            this.rbMethodBlending = new RadioButton();
            this.rbMethodGDIPlusTiling = new RadioButton();
            this.rbMethodAuto = new RadioButton();
            this.groupBox12 = new GroupBox();
            this.textBox1 = new TextBox();
            this.chkDuplex = new CheckBox();
            this.chkNupCount = new CheckBox();
            this.groupBox2.SuspendLayout();
            this.pnlInkLevel.SuspendLayout();
            ((ISupportInitialize)this.picSample).BeginInit();
            ((ISupportInitialize)this.tbInkLevel).BeginInit();
            this.groupBox3.SuspendLayout();
            this.gbMethod.SuspendLayout();
            this.groupBox12.SuspendLayout();
            base.SuspendLayout();
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(362, 318);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 24;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.groupBox2.BackColor = Color.Transparent;
            this.groupBox2.Controls.Add(this.pnlInkLevel);
            this.groupBox2.Location = new Point(12, 11);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(258, 271);
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "インク セービング";
            this.pnlInkLevel.Controls.Add(this.picSample);
            this.pnlInkLevel.Controls.Add(this.tbInkLevel);
            this.pnlInkLevel.Controls.Add(this.label10);
            this.pnlInkLevel.Controls.Add(this.lblInkLevel);
            this.pnlInkLevel.Controls.Add(this.label9);
            this.pnlInkLevel.Controls.Add(this.txtInkLevel);
            this.pnlInkLevel.Controls.Add(this.label8);
            this.pnlInkLevel.Controls.Add(this.label6);
            this.pnlInkLevel.Controls.Add(this.label7);
            this.pnlInkLevel.Location = new Point(3, 15);
            this.pnlInkLevel.Name = "pnlInkLevel";
            this.pnlInkLevel.Size = new Size(253, 250);
            this.pnlInkLevel.TabIndex = 7;
            this.picSample.Image = Resources.IDB_ICON_CMY_DROPS_12;
            this.picSample.ImeMode = ImeMode.NoControl;
            this.picSample.Location = new Point(31, 60);
            this.picSample.Name = "picSample";
            this.picSample.Size = new Size(57, 103);
            this.picSample.TabIndex = 4;
            this.picSample.TabStop = false;
            this.tbInkLevel.AutoSize = false;
            this.tbInkLevel.BackColor = SystemColors.ControlLightLight;
            this.tbInkLevel.ImeMode = ImeMode.NoControl;
            this.tbInkLevel.Location = new Point(113, 8);
            this.tbInkLevel.Maximum = 75;
            this.tbInkLevel.Name = "tbInkLevel";
            this.tbInkLevel.Orientation = Orientation.Vertical;
            this.tbInkLevel.Size = new Size(33, 190);
            this.tbInkLevel.TabIndex = 0;
            this.tbInkLevel.TickFrequency = 5;
            this.tbInkLevel.Value = 50;
            this.tbInkLevel.ValueChanged += new EventHandler(this.tbInkLevel_ValueChanged);
            this.label10.AutoSize = true;
            this.label10.ImeMode = ImeMode.NoControl;
            this.label10.Location = new Point(146, 183);
            this.label10.Name = "label10";
            this.label10.Size = new Size(105, 12);
            this.label10.TabIndex = 4;
            this.label10.Text = "75% セービング(最大)";
            this.lblInkLevel.AutoSize = true;
            this.lblInkLevel.ImeMode = ImeMode.NoControl;
            this.lblInkLevel.Location = new Point(22, 214);
            this.lblInkLevel.Name = "lblInkLevel";
            this.lblInkLevel.Size = new Size(140, 12);
            this.lblInkLevel.TabIndex = 1;
            this.lblInkLevel.Text = "あなたのインクセービング設定";
            this.label9.AutoSize = true;
            this.label9.ImeMode = ImeMode.NoControl;
            this.label9.Location = new Point(146, 127);
            this.label9.Name = "label9";
            this.label9.Size = new Size(73, 12);
            this.label9.TabIndex = 3;
            this.label9.Text = "50% セービング";
            this.txtInkLevel.Location = new Point(181, 211);
            this.txtInkLevel.MaxLength = 2;
            this.txtInkLevel.Name = "txtInkLevel";
            this.txtInkLevel.Size = new Size(35, 19);
            this.txtInkLevel.TabIndex = 5;
            this.txtInkLevel.Text = "25";
            this.txtInkLevel.KeyPress += new KeyPressEventHandler(this.txtInkLevel_KeyPress);
            this.txtInkLevel.Validating += new CancelEventHandler(this.txtInkLevel_Validating);
            this.label8.AutoSize = true;
            this.label8.ImeMode = ImeMode.NoControl;
            this.label8.Location = new Point(146, 72);
            this.label8.Name = "label8";
            this.label8.Size = new Size(73, 12);
            this.label8.TabIndex = 2;
            this.label8.Text = "25% セービング";
            this.label6.AutoSize = true;
            this.label6.ImeMode = ImeMode.NoControl;
            this.label6.Location = new Point(218, 214);
            this.label6.Name = "label6";
            this.label6.Size = new Size(11, 12);
            this.label6.TabIndex = 6;
            this.label6.Text = "%";
            this.label7.AutoSize = true;
            this.label7.ImeMode = ImeMode.NoControl;
            this.label7.Location = new Point(146, 16);
            this.label7.Name = "label7";
            this.label7.Size = new Size(86, 12);
            this.label7.TabIndex = 1;
            this.label7.Text = "0% セービングなし";
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(443, 318);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.groupBox3.BackColor = Color.Transparent;
            this.groupBox3.Controls.Add(this.chkMonochrome);
            this.groupBox3.Controls.Add(this.textBox2);
            this.groupBox3.Controls.Add(this.chkPrompt);
            this.groupBox3.Controls.Add(this.chkUseInkSaver);
            this.groupBox3.Location = new Point(276, 119);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(242, 102);
            this.groupBox3.TabIndex = 25;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "設定";
            this.chkMonochrome.AutoSize = true;
            this.chkMonochrome.ImeMode = ImeMode.NoControl;
            this.chkMonochrome.Location = new Point(21, 70);
            this.chkMonochrome.Name = "chkMonochrome";
            this.chkMonochrome.Size = new Size(82, 16);
            this.chkMonochrome.TabIndex = 22;
            this.chkMonochrome.Text = "モノクロ印刷";
            this.chkMonochrome.UseVisualStyleBackColor = true;
            this.textBox2.BackColor = SystemColors.ControlLightLight;
            this.textBox2.BorderStyle = BorderStyle.None;
            this.textBox2.Location = new Point(109, 59);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new Size(127, 41);
            this.textBox2.TabIndex = 5;
            this.textBox2.Text = "※お使いのプリンタによってはモノクロ印刷されない場合があります";
            this.chkPrompt.AutoSize = true;
            this.chkPrompt.ImeMode = ImeMode.NoControl;
            this.chkPrompt.Location = new Point(35, 38);
            this.chkPrompt.Name = "chkPrompt";
            this.chkPrompt.Size = new Size(190, 16);
            this.chkPrompt.TabIndex = 1;
            this.chkPrompt.Text = "印刷前に確認ダイアログを表示する";
            this.chkPrompt.UseVisualStyleBackColor = true;
            this.chkUseInkSaver.AutoSize = true;
            this.chkUseInkSaver.ImeMode = ImeMode.NoControl;
            this.chkUseInkSaver.Location = new Point(21, 17);
            this.chkUseInkSaver.Name = "chkUseInkSaver";
            this.chkUseInkSaver.Size = new Size(179, 16);
            this.chkUseInkSaver.TabIndex = 0;
            this.chkUseInkSaver.Text = "$(AppShortName) を有効にする";
            this.chkUseInkSaver.UseVisualStyleBackColor = true;
            this.chkUseInkSaver.CheckedChanged += new EventHandler(this.chkUseInkSaver_CheckedChanged);
            this.gbMethod.Controls.Add(this.rbMethodTiling);
            this.gbMethod.Controls.Add(this.rbMethodBlending);
            this.gbMethod.Controls.Add(this.rbMethodGDIPlusTiling);
            this.gbMethod.Controls.Add(this.rbMethodAuto);
            this.gbMethod.Location = new Point(276, 11);
            this.gbMethod.Name = "gbMethod";
            this.gbMethod.Size = new Size(242, 99);
            this.gbMethod.TabIndex = 26;
            this.gbMethod.TabStop = false;
            this.gbMethod.Text = "印刷モード";
            this.gbMethod.Visible = false;
            this.rbMethodTiling.AutoSize = true;
            this.rbMethodTiling.ImeMode = ImeMode.NoControl;
            this.rbMethodTiling.Location = new Point(11, 37);
            this.rbMethodTiling.Name = "rbMethodTiling";
            this.rbMethodTiling.Size = new Size(107, 16);
            this.rbMethodTiling.TabIndex = 1;
            this.rbMethodTiling.Text = "インク-標準モード";
            this.rbMethodTiling.UseVisualStyleBackColor = true;
            this.rbMethodBlending.AutoSize = true;
            this.rbMethodBlending.ImeMode = ImeMode.NoControl;
            this.rbMethodBlending.Location = new Point(11, 77);
            this.rbMethodBlending.Name = "rbMethodBlending";
            this.rbMethodBlending.Size = new Size(90, 16);
            this.rbMethodBlending.TabIndex = 3;
            this.rbMethodBlending.Text = "レーザーモード";
            this.rbMethodBlending.UseVisualStyleBackColor = true;
            this.rbMethodGDIPlusTiling.AutoSize = true;
            this.rbMethodGDIPlusTiling.ImeMode = ImeMode.NoControl;
            this.rbMethodGDIPlusTiling.Location = new Point(11, 57);
            this.rbMethodGDIPlusTiling.Name = "rbMethodGDIPlusTiling";
            this.rbMethodGDIPlusTiling.Size = new Size(158, 16);
            this.rbMethodGDIPlusTiling.TabIndex = 2;
            this.rbMethodGDIPlusTiling.Tag = "";
            this.rbMethodGDIPlusTiling.Text = "インク-カラー写真印刷モード";
            this.rbMethodGDIPlusTiling.UseVisualStyleBackColor = true;
            this.rbMethodAuto.AutoSize = true;
            this.rbMethodAuto.Checked = true;
            this.rbMethodAuto.ImeMode = ImeMode.NoControl;
            this.rbMethodAuto.Location = new Point(11, 18);
            this.rbMethodAuto.Name = "rbMethodAuto";
            this.rbMethodAuto.Size = new Size(71, 16);
            this.rbMethodAuto.TabIndex = 0;
            this.rbMethodAuto.TabStop = true;
            this.rbMethodAuto.Text = "自動判別";
            this.rbMethodAuto.UseVisualStyleBackColor = true;
            this.groupBox12.Controls.Add(this.textBox1);
            this.groupBox12.Controls.Add(this.chkDuplex);
            this.groupBox12.Controls.Add(this.chkNupCount);
            this.groupBox12.Location = new Point(276, 229);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Size = new Size(242, 72);
            this.groupBox12.TabIndex = 27;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "らくちん削減印刷設定";
            this.textBox1.BackColor = SystemColors.ControlLightLight;
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Location = new Point(61, 56);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(175, 12);
            this.textBox1.TabIndex = 6;
            this.textBox1.Text = "※らくちん削減印刷でのみ有効";
            this.chkDuplex.AutoSize = true;
            this.chkDuplex.ImeMode = ImeMode.NoControl;
            this.chkDuplex.Location = new Point(20, 36);
            this.chkDuplex.Name = "chkDuplex";
            this.chkDuplex.Size = new Size(105, 16);
            this.chkDuplex.TabIndex = 5;
            this.chkDuplex.Text = "らくちん両面印刷";
            this.chkDuplex.UseVisualStyleBackColor = true;
            this.chkNupCount.AutoSize = true;
            this.chkNupCount.ImeMode = ImeMode.NoControl;
            this.chkNupCount.Location = new Point(20, 17);
            this.chkNupCount.Name = "chkNupCount";
            this.chkNupCount.Size = new Size(101, 16);
            this.chkNupCount.TabIndex = 4;
            this.chkNupCount.Text = "らくちん２面印刷";
            this.chkNupCount.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            base.ClientSize = new Size(530, 353);
            base.Controls.Add(this.groupBox12);
            base.Controls.Add(this.gbMethod);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.groupBox3);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "dlgCustomSavingSettings";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "詳細設定";
            base.Load += new EventHandler(this.dlgCustomSavingSettings_Load);
            base.FormClosed += new FormClosedEventHandler(this.dlgCustomSavingSettings_FormClosed);
            base.FormClosing += new FormClosingEventHandler(this.dlgCustomSavingSettings_FormClosing);
            this.groupBox2.ResumeLayout(false);
            this.pnlInkLevel.ResumeLayout(false);
            this.pnlInkLevel.PerformLayout();
            ((ISupportInitialize)this.picSample).EndInit();
            ((ISupportInitialize)this.tbInkLevel).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.gbMethod.ResumeLayout(false);
            this.gbMethod.PerformLayout();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            base.ResumeLayout(false);
        }

        private void SetInkLevelToSlider(int level)
        {
            Common.IgnoreError(() => {
                // The slider runs upside down: its Value is 75 minus the saving level, so level 0
                // sits at the top (Value 75) and level 75 at the bottom (Value 0). For example,
                // level 25 gives Value 50, the designer default. A level outside 0–75 makes the
                // TrackBar setter throw, and IgnoreError swallows that, leaving the slider where
                // it was.
                tbInkLevel.Value = 75 - level;
            });
        }

        /// <summary>
        /// Drives the text box from the slider. Assigning Text here does not raise Validating, so
        /// no range message appears while dragging.
        /// </summary>
        private void tbInkLevel_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateSample();
            int num = 75 - tbInkLevel.Value;
            txtInkLevel.Text = num.ToString();
        }

        /// <summary>
        /// Control characters stay allowed so Backspace and clipboard shortcuts still work. Every
        /// other non-digit is swallowed by setting Handled.
        /// </summary>
        private void txtInkLevel_KeyPress(object sender, KeyPressEventArgs e)
        {
            bool handled;
            if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
            {
                handled = false;
            }
            else
            {
                handled = true;
            }
            e.Handled = handled;
        }

        private void txtInkLevel_Validating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the text box until it holds a number from 0 to 75.
            e.Cancel = !this.ApplyInkLevelTextToSlider();
        }

        protected void UpdateControlEnabled(Control inControl)
        {
            inControl.Enabled = this.IsControlEnabled(inControl);
        }

        /// <summary>
        /// Only these nine controls are updated, so an override of IsControlEnabled affects no
        /// other control unless this method is overridden too.
        /// </summary>
        protected virtual void UpdateControlEnabledAll()
        {
            this.UpdateControlEnabled(pnlInkLevel);
            this.UpdateControlEnabled(chkPrompt);
            this.UpdateControlEnabled(chkMonochrome);
            this.UpdateControlEnabled(chkDuplex);
            this.UpdateControlEnabled(chkNupCount);
            this.UpdateControlEnabled(rbMethodAuto);
            this.UpdateControlEnabled(rbMethodBlending);
            this.UpdateControlEnabled(rbMethodGDIPlusTiling);
            this.UpdateControlEnabled(rbMethodTiling);
        }

        private void UpdateSample()
        {
            // The bands by level are 74–75, 68–73, 50–67, 37–49, 25–36, 12–24 and 0–11, each with
            // its own icon.
            int level = 75 - tbInkLevel.Value;
            // Thresholds are checked from the top down, so each icon covers a band. For example,
            // level 60 shows the 50 icon and level 11 shows the 0 icon.
            if (level >= 74)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_74;
            }
            else if (level >= 68)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_68;
            }
            else if (level >= 50)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_50;
            }
            else if (level >= 37)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_37;
            }
            else if (level >= 25)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_25;
            }
            else if (level >= 12)
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_12;
            }
            else
            {
                picSample.Image = Resources.IDB_ICON_CMY_DROPS_0;
            }
        }

        /// <summary>
        /// The getter returns the same object the dialog edits, so the caller sees the OK values
        /// after closing. The setter copies everything but the name, and it must run before Load
        /// reads mSetting.
        /// </summary>
        public Common.InkSavingSettings SavingSetting
        {
            get
            {
                return this.mSetting;
            }
            set
            {
                mSetting.CopyWithoutNameFrom(value);
            }
        }
    }
}
