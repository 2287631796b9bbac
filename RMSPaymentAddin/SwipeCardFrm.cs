/*
 * Runs one PIN pad command off the UI thread and turns its outcome into the dialog result. The
 * caller fills the public fields before ShowDialog. Shown copies them into the labels, appends a
 * Card Type packet to lPackets, and starts a BackgroundWorker whose DoWork calls ipp.SendCommand.
 * Progress reports from the worker add dots to the progress label. The completed handler sets OK,
 * or shows sErrorMessage and sets Cancel. The form has no control box, and FormClosing refuses to
 * close while the worker is busy, so only the completed handler ends the dialog.
 */
namespace RMSPaymentAddin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the card transaction while the PIN pad works. Once shown it sends sTransactionType
    /// with lPackets and the card type; OK when the PIN pad answered (read ipp.Response), Cancel
    /// after the error is shown.
    /// </summary>
    public class SwipeCardFrm : Form
    {
        public List<DataPacket> lPackets;
        public IngenicoPinpad ipp;
        public decimal dAmount;
        public bool bCredit;
        public string sTitle;
        public string sCardType;
        public string sMsg;
        public string sTransactionType;
        /// <summary>
        /// Written by SendCommand on the worker thread through its out parameter. It is read in
        /// ProcessDone only after the worker has finished.
        /// </summary>
        private string sErrorMessage = "";
        private BackgroundWorker bwrker;
        private Label lblMsg;
        private Label lblAmount;
        private Label lblProgress;
        private IContainer components = null;

        public SwipeCardFrm()
        {
            this.InitializeComponent();
        }

        private void SwipeCardFrm_Shown(object sender, EventArgs e)
        {
            this.Text = sTitle;
            this.lblMsg.Text = sMsg;
            this.lblAmount.Text = "Amount: " + dAmount.ToString("C");
            // lPackets is the caller's own list, so the caller's list also gains this packet.
            // bCredit chooses the Credit or Debit code.
            lPackets.Add(new DataPacket("Card Type", ipp.CodeOf("CardType", bCredit ? "Credit" : "Debit")));

            bwrker = new BackgroundWorker();
            bwrker.WorkerReportsProgress = true;
            bwrker.DoWork += new DoWorkEventHandler(this.Process);
            bwrker.ProgressChanged += new ProgressChangedEventHandler(this.ProcessProgress);
            bwrker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ProcessDone);
            bwrker.RunWorkerAsync();
        }

        private void Process(object sender, DoWorkEventArgs e)
        {
            // bwrker is passed so that SendCommand can raise progress reports. The bool it returns
            // becomes e.Result, which ProcessDone casts back.
            e.Result = ipp.SendCommand(sTransactionType, lPackets, out sErrorMessage, bwrker);
        }

        private void ProcessProgress(object sender, ProgressChangedEventArgs e)
        {
            this.lblProgress.Text += ".";
        }

        private void ProcessDone(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((bool)e.Result)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("An error occurred: " + sErrorMessage, PaymentBridge.AddinName);
                this.DialogResult = DialogResult.Cancel;
            }
            // IsBusy is already false when the completed event runs, so the FormClosing guard lets
            // this Close go through.
            this.Close();
        }

        private void SwipeCardFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The completed handler closes the form; until then the PIN pad is still working.
            if (bwrker != null && bwrker.IsBusy)
                e.Cancel = true;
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
            this.lblMsg = new Label();
            this.lblAmount = new Label();
            this.lblProgress = new Label();
            this.SuspendLayout();
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new Point(12, 9);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new Size(260, 40);
            this.lblMsg.TabIndex = 0;
            // 
            // lblAmount
            // 
            this.lblAmount.AutoSize = true;
            this.lblAmount.Location = new Point(12, 55);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new Size(46, 13);
            this.lblAmount.TabIndex = 1;
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new Point(12, 80);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new Size(203, 13);
            this.lblProgress.TabIndex = 2;
            this.lblProgress.Text = "Please follow instructions on the PIN pad.";
            // 
            // SwipeCardFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 106);
            this.ControlBox = false;
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.lblAmount);
            this.Controls.Add(this.lblMsg);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SwipeCardFrm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Card Entry";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.SwipeCardFrm_FormClosing);
            this.Shown += new EventHandler(this.SwipeCardFrm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
