/*
 * Loads the register's Merchant ID, Terminal ID and License Code into three text boxes when the
 * form loads. Save stores the trimmed values back through SetRSetting, then asks qs.Licensed
 * whether they pass and reports the answer either way. The caller must set qs before showing the
 * form, because both Load and Save use it. If saving throws, the error is shown and the dialog
 * stays open. Otherwise it closes with OK, whether or not the add-in is licensed.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QSRulesInterface;

    /// <summary>
    /// Shows and stores this register's Merchant ID, Terminal ID and License Code, the values
    /// QSSession.Licensed checks, and says whether the add-in is licensed with them.
    /// </summary>
    public class LicensingFrm : Form
    {
        /// <summary>
        /// Must be assigned before ShowDialog; LicensingFrm_Load and btnOK_Click both dereference
        /// it without a null check.
        /// </summary>
        public QSSession qs;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox tbMerchantID;
        private TextBox tbTerminalID;
        private TextBox tbLicenseCode;
        private Button btnOK;
        private Button btnCancel;
        private IContainer components = null;

        public LicensingFrm()
        {
            this.InitializeComponent();
        }

        private void LicensingFrm_Load(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.tsys;
            this.tbMerchantID.Text = qs.GetRSetting("MerchantID");
            this.tbTerminalID.Text = qs.GetRSetting("TerminalID");
            this.tbLicenseCode.Text = qs.GetRSetting("LicenseCode");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Each value is trimmed before it is stored. All three are stored before Licensed
                // runs, so the check sees the new set rather than a mix of new and old values.
                qs.SetRSetting("MerchantID", this.tbMerchantID.Text.Trim());
                qs.SetRSetting("TerminalID", this.tbTerminalID.Text.Trim());
                qs.SetRSetting("LicenseCode", this.tbLicenseCode.Text.Trim());
                if (qs.Licensed())
                    MessageBox.Show("The Payment Add-in is licensed.", PaymentBridge.AddinName);
                else
                    MessageBox.Show("The Payment Add-in is not licensed. Please check the Merchant ID, Terminal ID and License Code.", PaymentBridge.AddinName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error: " + ex.Message, PaymentBridge.AddinName);
                // Returning here skips setting OK, so the form stays open and the user can correct
                // the values and try again.
                return;
            }
            // Reached for both the licensed and the unlicensed message, so OK means only that the
            // values were saved without an exception.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.tbMerchantID = new TextBox();
            this.tbTerminalID = new TextBox();
            this.tbLicenseCode = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(66, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Merchant ID:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(11, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(64, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Terminal ID:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(11, 69);
            this.label3.Name = "label3";
            this.label3.Size = new Size(74, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "License Code:";
            // 
            // tbMerchantID
            // 
            this.tbMerchantID.Location = new Point(98, 9);
            this.tbMerchantID.Name = "tbMerchantID";
            this.tbMerchantID.Size = new Size(174, 20);
            this.tbMerchantID.TabIndex = 0;
            // 
            // tbTerminalID
            // 
            this.tbTerminalID.Location = new Point(98, 37);
            this.tbTerminalID.Name = "tbTerminalID";
            this.tbTerminalID.Size = new Size(174, 20);
            this.tbTerminalID.TabIndex = 1;
            // 
            // tbLicenseCode
            // 
            this.tbLicenseCode.Location = new Point(98, 65);
            this.tbLicenseCode.Name = "tbLicenseCode";
            this.tbLicenseCode.Size = new Size(174, 20);
            this.tbLicenseCode.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 96);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(118, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "Save";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(154, 96);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(118, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // LicensingFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 130);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbLicenseCode);
            this.Controls.Add(this.tbTerminalID);
            this.Controls.Add(this.tbMerchantID);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicensingFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Software License";
            this.Load += new EventHandler(this.LicensingFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
