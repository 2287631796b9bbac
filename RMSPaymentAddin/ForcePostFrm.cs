/*
 * A modal input dialog. OK validates the amount, then copies it and the debit check box into the
 * public fields before closing with DialogResult.OK. Cancel or Escape closes without touching
 * them, so they keep their defaults of 0 and false.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks the amount of a Force Post and whether it is a debit card; read dAmount and bDebit
    /// after ShowDialog returns OK.
    /// </summary>
    public class ForcePostFrm : Form
    {
        public decimal dAmount;
        public bool bDebit;
        private Label label1;
        private TextBox tbAmount;
        private CheckBox chkDebit;
        private Button btnOK;
        private Button btnCancel;
        private IContainer components = null;

        public ForcePostFrm()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            decimal dValue;
            // The trimmed text is parsed in the current culture; blanks, non-numbers, 0 and
            // negatives show a message and leave the dialog open with the fields unchanged.
            if (!decimal.TryParse(this.tbAmount.Text.Trim(), out dValue) || dValue <= 0)
            {
                MessageBox.Show("Amount must be a number greater than 0", PaymentBridge.AddinName);
                return;
            }
            this.dAmount = dValue;
            this.bDebit = this.chkDebit.Checked;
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
            this.tbAmount = new TextBox();
            this.chkDebit = new CheckBox();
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
            // tbAmount
            // 
            this.tbAmount.Location = new Point(98, 9);
            this.tbAmount.Name = "tbAmount";
            this.tbAmount.Size = new Size(96, 20);
            this.tbAmount.TabIndex = 0;
            // 
            // chkDebit
            // 
            this.chkDebit.AutoSize = true;
            this.chkDebit.Location = new Point(98, 38);
            this.chkDebit.Name = "chkDebit";
            this.chkDebit.Size = new Size(76, 17);
            this.chkDebit.TabIndex = 1;
            this.chkDebit.Text = "Debit card";
            this.chkDebit.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 66);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(116, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // ForcePostFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(216, 100);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkDebit);
            this.Controls.Add(this.tbAmount);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForcePostFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Force Post";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
