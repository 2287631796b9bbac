/*
 * Runs the back-office screen of a payment add-in that drives a PIN pad through an IngenicoPinpad
 * object: forced card tenders, batch settlement, receipt reprints, printing saved batch totals and
 * clearing open pre-auth orders. Every action except the settings buttons reads the session in qs,
 * which must be set before the form is used. Settlement and reprint build a fresh pad object in
 * the ipp field, then run the pad command on a BackgroundWorker whose completed handler reads ipp
 * and sErrorMessage back on the UI thread. All printing goes through PrintText, which sends text
 * either to an OPOS printer directly or to the Windows spooler. The spooler path uses
 * PrinterOutput, PrinterString, printFont and iMargin, which PrintWin, pd_PrintPage and
 * NextPrinterLine share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    public partial class PaymentBridgeFrm : Form
    {
        /// <summary>
        /// Session supplied by the caller; every button handler except Close dereferences it, so it
        /// must be assigned before the form is shown.
        /// </summary>
        public QSSession qs;
        /// <summary>
        /// Stays null until the first settlement or reprint; FormClosing uses it to block closing
        /// while a pad command is running.
        /// </summary>
        BackgroundWorker bwrker = null;
        /// <summary>
        /// Filled through the out parameter of SendCommand on the worker thread and read only after
        /// the worker completes.
        /// </summary>
        string sErrorMessage = "";

        /// <summary>
        /// Replaced by each ForcePost, CloseBatch and Reprint call; the worker and completion
        /// handlers read whichever instance was set last.
        /// </summary>
        private IngenicoPinpad ipp;
        /// <summary>
        /// Number of spaces put before each printed line, read from the register settings by
        /// PrintWin.
        /// </summary>
        private int iMargin;
        /// <summary>
        /// Once PrintWin switches this to the regular style, nothing here sets it back to bold, so
        /// later prints from this form stay regular.
        /// </summary>
        Font printFont = new Font("Courier New", 8, FontStyle.Bold);
        /// <summary>
        /// Unprinted remainder of the current spooler job; NextPrinterLine consumes it and
        /// pd_PrintPage resets it to null when the job ends.
        /// </summary>
        string PrinterString;
        /// <summary>
        /// Text queued by PrintText for the next spooler job; pd_PrintPage copies it into
        /// PrinterString at the start of a job.
        /// </summary>
        string PrinterOutput;

        public PaymentBridgeFrm()
        {
            InitializeComponent();
        }

        private void PaymentBridgeFrm_Load(object sender, EventArgs e)
        {
            // The Givex settings button is enabled only when a Givex.txt file sits in the same
            // folder as this assembly.
            bool isGivex = File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Givex.txt");
            btnGivexCfg.Enabled = isGivex;
            Icon = Properties.Resources.tsys;
            // With the pre-auth button hidden, the three buttons of the second row are widened to
            // 120 and moved to x = 13, 154 and 295, the same columns as the first row.
            btnClearPreAuth.Visible = false;

            btnCloseBatch.Size = new System.Drawing.Size(120, 38);
            btnPrintLastBatch.Size = new System.Drawing.Size(120, 38);
            btnPrintLastBatch.Location = new System.Drawing.Point(154, 54);
            btnForcePost.Size = new System.Drawing.Size(120, 38);
            btnForcePost.Location = new System.Drawing.Point(295, 54);

            // Replaces the designer placeholder text with the running assembly's version.
            lblVersion.Text = this.GetType().Assembly.GetName().Version.ToString();
        }

        private void btnForcePost_Click(object sender, EventArgs e)
        {
            // Licence gate; the internal ForcePost can also be called directly, which skips this
            // check.
            if (!qs.Licensed())
            {
                MessageBox.Show("The Payment Add-in is not licensed. Add-in must be licensed prior to use.", PaymentBridge.AddinName);
                return;
            }
            ForcePost();
        }

        /// <summary>
        /// The work behind the licence check.
        /// </summary>
        internal void ForcePost()
        {
            // The setting is compared case-insensitively, so "True" or "TRUE" also require an
            // admin cashier; any other value lets every cashier through.
            if (qs.GetSetting("Admin Required").ToLower() == "true")
            {
                if (!qs.Cashier.IsAdmin)
                {
                    MessageBox.Show("Administrative rights are required.", PaymentBridge.AddinName);
                    return;
                }
            }

            // Get amount, confirm, then ForcePost
            ForcePostFrm fp = new ForcePostFrm();
            // Anything other than OK from the amount dialog ends the force post with no pad
            // contact.
            if (fp.ShowDialog() != DialogResult.OK)
                return;

            decimal dAmount = fp.dAmount;
            bool bDebit = fp.bDebit;

            string PrinterOutput1 = "";
            string PrinterOutput2 = "";
            // Starts as the default result so the retry prompt can still be built if the first
            // pass fails before a response exists.
            IPPResult r = default(IPPResult);
            // Each pass builds a new pad object; the loop leaves on pad failure, a cancelled card
            // dialog or approval, and otherwise repeats while the cashier answers Yes to the retry
            // prompt.
            do
            {
                ipp = new IngenicoPinpad(qs);

                // Stops at once when the pad object reports FAIL or its XML settings cannot be
                // read.
                if (ipp.Response.TransactionStatus == "FAIL" || !ipp.ReadXML())
                    break;

                List<DataPacket> lPackets = new List<DataPacket>();
                // The amount is sent in cents with no decimals: 12.34 becomes 1234.00 and is
                // formatted as "1234".
                lPackets.Add(new DataPacket("ECR Transaction Amount", (dAmount * 100).ToString("F0")));
                lPackets.Add(new DataPacket("ECR Clerk ID", qs.Cashier.CashierID.ToString()));

                // Prompt
                SwipeCardFrm swipePage = new SwipeCardFrm();
                swipePage.lPackets = lPackets;
                swipePage.ipp = ipp;
                swipePage.dAmount = dAmount;
                swipePage.bCredit = !bDebit;
                swipePage.sTitle = "Card Entry - Tender";
                if (bDebit)
                    swipePage.sCardType = "Debit Card";
                else
                    swipePage.sCardType = "Credit Card";
                swipePage.sMsg = "Tendering " + swipePage.sCardType + "\nPlease wait for authorization.";
                // The transaction code is looked up on the pad object by the name "Force" rather
                // than hard-coded here.
                swipePage.sTransactionType = ipp.CodeOf("TransactionType", "Force");

                // A cancelled card dialog leaves the loop without the retry prompt.
                if (swipePage.ShowDialog() != DialogResult.OK)
                    break;

                r = swipePage.ipp.Response;
                // Receipt text is collected only when the pad response asks the register to print.
                bool bShowReceipt = swipePage.ipp.Response.ECRPrintReceipt;

                string s1 = "";
                string s2 = "";
                if (bShowReceipt)
                {
                    s1 = swipePage.ipp.AppendReceipt(1, false);
                    s2 = swipePage.ipp.AppendReceipt(2, false);

                    // Receipts are appended rather than replaced, so text from declined attempts
                    // that produced a receipt is printed along with the final one.
                    PrinterOutput1 += Environment.NewLine + s1;
                    PrinterOutput2 += Environment.NewLine + s2;

                    // For signature CVMs the escape sequence and a second copy of the same receipt
                    // are appended, so the printout holds two copies.
                    if (r.CVM == "Signature Required" || r.CVM == "PIN & Signature")
                    {
                        PrinterOutput1 += Environment.NewLine + ((char)27) + "|95f" + "P" + s1;
                        PrinterOutput2 += Environment.NewLine + ((char)27) + "|95f" + "P" + s2;
                    }
                }

                // Only an "Approved" status ends the loop with a success message; any other status
                // falls through to the retry prompt.
                if (r.TransactionStatus == "Approved")
                {
                    MessageBox.Show("Tendered successfully. AUTH #: " + r.AuthNum, PaymentBridge.AddinName);
                    break;
                }
            } while (MessageBox.Show("Tender Failed: " + r.HostResponseText + "\nRetry?", PaymentBridge.AddinName, MessageBoxButtons.YesNo) == DialogResult.Yes);

            // Nothing is printed when the pad never asked for a receipt.
            if (PrinterOutput1 == "") 
                return;

            // Print the receipt
            PrintText(PrinterOutput1, PrinterOutput1);
            PrintText(PrinterOutput2, PrinterOutput2);
        }

        /// <summary>
        /// Prints PrinterOutput on the spooler using the printer name configured for register
        /// printer 1 or 2; PrinterNum selects which name, margin and bold settings are read.
        /// </summary>
        private void PrintWin(int PrinterNum)
        {
            // Set printer from config
            string sPrinter = "";
            // The printer for this register
            if (PrinterNum == 2)
                sPrinter = qs.Register.Printer2.PrinterName;
            else
                sPrinter = qs.Register.Printer1.PrinterName;

            // 1.3.3 - left margin config setting
            string sMargin = qs.GetRSetting("Printer Left Margin (" + PrinterNum.ToString() + ")");
            // A missing or non-numeric margin setting falls back to zero spaces.
            try
            {
                iMargin = Convert.ToInt32(sMargin);
            }
            catch { iMargin = 0; }

            // Receipt printer can't print bold
            if (qs.GetRSetting("Bold Printer Text (" + PrinterNum.ToString() + ")") == "false")
                printFont = new Font("Courier New", 8, FontStyle.Regular);

            // All four page margins are zeroed, so pd_PrintPage's MarginBounds start at the page
            // edge and the left offset comes only from iMargin spaces.
            PrintDocument pdoc = new PrintDocument();
            // 1.3.3 - these margins interfere with LF/CR and feed a page each print at some printers
            pdoc.DefaultPageSettings.Margins.Left = 0;
            pdoc.DefaultPageSettings.Margins.Right = 0;
            pdoc.DefaultPageSettings.Margins.Top = 0;
            pdoc.DefaultPageSettings.Margins.Bottom = 0;

            // With no configured name the PrintDocument keeps its default printer.
            if (sPrinter != "")
                pdoc.PrinterSettings.PrinterName = sPrinter;
            // Print blocks while pd_PrintPage is called once per page until it reports no more
            // pages.
            pdoc.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            pdoc.Print();
        }

        private void btnCloseBatch_Click(object sender, EventArgs e)
        {
            if (!qs.Licensed())
            {
                MessageBox.Show("The Payment Add-in is not licensed. Add-in must be licensed prior to use.", PaymentBridge.AddinName);
                return;
            }
            CloseBatch();
        }

        /// <summary>
        /// The work behind the licence check.
        /// </summary>
        internal void CloseBatch()
        {
            // The wait cursor and the white instruction panel stay up until SettlementDone or an
            // early return restores them.
            Cursor.Current = Cursors.WaitCursor;
            panel1.Visible = true;
            this.Refresh();

            // Get ipp settings
            int iIppTimeout = 300;
            // Timeout order: "Timeout Extended" if it parses; otherwise "Timeout" (120 if
            // unparsable) raised to at least 300, so "90" gives 300 and "400" gives 400.
            try
            {
                iIppTimeout = Convert.ToInt32(qs.GetSetting("Timeout Extended"));
            }
            catch
            {
                int i1 = 120;
                try
                {
                    i1 = Convert.ToInt32(qs.GetSetting("Timeout"));
                }
                catch
                {
                    i1 = 120;
                }
                iIppTimeout = Math.Max(i1, 300);
            }

            // The pad object gets the longer timeout because settlement can take more time than a
            // single tender.
            ipp = new IngenicoPinpad(qs, iIppTimeout);

            // Both early exits undo the wait cursor and panel themselves because no worker has
            // been started yet.
            if (ipp.Response.TransactionStatus == "FAIL")
            {
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }

            if (!ipp.ReadXML())
            {
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }
            
            // Fix the fucking label
            label1.Text += Environment.NewLine;

            // Do settlement
            bwrker = new BackgroundWorker();
            // Each run creates a new worker; the argument "Settlement" reaches Process as
            // e.Argument and picks the transaction code.
            this.bwrker.DoWork += new DoWorkEventHandler(Process);
            this.bwrker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SettlementDone);
            this.bwrker.ProgressChanged += new ProgressChangedEventHandler(ProcessProgress);
            this.bwrker.WorkerReportsProgress = true;
            // Returns at once; the outcome is handled in SettlementDone on the UI thread.
            this.bwrker.RunWorkerAsync("Settlement");
        }

        /// <summary>
        /// Runs on the worker thread and must not touch controls. The error text is handed over
        /// through a field, which the completed handler reads on the UI thread.
        /// </summary>
        private void Process(object sender, DoWorkEventArgs e)
        {
            // The worker is handed to SendCommand, and each progress report it raises runs
            // ProcessProgress on the UI thread.
            e.Result = ipp.SendCommand(ipp.CodeOf("TransactionType", (string)e.Argument),
                new List<DataPacket>(), out sErrorMessage, bwrker);
        }

        private void SettlementDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // A false result means the command itself failed; the pad's own error text is shown
            // when SendCommand supplied one.
            if (!(bool)e.Result)
            {
                if (sErrorMessage != "")
                    MessageBox.Show("An error occurred: " + sErrorMessage, PaymentBridge.AddinName);
                else
                    MessageBox.Show("An error occurred communicating with the PIN Pad.", PaymentBridge.AddinName);
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }
            // Only "Approved" counts as a closed batch; "Batch Empty" gets its own message and any
            // other status shows the host response text.
            if (ipp.Response.TransactionStatus == "Approved")
            {
                MessageBox.Show("Batch closed successfully", PaymentBridge.AddinName);
                // Fix incorrectly closed pre-auth records
                qs.SQLCommand = "UPDATE TenderEntry SET AccountHolder = SUBSTRING(AccountHolder, 1, LEN(AccountHolder) - 1) + '1' WHERE RIGHT(AccountHolder, 2) = '|0' ";
                // The command set just above rewrites every AccountHolder ending in "|0" so that
                // its last character becomes 1, for example "ABC|0" becomes "ABC|1".
                qs.ExecSQLQuery();
                // Print totals
                if (MessageBox.Show("Do you wish to print batch close confirmation?", PaymentBridge.AddinName,
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                    PrintTotals(ipp.Response);
            }
            else if (ipp.Response.TransactionStatus == "Batch Empty")
                MessageBox.Show("Batch is empty ", PaymentBridge.AddinName);
            else
                MessageBox.Show("There was an error closing the batch: " + ipp.Response.HostResponseText, PaymentBridge.AddinName);
            Cursor.Current = Cursors.Default;
            panel1.Visible = false;
            this.Refresh();
        }

        /// <summary>
        /// Adds one dot per progress report under the line break added before the worker started;
        /// nothing here clears the dots, so they build up across runs.
        /// </summary>
        private void ProcessProgress(object sender, ProgressChangedEventArgs e)
        {
            label1.Text += ".";
        }

        /// <summary>
        /// Builds the batch close report from the store header, the host response and the pad's
        /// batch totals, saves it for btnPrintLastBatch and then prints it.
        /// </summary>
        private void PrintTotals(IPPResult resp)
        {
            // store header
            string sStoreAddress = qs.Configuration.storeAddress;
            // Optional address, country, zip, phone, fax and email lines are added only when the
            // configuration value is non-empty.
            if (qs.Configuration.storeAddress2 != "")
                sStoreAddress += Environment.NewLine + qs.Configuration.storeAddress2;
            string sHeader = qs.Configuration.storeName + Environment.NewLine +
                sStoreAddress + Environment.NewLine +
                qs.Configuration.storeCity + ", " + qs.Configuration.storeState + Environment.NewLine;
            if (qs.Configuration.storeCountry != "")
                sHeader += qs.Configuration.storeCountry + Environment.NewLine;
            if (qs.Configuration.storeZip != "")
                sHeader += qs.Configuration.storeZip + Environment.NewLine;
            if (qs.Configuration.storePhone != "")
                sHeader += "Telephone #: " + qs.Configuration.storePhone + Environment.NewLine;
            if (qs.Configuration.storeFax != "")
                sHeader += "Fax #: " + qs.Configuration.storeFax + Environment.NewLine;
            if (qs.Configuration.storeEmail != "")
                sHeader += "Email Address: " + qs.Configuration.storeEmail + Environment.NewLine;
            
            sHeader += "Register #: " + qs.Register.Number.ToString() + Environment.NewLine;
            sHeader += "Cashier #: " + qs.Cashier.Number + Environment.NewLine;
            sHeader += "RMS Batch #: " + qs.Register.Batch.BatchNumber.ToString() + "\r\n" + "\r\n";   // fixed on 1.0.4

            // The same text is both saved to disk and printed.
            string strPrint = sHeader;   // Added to print Store Header on batch summary

            strPrint += resp.HostResponseText + Environment.NewLine;

            // The trailing underscore line keeps the report followed by printed content.
            strPrint += resp.BatchTotals;
            strPrint += "\r\n" + "_" + "\r\n";   // Fixed a cutting issues at some printer

            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            // Save the totals window
            StreamWriter sw = null;
            // The file is overwritten each time; a write failure is swallowed and printing still
            // goes ahead.
            try
            {
                sw = new StreamWriter(filePath + "\\LastBatchTotals.txt", false);
                sw.Write(strPrint);
                sw.Close();
            }
            catch
            {
                if (sw != null)
                    sw.Close();
            }

            // Print the report
            PrintText(strPrint, strPrint);
        }

        /// <summary>
        /// Handles one page of a spooler job: draws lines from PrinterString until the page is full
        /// or the text runs out.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            float yPos = 0;
            int count = 0;
            float leftMargin = ev.MarginBounds.Left;
            float topMargin = ev.MarginBounds.Top;
            string line = null;

            // Lines that fit per page are the margin height divided by the font's line height; a
            // height of 1100 with a line height of 12.5 gives 88 lines.
            linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);

            // A null PrinterString marks the start of a new job, which is loaded from
            // PrinterOutput.
            if (PrinterString == null)
                PrinterString = PrinterOutput;

            // Print each line of the file.
            while ((count < linesPerPage) && ((line = NextPrinterLine()) != null))
            {
                // Each line is drawn one line height lower than the previous, with iMargin spaces
                // in front of it.
                yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));
                ev.Graphics.DrawString("".PadLeft(iMargin, ' ') + line, printFont, Brushes.Black,
                   leftMargin, yPos, new StringFormat());
                count++;
            }

            // The condition checks the page limit first, so when the page fills, line still holds
            // the last drawn line and another page is requested.
            if (line != null)
                ev.HasMorePages = true;
            else
            {
                ev.HasMorePages = false;
                // Clearing the remainder lets the next job reload from PrinterOutput.
                PrinterString = null;
            }
        }
        /// <summary>
        /// Returns the text up to the next "\n" and removes it and the "\n" from PrinterString;
        /// "a\nb\n" yields "a", then "b", then null.
        /// </summary>
        private string NextPrinterLine()
        {
            string sRet;
            // Only newline-terminated lines are returned; a tail with no "\n" yields null and is
            // never drawn, and lines split from "\r\n" keep their '\r'.
            int iNewLine = PrinterString.IndexOf("\n");
            if (iNewLine == -1)
                return null;
            else if (iNewLine == 0)
                sRet = "";
            else
                sRet = PrinterString.Substring(0, iNewLine);
            // Take the rest out
            PrinterString = PrinterString.Substring(iNewLine+1);
            return sRet;
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            // Same admin rule as ForcePost: only enforced when "Admin Required" is set to true.
            if (qs.GetSetting("Admin Required").ToLower() == "true")
            {
                if (!qs.Cashier.IsAdmin)
                {
                    MessageBox.Show("Administrative rights are required.", PaymentBridge.AddinName);
                    return;
                }
            }
            LicensingFrm lfrm = new LicensingFrm();
            lfrm.qs = qs;
            lfrm.ShowDialog();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnConfig_Click(object sender, EventArgs e)
        {
            // Pin pad settings and failed receipts open with no licence or admin check.
            ConfigFrm cfrm = new ConfigFrm();
            cfrm.qs = qs;
            cfrm.ShowDialog();
        }

        private void btnFailedReceipts_Click(object sender, EventArgs e)
        {
            FailedReceiptsFrm ffrm = new FailedReceiptsFrm();
            ffrm.qs = qs;
            ffrm.ShowDialog();
        }

        private void btnPrintLastBatch_Click(object sender, EventArgs e)
        {
            // Reads back the report that PrintTotals saved next to this assembly.
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            // A missing file is reported and nothing is printed.
            if (!File.Exists(filePath + "\\LastBatchTotals.txt"))
            {
                MessageBox.Show("No totals to print. File LastBatchTotals.txt not found.", PaymentBridge.AddinName);
                return;
            }

            StreamReader sr;
            try
            {
                sr = new StreamReader(filePath + "\\LastBatchTotals.txt");
            } 
            catch (Exception x)
            {
                MessageBox.Show("There was an error reading the file: " + x.Message, PaymentBridge.AddinName);
                return;
            }

            // The reader is closed right after reading the whole file.
            string strPrint = sr.ReadToEnd();
            sr.Close();
            // An empty file is reported instead of sending a blank job to the printer.
            if (String.IsNullOrEmpty(strPrint))
                MessageBox.Show("File is empty. ", PaymentBridge.AddinName);
            else
                PrintText(strPrint, strPrint);
        }

        /// <summary>
        /// Cancels closing while a settlement or reprint worker is still busy, because its
        /// completed handler still updates this form's controls.
        /// </summary>
        private void PaymentBridgeFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bwrker == null)
                return;
            if (bwrker.IsBusy)
                e.Cancel = true;
        }

        private void btnGivexCfg_Click(object sender, EventArgs e)
        {
            // Givex settings always require an admin cashier, whatever the "Admin Required"
            // setting says.
            if (!qs.Cashier.IsAdmin)
            {
                MessageBox.Show("Administrative rights are required.", PaymentBridge.AddinName);
                return;
            }
            GivexSettingsFrm givexSettings = new GivexSettingsFrm();
            givexSettings.qs = qs;
            givexSettings.ShowDialog();
        }

        private void btnReprint_Click(object sender, EventArgs e)
        {
            if (!qs.Licensed())
            {
                MessageBox.Show("The Payment Add-in is not licensed. Add-in must be licensed prior to use.", PaymentBridge.AddinName);
                return;
            }
            Reprint();
        }

        /// <summary>
        /// The work behind the licence check.
        /// </summary>
        internal void Reprint()
        {
            // Get last receipt command
            Cursor.Current = Cursors.WaitCursor;
            // Mirrors CloseBatch but uses the pad's default timeout and sends the "Reprint
            // Receipt" transaction.
            panel1.Visible = true;
            this.Refresh();

            ipp = new IngenicoPinpad(qs);

            if (ipp.Response.TransactionStatus == "FAIL")
            {
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }

            // Both early exits restore the cursor and hide the panel because no worker is running
            // yet.
            if (!ipp.ReadXML())
            {
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }
            
            // Fix the fucking label
            label1.Text += Environment.NewLine;

            // Do Reprint
            bwrker = new BackgroundWorker();
            this.bwrker.DoWork += new DoWorkEventHandler(Process);
            this.bwrker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ReprintDone);
            this.bwrker.ProgressChanged += new ProgressChangedEventHandler(ProcessProgress);
            this.bwrker.WorkerReportsProgress = true;
            // The argument picks the transaction code in Process; ReprintDone handles the outcome.
            this.bwrker.RunWorkerAsync("Reprint Receipt");
        }

        private void ReprintDone(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!(bool)e.Result)
            {
                if (sErrorMessage != "")
                    MessageBox.Show("An error occurred: " + sErrorMessage, PaymentBridge.AddinName);
                else
                    MessageBox.Show("An error occurred communicating with the PIN Pad.", PaymentBridge.AddinName);
                Cursor.Current = Cursors.Default;
                panel1.Visible = false;
                return;
            }
            // Shows whatever status the pad returned, or "Success?" when the status is empty.
            if(!String.IsNullOrEmpty(ipp.Response.TransactionStatus))
                MessageBox.Show(ipp.Response.TransactionStatus, PaymentBridge.AddinName);
            else
                MessageBox.Show("Success?", PaymentBridge.AddinName);
            // Both receipt copies are built and printed whatever the status was; PrintText prints
            // only the copy that matches the printer it picks.
            PrintText(ipp.AppendReceipt(1, false), ipp.AppendReceipt(2, false));
            Cursor.Current = Cursors.Default;
            panel1.Visible = false;
            this.Refresh();
        }

        private void PrintText(string sText1, string sText2)
        {
            // Printer 1 is used when enabled, else printer 2, else the cashier chooses one; sText1
            // goes to printer 1 and sText2 to printer 2.
            if (qs.Register.Printer1.IsEnabled)
            {
                // OPOS printers get the text directly, claimed for the duration of the print and
                // released after it.
                if (qs.Register.Printer1.IsOPOS)
                {
                    // Send to OPOS Printer device
                    qs.Register.Printer1.Claim();
                    // A newline and the escape sequence are appended after the text.
                    qs.Register.Printer1.Print(QSRulesInterface.PrinterStation.Receipt, sText1 + Environment.NewLine + ((char)27) + "|95f" + "P");
                    qs.Register.Printer1.Release();
                }
                else
                {
                    // Print in StreamReader Reprint Mode
                    PrinterOutput = sText1;
                    // Non-OPOS printers print through the spooler; PrinterOutput must be set
                    // before PrintWin because pd_PrintPage reads it.
                    PrintWin(1);
                }
            }
            else if (qs.Register.Printer2.IsEnabled)
            {
                // Printer 2 is used only when printer 1 is disabled.
                if (qs.Register.Printer2.IsOPOS)
                {
                    // Send to OPOS Printer device
                    qs.Register.Printer2.Claim();
                    qs.Register.Printer2.Print(QSRulesInterface.PrinterStation.Receipt, sText2 + Environment.NewLine + ((char)27) + "|95f" + "P");
                    qs.Register.Printer2.Release();
                }
                else
                {
                    // Print in StreamReader Reprint Mode
                    PrinterOutput = sText2;
                    PrintWin(2);
                }
            }
            else
            {
                // With neither printer enabled the cashier picks one; cancelling the dialog, or a
                // number other than 1 or 2, prints nothing.
                PrinterSelection ps = new PrinterSelection();
                ps.qs = qs;
                if (ps.ShowDialog() == DialogResult.OK)
                {
                    if (ps.PrinterNumber == 1)
                    {
                        if (qs.Register.Printer1.IsOPOS)
                        {
                            // Send to OPOS Printer device
                            qs.Register.Printer1.Claim();
                            // In this branch the escape sequence follows the text directly, with
                            // no newline in between.
                            qs.Register.Printer1.Print(QSRulesInterface.PrinterStation.Receipt, sText1 + ((char)27) + "|95f" + "P");
                            qs.Register.Printer1.Release();
                        }
                        else
                        {
                            // Print in StreamReader Reprint Mode
                            PrinterOutput = sText1;
                            PrintWin(1);
                        }
                    }
                    else if (ps.PrinterNumber == 2)
                    {
                        if (qs.Register.Printer2.IsOPOS)
                        {
                            // Send to OPOS Printer device
                            qs.Register.Printer2.Claim();
                            qs.Register.Printer2.Print(QSRulesInterface.PrinterStation.Receipt, sText2 + ((char)27) + "|95f" + "P");
                            qs.Register.Printer2.Release();
                        }
                        else
                        {
                            // Print in StreamReader Reprint Mode
                            PrinterOutput = sText2;
                            PrintWin(2);
                        }
                    }
                }

            }
        }

        private void btnClearPreAuth_Click(object sender, EventArgs e)
        {
            // Runs only after the cashier confirms; the button is hidden in Load.
            if (MessageBox.Show("Are you sure you want to clear out all pre-auth work orders from today?", PaymentBridge.AddinName,
                MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            // delete any pre auth ref
            try
            {
                // Deletes open orders of type 2 whose reference starts with "Pre-Auth Approved"
                // and whose Time has today's year, month and day on the database server's clock,
                // then deletes OrderEntry rows whose order no longer exists.
                qs.SQLCommand = "DELETE FROM [Order] WHERE ReferenceNumber LIKE 'Pre-Auth Approved%' AND [Type] = 2 AND Closed = 0 " +
                    @"
                    AND YEAR([Time]) = YEAR(GETDATE()) AND MONTH([Time]) = MONTH(GETDATE()) AND DAY([Time]) = DAY(GETDATE()) 
                    DELETE FROM OrderEntry WHERE OrderID NOT IN (SELECT ID FROM [Order])";
                qs.ExecSQLQuery();
                MessageBox.Show("Pre-auth work orders cleared.", PaymentBridge.AddinName);
            }
            catch (Exception x)
            {
                MessageBox.Show("There was an error: " + x.Message, PaymentBridge.AddinName);
            }

        }

    }
}
