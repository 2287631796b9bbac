/*
 * Runs when tendering ends. It resets the receipt session variables, checks the licence only when
 * there is card work, and then charges each used PIN-pad tender in order. After that it activates,
 * increments or returns the gift cards listed on the sale's GIVEXACT and GIVEXINC lines. Every
 * card operation builds a fresh IngenicoPinpad, reads its XML, and runs the command through Swipe,
 * which shows SwipeCardFrm. The first failure at any step shows a message and returns false,
 * leaving later tenders and cards untouched. The qs field is shared by all the methods and must be
 * set by Process or ChargeTenders first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    /// <summary>
    /// COM-visible add-in hook run when tendering ends: charges the card tenders on the PIN pad
    /// and activates the gift cards of GIVEXACT and GIVEXINC lines. Returning false stops the
    /// tender step.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RMSPaymentAddin.TenderEnd")]
    public class TenderEnd
    {
        public static string AddinName = "RMS Payment Addin";
        /// <summary>
        /// Set in Process or ChargeTenders. VariableNumber, HasCardWork, Swipe and ActivateCards
        /// all read it, so none of them may run before it is set.
        /// </summary>
        private QSSession qs;

        public bool Process(object session)
        {
            try
            {
                qs = new QSSession(session, "RMSPaymentAddinSettings");

                // Receipts of this tendering are appended to these again as they are approved.
                qs.SetVariable(VariableNumber("Session Variable 1", 1), "");
                qs.SetVariable(VariableNumber("Session Variable 2", 2), "");
                // The gift-card variable defaults to 0, and ActivateCards appends no receipts
                // while its number is 0.
                qs.SetVariable(VariableNumber("Givex Session Variable", 0), "");

                // A sale without card work is never stopped by the licence.
                if (HasCardWork() && !qs.Licensed())
                {
                    MessageBox.Show("The Payment Add-in is not licensed. Add-in must be licensed prior to use.", AddinName);
                    // Returning false here stops tendering before any card is charged.
                    return false;
                }

                return ChargeTenders(qs);
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error (TenderEnd): " + ex.Message, AddinName);
                // Any exception, including one from the PIN pad or a dialog, ends in false instead
                // of reaching the caller.
                return false;
            }
        }

        private int VariableNumber(string sSetting, int iDefault)
        {
            try
            {
                // A non-numeric setting such as "abc" makes Convert throw, and the default is
                // returned instead. For Session Variable 2 that default is 2.
                return Convert.ToInt32(qs.GetSetting(sSetting));
            }
            catch
            {
                return iDefault;
            }
        }

        private static bool IsGivexLine(QSTransactionEntry entry)
        {
            // The lookup code is compared after ToUpper, so case does not matter. Any other code
            // is not a gift-card line.
            return entry.Item.ItemLookupCode.ToUpper() == "GIVEXACT" || entry.Item.ItemLookupCode.ToUpper() == "GIVEXINC";
        }

        private bool HasCardWork()
        {
            QSTenders tenders = qs.Transaction.Tenders;
            for (int idx = 0; idx < tenders.Count; idx++)
            {
                // Uses the same tender filter as ChargeTenders, so the licence is checked whenever
                // a tender would be charged or a gift-card line exists.
                QSTender tender = tenders.GetEntry(idx + 1);
                if (tender.Used && IngenicoPinpad.IsPaymentBridgeCode(tender.Code.ToUpper()))
                    return true;
            }
            foreach (QSTransactionEntry entry in qs.Transaction.TransEntries)
                if (IsGivexLine(entry))
                    return true;
            return false;
        }

        /// <summary>
        /// Charges each used card tender in order, then activates or increments the gift cards of
        /// the sale's GIVEXACT and GIVEXINC lines.
        /// </summary>
        internal bool ChargeTenders(QSSession session)
        {
            // Replaces the field so that the helper methods use the session passed in, even when
            // this is called without going through Process.
            qs = session;
            QSTenders tenders = qs.Transaction.Tenders;
            for (int idx = 0; idx < tenders.Count; idx++)
            {
                // Tenders are indexed from 1.
                QSTender tender = tenders.GetEntry(idx + 1);
                string code = tender.Code.ToUpper();
                if (!tender.Used || !IngenicoPinpad.IsPaymentBridgeCode(code))
                    continue;

                // Money going out of the register is a return to the card.
                bool bReturn = tender.AmountIn == 0;
                // For example, AmountIn 0 and AmountOut 20.00 gives a Return of 20.00. Any nonzero
                // AmountIn is a Sale of AmountIn.
                decimal dAmount = bReturn ? tender.AmountOut : tender.AmountIn;
                string sType = bReturn ? "Return" : "Sale";
                // Only PB-DB counts as debit. Every other bridge code goes to Swipe with bCredit
                // true.
                string sCardType = code == "PB-DB" ? "Debit Card" : "Credit Card";

                IngenicoPinpad ipp = new IngenicoPinpad(qs);
                // A FAIL status on the new pad object, or a failed ReadXML, stops the whole tender
                // step before anything is sent.
                if (ipp.Response.TransactionStatus == "FAIL" || !ipp.ReadXML())
                    return false;

                List<DataPacket> lPackets = new List<DataPacket>();
                if (code == "PB-GC")
                {
                    GivexNumberFrm givexNumberFrm = new GivexNumberFrm();
                    givexNumberFrm.sTitle = "Givex Redeem";
                    givexNumberFrm.sAmount = dAmount.ToString("C");
                    // Cancelling the card-number dialog abandons this tender and every one after
                    // it.
                    if (givexNumberFrm.ShowDialog() != DialogResult.OK)
                        return false;
                    lPackets.Add(new DataPacket("Card Number", givexNumberFrm.sCardNumber));
                    // The title set above, possibly changed by the dialog, becomes the transaction
                    // type passed to Swipe.
                    sType = givexNumberFrm.sTitle;
                    sCardType = "Gift Card";
                }

                bool bSent = Swipe(ipp, lPackets, dAmount, code != "PB-DB", sCardType, sType);
                IPPResult r = ipp.Response;

                if (bSent && (r.TransactionStatus == "Approved" || r.TransactionStatus == "Partially Approved"))
                {
                    if (r.TransactionStatus == "Partially Approved")
                    {
                        // TransactionAmount is in cents. For example, "1500" on a 20.00 tender
                        // gives dApproved 15.00 and a remaining balance of 5.00.
                        decimal dApproved = Convert.ToDecimal(r.TransactionAmount) / 100;
                        PartialApprovalFrm partialFrm = new PartialApprovalFrm();
                        partialFrm.qs = qs;
                        partialFrm.dApprovedAmount = dApproved;
                        partialFrm.dRemainingBalance = dAmount - dApproved;
                        if (partialFrm.ShowDialog() != DialogResult.OK)
                            return false;

                        // The card tender is cut to the approved amount, and the shortfall is
                        // added to the first tender whose code equals the one chosen in the
                        // dialog. In the example above, that tender grows by 5.00. If no code
                        // matches, the shortfall is added to no tender.
                        tender.AmountIn = dApproved;
                        for (int j = 0; j < tenders.Count; j++)
                        {
                            QSTender other = tenders.GetEntry(j + 1);
                            if (other.Code == partialFrm.sTenderType)
                            {
                                other.AmountIn = other.AmountIn + dAmount - dApproved;
                                break;
                            }
                        }
                    }

                    // PrintReceipt writes the approval code and state from this once the sale is
                    // saved, and Close Batch turns the last "0" into "1".
                    tender.AccountHolder = code == "PB-GC" ? r.AccountNumber : r.AuthNum + "|" + r.TransactionStatus + "|0";
                    if (r.ECRPrintReceipt)
                    {
                        // Receipts 1 and 2 are appended with true only when the response sets
                        // ECRPrintReceipt.
                        ipp.AppendReceipt(1, true);
                        ipp.AppendReceipt(2, true);
                    }
                }
                else
                {
                    MessageBox.Show("Tender Failed: " + r.HostResponseText, AddinName);
                    if (r.ECRPrintReceipt)
                    {
                        // Kept for Failed Receipts.
                        qs.SQLCommand = "DECLARE @RID INT SET @RID = " + qs.Register.RegisterID.ToString() + " " +
                            "DECLARE @TD NVARCHAR(25) SET @TD = N'" + tender.Description.Replace("'", "''") + "' " +
                            "DECLARE @TXT NVARCHAR(MAX) SET @TXT = N'" + ipp.AppendReceipt(1, false).Replace("'", "''") + "' " +
                            "DECLARE @AMT MONEY SET @AMT = " + dAmount.ToString(CultureInfo.InvariantCulture) + " " +
                            "INSERT INTO DRALEVOFailedTransactions (RegisterID, TransactionTime, TenderDescription, ReceiptText, Amount) " +
                            "VALUES (@RID, GETDATE(), @TD, @TXT, @AMT)";
                        // The statement built above records the register, the tender description,
                        // the receipt 1 text and the amount. Quotes are doubled, and the amount
                        // uses the invariant culture, so 12.50 is written with a dot on any
                        // system.
                        qs.ExecSQLQuery();
                    }
                    // A declined tender ends tendering. Tenders approved earlier in the loop keep
                    // their changed amounts and AccountHolder values.
                    return false;
                }
            }

            // Gift cards are handled only after every card tender has been approved.
            return ActivateCards();
        }

        private bool Swipe(IngenicoPinpad ipp, List<DataPacket> lPackets, decimal dAmount, bool bCredit, string sCardType, string sType)
        {
            // The amount is sent in cents with no decimals, e.g. 12.34 becomes "1234".
            lPackets.Add(new DataPacket("ECR Transaction Amount", (dAmount * 100).ToString("F0")));
            // The cashier ID is added after the amount, and both follow any packets the caller put
            // in lPackets, such as the card number.
            lPackets.Add(new DataPacket("ECR Clerk ID", qs.Cashier.CashierID.ToString()));

            SwipeCardFrm swipePage = new SwipeCardFrm();
            swipePage.lPackets = lPackets;
            swipePage.ipp = ipp;
            swipePage.dAmount = dAmount;
            swipePage.bCredit = bCredit;
            swipePage.sTitle = "Card Entry - " + sType;
            swipePage.sCardType = sCardType;
            swipePage.sMsg = "Tendering " + sCardType + "\nPlease wait for authorization.";
            // CodeOf maps sType, such as "Sale" or "Return", to the code the pad expects.
            swipePage.sTransactionType = ipp.CodeOf("TransactionType", sType);
            // True only when SwipeCardFrm closes with OK, meaning SendCommand returned true.
            // Callers still check Response.TransactionStatus for approval.
            return swipePage.ShowDialog() == DialogResult.OK;
        }

        /// <summary>
        /// Each card number that TenderBegin wrote into a GIVEXACT or GIVEXINC line's comment is
        /// activated or incremented for the line's price; a negative quantity returns it.
        /// </summary>
        private bool ActivateCards()
        {
            int givexVar = VariableNumber("Givex Session Variable", 0);

            foreach (QSTransactionEntry entry in qs.Transaction.TransEntries)
            {
                if (!IsGivexLine(entry))
                    continue;

                // GIVEXACT activates and GIVEXINC increments, but a negative quantity turns either
                // one into a return.
                string sType = entry.Item.ItemLookupCode.ToUpper() == "GIVEXACT" ? "Givex Activate" : "Givex Increment";
                if (entry.Quantity < 0)
                    sType = "Givex Return";

                // A null comment is treated as empty. Each parsed card number gets its own pad
                // object and command, and each is sent entry.Price.
                foreach (string sCardNumber in PaymentBridge.ParseComment(entry.Comment != null ? entry.Comment : ""))
                {
                    IngenicoPinpad ipp = new IngenicoPinpad(qs);
                    if (ipp.Response.TransactionStatus == "FAIL" || !ipp.ReadXML())
                        return false;

                    List<DataPacket> lPackets = new List<DataPacket>();
                    lPackets.Add(new DataPacket("Card Number", sCardNumber));
                    if (!Swipe(ipp, lPackets, entry.Price, true, "Gift Card", sType) || ipp.Response.TransactionStatus != "Approved")
                    {
                        MessageBox.Show(sType + " Failed: " + ipp.Response.HostResponseText, AddinName);
                        // Stops at the first failed card. Cards already processed are not undone.
                        return false;
                    }
                    if (ipp.Response.ECRPrintReceipt && givexVar != 0)
                        IngenicoPinpad.AppendToVariable(qs, givexVar, ipp.AppendReceipt(1, false));
                }
            }
            return true;
        }
    }
}
