/*
 * A modal dialog that shows a caller-supplied title and amount and asks for a card number,
 * returning the trimmed entry through sCardNumber when OK is pressed.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks one gift card number; set sTitle, sAmount and sCardNumber (the prefill) before
    /// showing, and read sCardNumber after ShowDialog returns OK.
    /// </summary>
    public class GivexNumberFrm : Form
    {
        public string sTitle = "";
        /// <summary>
        /// Shown as is beside the Amount label; an empty value leaves that label blank.
        /// </summary>
        public string sAmount = "";
        public string sCardNumber = "";
        private Label label1;
        private Label label2;
        private Label lblAmount;
        private TextBox tbCardNumber;
        private Button btnOK;
        private Button btnCancel;
        private IContainer components = null;

        public GivexNumberFrm()
        {
            this.InitializeComponent();
        }

        private void GivexNumberFrm_Load(object sender, EventArgs e)
        {
            // Load runs when the form is first shown, so the public fields must be set before
            // ShowDialog; setting them later does not reach the controls.
            this.Text = sTitle;
            this.lblAmount.Text = sAmount;
            this.tbCardNumber.Text = sCardNumber;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Whitespace-only entry is refused and the form stays open; on Cancel, sCardNumber
            // keeps the prefill the caller set.
            if (this.tbCardNumber.Text.Trim() == "")
            {
                MessageBox.Show("A card number must be entered", PaymentBridge.AddinName);
                return;
            }
            this.sCardNumber = this.tbCardNumber.Text.Trim();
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
            this.lblAmount = new Label();
            this.tbCardNumber = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(46, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Amount:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(11, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(72, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Card Number:";
            // 
            // lblAmount
            // 
            this.lblAmount.AutoSize = true;
            this.lblAmount.Location = new Point(98, 13);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new Size(0, 13);
            this.lblAmount.TabIndex = 6;
            // 
            // tbCardNumber
            // 
            this.tbCardNumber.Location = new Point(98, 37);
            this.tbCardNumber.Name = "tbCardNumber";
            this.tbCardNumber.Size = new Size(174, 20);
            this.tbCardNumber.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 68);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(118, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(154, 68);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(118, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // GivexNumberFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 102);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbCardNumber);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GivexNumberFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Givex";
            this.TopMost = true;
            this.Load += new EventHandler(this.GivexNumberFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
