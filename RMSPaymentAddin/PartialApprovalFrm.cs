/*
 * A modal dialog that handles a partly approved payment by having the user pick a tender for the
 * remaining balance. The caller sets qs, dApprovedAmount and dRemainingBalance before the form
 * loads. On load, the form lists the current transaction's tenders in a drop-down and shows both
 * amounts as currency. Proceed requires a selection and copies its code and description into
 * public fields with DialogResult.OK. Cancel closes the form with DialogResult.Cancel.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using QSRulesInterface;

    /// <summary>
    /// Custom form to allow selection of tender for a partial approval
    /// </summary>
    public class PartialApprovalFrm : Form
    {
        /// <summary>
        /// Filled by btnOK_Click from the chosen row's Code column, for the caller to read after
        /// OK.
        /// </summary>
        public string sTenderType;
        public string sTenderDescription;
        public decimal dApprovedAmount;
        public decimal dRemainingBalance;
        /// <summary>
        /// Must be assigned before the form loads, because the Load handler reads the transaction's
        /// tenders through it.
        /// </summary>
        public QSSession qs;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btnCancel;
        private Button btnOK;
        private IContainer components;
        private TextBox tbApproved;
        private TextBox tbBalance;
        private ComboBox cbTender;

        public PartialApprovalFrm()
        {
            this.InitializeComponent();
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.cbTender.SelectedItem == null)
            {
                MessageBox.Show("A tender must be selected");
                return;
            }
            DataRowView drv = (DataRowView)this.cbTender.SelectedItem;
            this.sTenderType = (string)drv["Code"];
            this.sTenderDescription = (string)drv["Description"];
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void PartialApprovalFrm_Load(object sender, EventArgs e)
        {
            int iCount, i;
            DataTable dt = new DataTable();

            // build an in-memory list of tender types
            iCount = qs.Transaction.Tenders.Count;
            dt.Columns.Add(new DataColumn("Code", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Description", Type.GetType("System.String")));
            for (i = 0; i < iCount; i++)
            {
                // Tender entries are indexed from 1, so for a count of 3 this reads entries 1, 2
                // and 3.
                QSTender tender = qs.Transaction.Tenders.GetEntry(i + 1);
                dt.Rows.Add(new object[] {tender.Code, tender.Description});
            }
            this.cbTender.DataSource = dt.DefaultView;
            this.cbTender.DisplayMember = "Description";
            // Clearing the selection after binding means the user must pick a tender before OK
            // succeeds.
            this.cbTender.SelectedIndex = -1;
            // The "C" format uses the current culture's currency symbol and decimals.
            this.tbApproved.Text = this.dApprovedAmount.ToString("C");
            this.tbBalance.Text = this.dRemainingBalance.ToString("C");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PartialApprovalFrm));
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.tbApproved = new TextBox();
            this.tbBalance = new TextBox();
            this.cbTender = new ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(95, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Approved Amount:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(11, 45);
            this.label2.Name = "label2";
            this.label2.Size = new Size(148, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Remaining Amount to Tender:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(11, 78);
            this.label3.Name = "label3";
            this.label3.Size = new Size(71, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Tender Type:";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(154, 105);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(118, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel Transaction";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(13, 105);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(118, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "Proceed with Tender";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // tbApproved
            // 
            this.tbApproved.Location = new Point(176, 9);
            this.tbApproved.Name = "tbApproved";
            this.tbApproved.ReadOnly = true;
            this.tbApproved.Size = new Size(96, 20);
            this.tbApproved.TabIndex = 0;
            // 
            // tbBalance
            // 
            this.tbBalance.Location = new Point(175, 41);
            this.tbBalance.Name = "tbBalance";
            this.tbBalance.ReadOnly = true;
            this.tbBalance.Size = new Size(96, 20);
            this.tbBalance.TabIndex = 1;
            // 
            // cbTender
            // 
            this.cbTender.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTender.FormattingEnabled = true;
            this.cbTender.Location = new Point(98, 74);
            this.cbTender.Name = "cbTender";
            this.cbTender.Size = new Size(173, 21);
            this.cbTender.TabIndex = 8;
            // 
            // PartialApprovalFrm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 136);
            this.Controls.Add(this.cbTender);
            this.Controls.Add(this.tbBalance);
            this.Controls.Add(this.tbApproved);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartialApprovalFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enter Payment Details";
            this.TopMost = true;
            this.Load += new EventHandler(this.PartialApprovalFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
