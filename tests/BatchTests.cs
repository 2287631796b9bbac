/*
 * Tests the payment form's batch and receipt steps against a fresh host session. Each test shows
 * the form through OnForm, which gives Ui.Drive a first handler that runs the chosen step on the
 * PaymentBridgeFrm, followed by the test's own handlers in order. Results are read from the window
 * texts Ui.Drive returns, the console text Host.Printed captures, the TenderEntry table and
 * LastBatchTotals.txt.
 */
using System.IO;
using System.Windows.Forms;
using QSRulesInterface;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class BatchTests
    {
        /// <summary>
        /// Lives beside the add-in's assembly; tests delete or rewrite it first, so each assertion
        /// reads only what that test produced.
        /// </summary>
        static readonly string Totals = Path.Combine(Path.GetDirectoryName(typeof(PaymentBridge).Assembly.Location), "LastBatchTotals.txt");

        static System.Collections.Generic.List<string> OnForm(QSSession qs, System.Action<PaymentBridgeFrm> action, params System.Action<Form>[] handlers)
        {
            // One slot larger than handlers, because index 0 holds the form's own step and the
            // given handlers are copied in after it.
            System.Action<Form>[] all = new System.Action<Form>[handlers.Length + 1];
            all[0] = f => action((PaymentBridgeFrm)f);
            handlers.CopyTo(all, 1);
            return Ui.Drive(() => new PaymentBridgeFrm { qs = qs }.ShowDialog(), all);
        }

        [Fact]
        public void CloseBatch_SettlesMarksTheTendersAndPrintsTheTotals_ThenTheBatchIsEmpty()
        {
            POS.Session session = Host.NewSession();
            QSSession qs = Host.WithPinPad(session);
            PinPadTests.Send(qs, "Sale", 1234);
            // Stands for the sale's saved tender: its last field, 0, must turn to 1 once the batch
            // closes, and 12.34 is the amount the totals line must report.
            session.Query("INSERT INTO TenderEntry (AccountHolder, Amount) VALUES ('100001|Approved|0', 12.34)");
            File.Delete(Totals);

            System.Collections.Generic.List<string> windows = null;
            string printed = Host.Printed(() => windows = OnForm(qs, f => f.CloseBatch(), Ui.Ok, Ui.Yes));

            Assert.Contains("Batch closed successfully", windows[1]);
            Assert.Equal("100001|Approved|1", session.Query("SELECT AccountHolder FROM TenderEntry")[0][0]);
            Assert.Contains("Printer 1", printed);
            Assert.Contains("Credit: 1 for 12.34", printed);
            Assert.Contains("RMS Batch #: 1", File.ReadAllText(Totals));

            // After the first close the same row no longer counts, so a second close reports an
            // empty batch.
            windows = OnForm(qs, f => f.CloseBatch(), Ui.Ok);
            Assert.Contains("Batch is empty", windows[1]);
        }

        [Fact]
        public void PrintPreviousBatch_PrintsTheFile_OrSaysItIsMissingOrEmpty()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            File.Delete(Totals);
            // Three cases run in turn: no file, an empty file, and a file whose text is printed
            // unchanged under the Printer 1 heading, which PrintNormal writes on its own line
            // before the data.
            Assert.Contains("File LastBatchTotals.txt not found", OnForm(qs, f => Ui.Click(f, "btnPrintLastBatch"), Ui.Ok)[1]);

            File.WriteAllText(Totals, "");
            Assert.Contains("File is empty", OnForm(qs, f => Ui.Click(f, "btnPrintLastBatch"), Ui.Ok)[1]);

            File.WriteAllText(Totals, "BATCH CLOSED\nCredit: 1 for 12.34\n");
            string printed = Host.Printed(() => OnForm(qs, f => Ui.Click(f, "btnPrintLastBatch")));
            Assert.Contains("Printer 1" + System.Environment.NewLine + "BATCH CLOSED\nCredit: 1 for 12.34", printed);
        }

        [Fact]
        public void Reprint_PrintsTheLastReceipt()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession());
            PinPadTests.Send(qs, "Sale", 1234);
            System.Collections.Generic.List<string> windows = null;
            string printed = Host.Printed(() => windows = OnForm(qs, f => f.Reprint(), Ui.Ok));
            Assert.Contains("Approved", windows[1]);
            // Replacing ¤ lets the check pass whether the amount is formatted with the invariant
            // culture's currency sign or with a dollar sign.
            Assert.Contains("$12.34", printed.Replace("¤", "$"));
            Assert.Contains("Auth #:", printed);
        }

        [Fact]
        public void CardWork_StopsUnlicensed()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession());
            // Each step is reached by clicking its button, unlike the other tests, which call the
            // form's methods directly, and each must answer with a not-licensed message.
            foreach (string button in new[] { "btnCloseBatch", "btnForcePost", "btnReprint" })
                Assert.Contains("not licensed", OnForm(qs, f => Ui.Click(f, button), Ui.Ok)[1]);
        }

        /// <summary>
        /// Fills the amount dialog that ForcePost opens: the amount text, the debit box, then OK.
        /// </summary>
        static void Amount(Form f, string amount, bool debit)
        {
            Ui.Get<TextBox>(f, "tbAmount").Text = amount;
            Ui.Get<CheckBox>(f, "chkDebit").Checked = debit;
            Ui.Click(f, "btnOK");
        }

        [Fact]
        public void ForcePost_PrintsTwoCopiesForASignature_AndRetriesAfterADecline()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession(), 5000);
            System.Collections.Generic.List<string> windows = null;
            // Handlers run in order: ForcePost on the form, a 12.34 credit in the amount dialog,
            // then OK on the result message, which is windows[2].
            string printed = Host.Printed(() => windows = OnForm(qs, f => f.ForcePost(), f => Amount(f, "12.34", false), Ui.Ok));
            Assert.Contains("Tendered successfully. AUTH #: 100001", windows[2]);
            // Customer and merchant copies, each printed again after the cut for the signature.
            Assert.Equal(4, printed.Split(new[] { "Auth #:" }, System.StringSplitOptions.None).Length - 1);

            // The 60 debit is declined; Yes retries once and No gives up, so two decline messages
            // appear.
            printed = Host.Printed(() => windows = OnForm(qs, f => f.ForcePost(), f => Amount(f, "60", true), Ui.Yes, Ui.No));
            Assert.Contains("Tender Failed: DECLINED\nRetry?", windows[2]);
            Assert.Contains("Tender Failed: DECLINED\nRetry?", windows[3]);
            // Both declined attempts' receipts, once each: a debit card needs no signature.
            Assert.Equal(4, printed.Split(new[] { "Auth #:" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void ForcePost_RefusesAnAmountThatIsNotAboveZero()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession());
            // The dialog stays open after refusing the amount, so the handler closes it itself
            // once the message is answered.
            var windows = OnForm(qs, f => f.ForcePost(), f => { Amount(f, "0", false); Ui.Close(f); }, Ui.Ok);
            Assert.Contains("Amount must be a number greater than 0", windows[2]);
        }

        [Fact]
        public void FailedReceipts_ListsThisRegistersReceipts_AndPrintsTheChosenOne()
        {
            POS.Session session = Host.NewSession();
            QSSession qs = Host.Qs(session);
            // The seeded schema has no DRALEVOFailedTransactions table, so StartPOS's Process runs
            // first so that the insert below finds the table.
            Ui.Drive(() => new StartPOS().Process(session));
            // Two rows belong to register 1, the session's default, and one to register 2, which
            // the list must leave out.
            session.Query("INSERT INTO DRALEVOFailedTransactions (RegisterID, TransactionTime, TenderDescription, ReceiptText, Amount) VALUES (1, '2026-12-01 10:00:00', 'Credit Card', 'OLD RECEIPT\n', 5), (1, '2026-12-02 10:00:00', 'Credit Card', 'NEW RECEIPT\n', 7), (2, '2026-12-03 10:00:00', 'Credit Card', 'OTHER REGISTER\n', 9)");

            int count = 0;
            string printed = Host.Printed(() => OnForm(qs, f => Ui.Click(f, "btnFailedReceipts"), f =>
            {
                ListBox list = Ui.Get<ListBox>(f, "lbReceipts");
                count = list.Items.Count;
                // Index 0 must hold the later of register 1's receipts, so the list is expected to
                // run newest first.
                list.SelectedIndex = 0;
                Ui.Click(f, "btnPrint");
                f.Close();
            }));
            Assert.Equal(2, count);
            Assert.Contains("NEW RECEIPT", printed);
            Assert.DoesNotContain("OLD RECEIPT", printed);
        }
    }
}
