/*
 * Loads the current register's failed-transaction rows into a list box and keeps each row's
 * receipt text in a parallel list. Selecting an entry shows its receipt, and Print sends that
 * receipt to the first enabled receipt printer. The caller must set qs before the form loads,
 * because Load queries through it.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QSRulesInterface;

    /// <summary>
    /// Lists this register's declined card transactions that TenderEnd kept, newest first, and
    /// prints the chosen one's receipt.
    /// </summary>
    public class FailedReceiptsFrm : Form
    {
        public QSSession qs;
        /// <summary>
        /// Parallel to lbReceipts.Items: both are filled in the same loop in the same order, so a
        /// list box index is also the index of its receipt text.
        /// </summary>
        private List<string> lReceipts = new List<string>();
        private ListBox lbReceipts;
        private TextBox tbReceipt;
        private Button btnPrint;
        private Button btnClose;
        private IContainer components = null;

        public FailedReceiptsFrm()
        {
            this.InitializeComponent();
        }

        private void FailedReceiptsFrm_Load(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.tsys;
            // The register ID is written into the SQL text as a number; ID DESC orders rows that
            // share a TransactionTime, higher ID first.
            qs.SQLCommand = "DECLARE @RID INT SET @RID = " + qs.Register.RegisterID.ToString() + " " +
                "SELECT TransactionTime, TenderDescription, Amount, ReceiptText FROM DRALEVOFailedTransactions " +
                "WHERE RegisterID = @RID ORDER BY TransactionTime DESC, ID DESC";
            ADODB.Recordset rs = qs.ExecSQLRead();
            while (!rs.EOF)
            {
                // Shows the time in the short date-and-time pattern and the amount as currency,
                // both in the current culture.
                this.lbReceipts.Items.Add(((DateTime)rs.Fields[0].Value).ToString("g") + "  " +
                    (string)rs.Fields[1].Value + "  " + ((decimal)rs.Fields[2].Value).ToString("C"));
                lReceipts.Add((string)rs.Fields[3].Value);
                rs.MoveNext();
            }
            rs.Close();
        }

        private void lbReceipts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Normalizes line endings for the multiline TextBox: "A\nB\r\nC" first becomes
            // "A\nB\nC", then "A\r\nB\r\nC", so bare LFs also break lines and no CR is doubled.
            if (this.lbReceipts.SelectedIndex != -1)
                this.tbReceipt.Text = lReceipts[this.lbReceipts.SelectedIndex].Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (this.lbReceipts.SelectedIndex == -1)
            {
                MessageBox.Show("A receipt must be selected", PaymentBridge.AddinName);
                return;
            }
            // The register's enabled receipt printer, printer 1 first, as PaymentBridgeFrm prints.
            QSPrinter printer = qs.Register.Printer1;
            if (!printer.IsEnabled)
                printer = qs.Register.Printer2;
            if (!printer.IsEnabled)
            {
                MessageBox.Show("No receipt printer is enabled for this register.", PaymentBridge.AddinName);
                return;
            }
            // Claim, Print and Release run in that order; the newline and escape sequence follow
            // the receipt text in the same PrintNormal call.
            printer.Claim();
            printer.Print(PrinterStation.Receipt, lReceipts[this.lbReceipts.SelectedIndex] + Environment.NewLine + ((char)27) + "|95f" + "P");
            printer.Release();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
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
            this.lbReceipts = new ListBox();
            this.tbReceipt = new TextBox();
            this.btnPrint = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lbReceipts
            // 
            this.lbReceipts.FormattingEnabled = true;
            this.lbReceipts.Location = new Point(12, 12);
            this.lbReceipts.Name = "lbReceipts";
            this.lbReceipts.Size = new Size(260, 290);
            this.lbReceipts.TabIndex = 0;
            this.lbReceipts.SelectedIndexChanged += new EventHandler(this.lbReceipts_SelectedIndexChanged);
            // 
            // tbReceipt
            // 
            this.tbReceipt.Font = new Font("Courier New", 8F);
            this.tbReceipt.Location = new Point(284, 12);
            this.tbReceipt.Multiline = true;
            this.tbReceipt.Name = "tbReceipt";
            this.tbReceipt.ReadOnly = true;
            this.tbReceipt.ScrollBars = ScrollBars.Vertical;
            this.tbReceipt.Size = new Size(300, 290);
            this.tbReceipt.TabIndex = 1;
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new Point(348, 314);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(110, 23);
            this.btnPrint.TabIndex = 2;
            this.btnPrint.Text = "Print";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new EventHandler(this.btnPrint_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(474, 314);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(110, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // FailedReceiptsFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(596, 348);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.tbReceipt);
            this.Controls.Add(this.lbReceipts);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FailedReceiptsFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Failed Receipts";
            this.Load += new EventHandler(this.FailedReceiptsFrm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
