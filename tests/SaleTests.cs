/*
 * Runs the sale hooks against a session with a built transaction. TenderBegin collects Givex card
 * numbers into line comments. TenderEnd charges card tenders and activates or increments Givex
 * cards through the PIN pad. PrintReceipt writes the results to the database and clears session
 * variables, and GivexButton reports balances. Line comments carry the card numbers from one step
 * to the next: TenderBegin writes one number per unit, each followed by a newline, and TenderEnd
 * reads them back. Session variables 1 and 2 hold the customer and merchant receipts, and the
 * Givex session variable holds the Givex receipts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QSRulesInterface;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class SaleTests
    {
        static readonly string NL = Environment.NewLine;

        static POS.Session Sale(POS.Session session, params POS.Entry[] entries)
        {
            // Replaces the session's transaction, so a reused session starts a new sale holding
            // only these entries.
            session.Transaction = session.NewTransaction(new List<POS.Entry>(entries));
            return session;
        }

        static POS.Tender Tender(POS.Session session, string code)
        {
            // Tenders are found by their code; the tests use PB-CR, PB-DB, PB-GC and CASH.
            return session.Transaction.Tenders.All.Find(t => t.Code == code);
        }

        static Action<Form> Card(string number)
        {
            return f =>
            {
                Ui.Get<TextBox>(f, "tbCardNumber").Text = number;
                Ui.Click(f, "btnOK");
            };
        }

        [Fact]
        public void TenderBegin_AsksOneCardPerUnit_AndPrefillsThemNextTime()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 5m, 1), new POS.Entry("GIVEXACT", 25m, 2));
            bool result = false;
            // The GIVEXACT line has quantity 2, so two card prompts appear and each handler fills
            // one.
            var windows = Ui.Drive(() => result = new TenderBegin().Process(session), Card("1001"), Card("1002"));
            Assert.True(result);
            Assert.Equal("GivexNumberFrm: Givex Activate", windows[0]);
            Assert.Equal("1001" + NL + "1002" + NL, session.Transaction.Entries.All[1].Comment);

            string prefill = "";
            // On the second run the line comment prefills each prompt: the first is accepted as it
            // stands with Ui.Ok, and the second shows 1002.
            Ui.Drive(() => new TenderBegin().Process(session), Ui.Ok, f => { prefill = Ui.Get<TextBox>(f, "tbCardNumber").Text; Ui.Click(f, "btnOK"); });
            Assert.Equal("1002", prefill);
        }

        [Fact]
        public void TenderBegin_RefusesARepeatedCard_MoreThanTenCards_AndStopsOnCancel()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("GIVEXINC", 10m, 2));
            // The repeated 1001 raises the message in windows[2], and the same unit is then asked
            // again and takes 1003.
            var windows = Ui.Drive(() => new TenderBegin().Process(session), Card("1001"), Card("1001"), Ui.Ok, Card("1003"));
            Assert.Contains("Cannot activate or increment a Givex card more than once", windows[2]);
            Assert.Equal("1001" + NL + "1003" + NL, session.Transaction.Entries.All[0].Comment);

            bool result = true;
            // A quantity of 11 is refused before any prompt, so the message is the only window.
            windows = Ui.Drive(() => result = new TenderBegin().Process(Sale(session, new POS.Entry("GIVEXACT", 10m, 11))), Ui.Ok);
            Assert.False(result);
            Assert.Contains("Cannot activate more than 10 cards per line", windows[0]);

            result = true;
            // When the prompt is cancelled, Process returns false and the comment already on the
            // line is left unchanged.
            Sale(session, new POS.Entry("GIVEXACT", 10m, 1)).Transaction.Entries.All[0].Comment = "1001" + NL;
            Ui.Drive(() => result = new TenderBegin().Process(session), f => Ui.Click(f, "btnCancel"));
            Assert.False(result);
            Assert.Equal("1001" + NL, session.Transaction.Entries.All[0].Comment);
        }

        [Fact]
        public void TenderEnd_ChargesTheCard_AndPrintReceiptWritesStateAndApproval()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 30m, 1));
            QSSession qs = Host.WithPinPad(session);
            Tender(session, "PB-CR").AmountIn = 30m;
            bool result = false;
            // ChargeTenders is called directly; called this way, the card charge goes ahead
            // without the licence refusal that Process gives.
            Ui.Drive(() => result = new TenderEnd().ChargeTenders(qs));

            Assert.True(result);
            // AccountHolder holds the approval code and the status, separated by vertical bars.
            Assert.Equal("100001|Approved|0", Tender(session, "PB-CR").AccountHolder);
            Assert.Contains("************1111", (string)session[1]);
            Assert.DoesNotContain("Signature", (string)session[1]);
            Assert.Contains("Signature", (string)session[2]);

            session.SaveTransaction();
            // PrintReceipt runs on the saved transaction and splits AccountHolder into the State
            // and approval code columns.
            Assert.True(new PrintReceipt().Process(session));
            object[] row = session.Query("SELECT [State], CreditCardApprovalCode, AccountHolder FROM TenderEntry")[0];
            Assert.Equal(new object[] { "Approved", "100001", "100001|Approved|0" }, row);
        }

        [Fact]
        public void TenderEnd_Declined_StopsAndKeepsTheReceiptForFailedReceipts()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 60m, 1));
            // StartPOS runs first so that the failed transactions table exists when the declined
            // receipt is written.
            Ui.Drive(() => new StartPOS().Process(session));
            QSSession qs = Host.WithPinPad(session, 5000);
            Tender(session, "PB-CR").AmountIn = 60m;
            bool result = true;
            var windows = Ui.Drive(() => result = new TenderEnd().ChargeTenders(qs), Ui.Ok);

            Assert.False(result);
            Assert.Contains("Tender Failed: DECLINED", windows[0]);
            // The declined tender is logged with its register, tender description, amount and
            // receipt text.
            object[] row = session.Query("SELECT RegisterID, TenderDescription, Amount, ReceiptText FROM DRALEVOFailedTransactions")[0];
            Assert.Equal(1, row[0]);
            Assert.Equal("Credit Card", row[1]);
            Assert.Equal(60m, row[2]);
            Assert.Contains("DECLINED", (string)row[3]);
        }

        [Fact]
        public void TenderEnd_PartialApprovalOnTheGiftCard_MovesTheRestToTheChosenTender()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 25m, 1));
            QSSession qs = Host.WithPinPad(session);
            // Activating the gift card with 1000 cents leaves a balance of 10.00, which is less
            // than the 25.00 tender.
            PinPadTests.Send(qs, "Givex Activate", 1000, "5000");
            Tender(session, "PB-GC").AmountIn = 25m;
            bool result = false;
            var windows = Ui.Drive(() => result = new TenderEnd().ChargeTenders(qs), Card("5000"), f =>
            {
                // Index 0 of the tender list picks CASH, as the check below shows.
                Ui.Get<ComboBox>(f, "cbTender").SelectedIndex = 0;
                Ui.Click(f, "btnOK");
            });

            Assert.True(result);
            Assert.Equal("PartialApprovalFrm: Enter Payment Details", windows[1]);
            // The gift tender is cut to the 10.00 that was approved and its AccountHolder keeps
            // the card number, while the other 15.00 moves to CASH.
            Assert.Equal(10m, Tender(session, "PB-GC").AmountIn);
            Assert.Equal("5000", Tender(session, "PB-GC").AccountHolder);
            Assert.Equal(15m, Tender(session, "CASH").AmountIn);
        }

        [Fact]
        public void TenderEnd_ActivatesAndIncrementsEachCardOfTheGivexLines()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("GIVEXACT", 25m, 2), new POS.Entry("GIVEXINC", 10m, 1));
            session.Transaction.Entries.All[0].Comment = "7001" + NL + "7002" + NL;
            session.Transaction.Entries.All[1].Comment = "7001" + NL;
            QSSession qs = Host.WithPinPad(session);
            qs.SetSetting("Givex Session Variable", "3");
            Tender(session, "CASH").AmountIn = 60m;
            bool result = false;
            Ui.Drive(() => result = new TenderEnd().ChargeTenders(qs));

            Assert.True(result);
            // Card 7001 was activated with 25.00 and incremented by 10.00, which gives 3500 cents;
            // card 7002 only got the 2500 from its activation.
            Assert.Equal("3500", PinPadTests.Send(qs, "Givex Balance", 0, "7001").Response.CardBalance);
            Assert.Equal("2500", PinPadTests.Send(qs, "Givex Balance", 0, "7002").Response.CardBalance);
            // One Auth # line per card operation, two activations and one increment, goes into
            // session variable 3, the Givex variable set above.
            Assert.Equal(3, ((string)session[3]).Split(new[] { "Auth #:" }, StringSplitOptions.None).Length - 1);

            // An unknown card can't be incremented.
            session.Transaction.Entries.All.RemoveAt(0);
            // With the activate line removed, the remaining increment line names a card the pad
            // does not know.
            session.Transaction.Entries.All[0].Comment = "7999" + NL;
            var windows = Ui.Drive(() => result = new TenderEnd().ChargeTenders(qs), Ui.Ok);
            Assert.False(result);
            Assert.Contains("Givex Increment Failed: UNKNOWN CARD", windows[0]);
        }

        [Fact]
        public void TenderEnd_CashOnly_NeedsNoLicence_CardWorkDoes()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 5m, 1));
            session[1] = "old receipt";
            Tender(session, "CASH").AmountIn = 5m;
            bool result = false;
            var windows = Ui.Drive(() => result = new TenderEnd().Process(session));
            Assert.True(result);
            // A cash-only sale shows no window and clears the old receipt from session variable 1.
            Assert.Empty(windows);
            Assert.Equal("", session[1]);

            // Adding a debit amount gives the sale card work, and Process then refuses it as not
            // licensed.
            Tender(session, "PB-DB").AmountIn = 5m;
            windows = Ui.Drive(() => result = new TenderEnd().Process(session), Ui.Ok);
            Assert.False(result);
            Assert.Contains("not licensed", windows[0]);
        }

        [Fact]
        public void PrintReceipt_NoMoneyMoved_EmptiesTheSessionVariables_KeepsGivexWithGivexLines()
        {
            POS.Session session = Sale(Host.NewSession(), new POS.Entry("ITEM1", 5m, 1));
            Host.Qs(session).SetSetting("Givex Session Variable", "3");
            session[1] = session[2] = session[3] = "receipt";
            Assert.True(new PrintReceipt().Process(session));
            // With no card money moved, all three variables are emptied, including the Givex one.
            Assert.Equal(new object[] { "", "", "" }, new[] { session[1], session[2], session[3] });

            Sale(session, new POS.Entry("GIVEXACT", 5m, 1));
            session[3] = "receipt";
            Assert.True(new PrintReceipt().Process(session));
            // With a Givex line in the sale, the Givex variable keeps its receipt.
            Assert.Equal("receipt", session[3]);
        }

        [Fact]
        public void GivexButton_ShowsTheBalance_OrTheDecline()
        {
            POS.Session session = Host.NewSession();
            QSSession qs = Host.WithPinPad(session);
            PinPadTests.Send(qs, "Givex Activate", 1500, "8001");
            var windows = Ui.Drive(() => new GivexButton().ShowBalance(qs), Card("8001"), Ui.Ok);
            Assert.Equal("GivexNumberFrm: Givex Balance", windows[0]);
            // The 1500-cent activation shows as 15 in the current culture's currency format.
            Assert.Contains("Card balance: " + 15m.ToString("C"), windows[1]);

            windows = Ui.Drive(() => new GivexButton().ShowBalance(qs), Card("8002"), Ui.Ok);
            Assert.Contains("UNKNOWN CARD", windows[1]);

            // Process checks the licence before it asks for a card.
            windows = Ui.Drive(() => new GivexButton().Process(session), Ui.Ok);
            Assert.Contains("not licensed", windows[0]);
        }
    }
}
