/*
 * Lets the user pick Printer 1 or Printer 2 of qs.Register, and labels each radio button with that
 * printer's name on Load. OK stores 2 if the second button is checked and 1 otherwise. Cancel
 * leaves PrinterNumber at its default of 0, so callers should read it only after an OK result.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QSRulesInterface;

    /// <summary>
    /// Asks which of the register's printers to use when neither is enabled; read PrinterNumber
    /// (1 or 2) after ShowDialog returns OK.
    /// </summary>
    public class PrinterSelection : Form
    {
        /// <summary>
        /// Must be set before the form is shown, because Load reads both printers' names through
        /// it.
        /// </summary>
        public QSSession qs;
        public int PrinterNumber;
        private RadioButton rbPrinter1;
        private RadioButton rbPrinter2;
        private Button btnOK;
        private Button btnCancel;
        private IContainer components = null;

        public PrinterSelection()
        {
            this.InitializeComponent();
        }

        private void PrinterSelection_Load(object sender, EventArgs e)
        {
            this.rbPrinter1.Text = "Printer 1: " + qs.Register.Printer1.PrinterName;
            this.rbPrinter2.Text = "Printer 2: " + qs.Register.Printer2.PrinterName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // There are only two buttons and the first starts checked, so any state other than the
            // second being checked gives 1.
            this.PrinterNumber = this.rbPrinter2.Checked ? 2 : 1;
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
            this.rbPrinter1 = new RadioButton();
            this.rbPrinter2 = new RadioButton();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // rbPrinter1
            // 
            this.rbPrinter1.Checked = true;
            this.rbPrinter1.Location = new Point(13, 12);
            this.rbPrinter1.Name = "rbPrinter1";
            this.rbPrinter1.Size = new Size(259, 17);
            this.rbPrinter1.TabIndex = 0;
            this.rbPrinter1.TabStop = true;
            this.rbPrinter1.Text = "Printer 1";
            this.rbPrinter1.UseVisualStyleBackColor = true;
            // 
            // rbPrinter2
            // 
            this.rbPrinter2.Location = new Point(13, 38);
            this.rbPrinter2.Name = "rbPrinter2";
            this.rbPrinter2.Size = new Size(259, 17);
            this.rbPrinter2.TabIndex = 1;
            this.rbPrinter2.Text = "Printer 2";
            this.rbPrinter2.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 66);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(118, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(154, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(118, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // PrinterSelection
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 100);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rbPrinter2);
            this.Controls.Add(this.rbPrinter1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrinterSelection";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Printer";
            this.TopMost = true;
            this.Load += new EventHandler(this.PrinterSelection_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
