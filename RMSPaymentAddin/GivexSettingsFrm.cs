/*
 * Edits one setting through qs, which the caller must set before showing the form. Load shows the
 * stored value in a spinner limited to 0 through 10, and OK writes the spinner's value back as a
 * whole-number string.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QSRulesInterface;

    /// <summary>
    /// The session variable that gift-card receipts go to; 0 means none.
    /// </summary>
    public class GivexSettingsFrm : Form
    {
        public QSSession qs;
        private Label label1;
        private NumericUpDown nudGivexVar;
        private Button btnOK;
        private Button btnCancel;
        private IContainer components = null;

        public GivexSettingsFrm()
        {
            this.InitializeComponent();
        }

        private void GivexSettingsFrm_Load(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.tsys;
            try
            {
                // A value that will not convert, or that lies outside 0 to 10 so the spinner
                // rejects it, is ignored and the spinner stays at 0.
                this.nudGivexVar.Value = Convert.ToInt32(qs.GetSetting("Givex Session Variable"));
            }
            catch { }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // With no decimal places the value saves as, for example, "3"; if saving throws,
                // the message is shown and the form stays open.
                qs.SetSetting("Givex Session Variable", this.nudGivexVar.Value.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error:\n" + ex.Message, PaymentBridge.AddinName);
                return;
            }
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
            this.nudGivexVar = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)(this.nudGivexVar)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(125, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Givex Session Variable:";
            // 
            // nudGivexVar
            // 
            this.nudGivexVar.Location = new Point(154, 11);
            this.nudGivexVar.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudGivexVar.Name = "nudGivexVar";
            this.nudGivexVar.Size = new Size(43, 20);
            this.nudGivexVar.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 42);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(88, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(116, 42);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // GivexSettingsFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(216, 76);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.nudGivexVar);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GivexSettingsFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Givex Settings";
            this.Load += new EventHandler(this.GivexSettingsFrm_Load);
            ((ISupportInitialize)(this.nudGivexVar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
