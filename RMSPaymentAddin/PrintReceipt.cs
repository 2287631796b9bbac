/*
 * Runs when a receipt is printed. It copies the approval code and state packed into each used
 * payment-bridge tender's AccountHolder into the TenderEntry table. Then, if the summed tender in
 * and out amounts are both zero, it blanks session variables chosen by settings. Process creates
 * the QSSession that HasGivexEntries reads, so Process must run first. Any exception is shown in a
 * message box and makes Process return false.
 */
using QSRulesInterface;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RMSPaymentAddin
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RMSPaymentAddin.PrintReceipt")]
    public class PrintReceipt
    {
        public static string AddinName = "RMS Payment Addin";
        /// <summary>
        /// Set anew by each Process call; HasGivexEntries reads the transaction through it.
        /// </summary>
        private QSSession qs;

        public bool Process(object session)
        {
            try
            {
                qs = new QSSession(session, "RMSPaymentAddinSettings");

                decimal totalTendersIn = 0;
                decimal totalTendersOut = 0;

                // Fix up the state in the transaction

                for (int idx = 0; idx < qs.Transaction.Tenders.Count; idx++)
                {
                    // Tender and entry collections are read 1-based, hence idx + 1.
                    QSTender tender = qs.Transaction.Tenders.GetEntry(idx + 1);

                    if (tender.Used)
                    {
                        // Only used tenders add to the totals tested after the loop.
                        totalTendersIn = totalTendersIn + tender.AmountIn;
                        totalTendersOut = totalTendersOut + tender.AmountOut;

                        // Upper-cased so the code comparisons below ignore case.
                        string tenderCode = tender.Code.ToUpper();

                        if (IngenicoPinpad.IsPaymentBridgeCode(tenderCode))
                        {
                            // Update the State and approval code from the AccountHolder field

                            if (tenderCode == "PB-GC")
                                continue;

                            // PB-GC tenders were skipped above. Others are expected to hold
                            // "approval|state|..." in AccountHolder, so "A12|OK|x" gives approval
                            // "A12" and state "OK". With fewer than two pipes nothing is written.
                            string AccountHolder = tender.AccountHolder;

                            int pos1 = AccountHolder.IndexOf("|");

                            if (pos1 != -1)
                            {
                                string approvalCode = AccountHolder.Substring(0, pos1);

                                int pos2 = AccountHolder.IndexOf("|", pos1 + 1);

                                if (pos2 != -1)
                                {
                                    string state = AccountHolder.Substring(pos1 + 1, pos2 - pos1 - 1);

                                    // Single quotes are doubled so each value stays inside its SQL
                                    // string literal; rows are matched on the whole AccountHolder
                                    // text.
                                    qs.SQLCommand = "UPDATE TenderEntry SET [State] = '" + state.Replace("'", "''") + "', CreditCardApprovalCode = '" + approvalCode.Replace("'", "''") + "' WHERE AccountHolder = '" + AccountHolder.Replace("'", "''") + "' ";
                                    qs.ExecSQLQuery();
                                }
                            }
                        }
                    }
                }

                // Did we complete the sale?

                if (totalTendersIn == 0 && totalTendersOut == 0)
                {
                    // Clear the global variables

                    int varNum = 1;

                    try
                    {
                        // A missing or non-numeric setting is swallowed by the empty catch and
                        // leaves the default of 1.
                        varNum = Convert.ToInt32(qs.GetSetting("Session Variable 1"));
                    }
                    catch { }

                    int varNum2 = 2;

                    try
                    {
                        // Same fallback as above, with a default of 2.
                        varNum2 = Convert.ToInt32(qs.GetSetting("Session Variable 2"));
                    }
                    catch { }

                    qs.SetVariable(varNum, "");
                    qs.SetVariable(varNum2, "");

                    // The Givex variable is left alone while the transaction still has a Givex
                    // activation or increment line.
                    if (HasGivexEntries() == false)
                    {
                        int varNum3 = 0;

                        try
                        {
                            varNum3 = Convert.ToInt32(qs.GetSetting("Givex Session Variable"));
                        }
                        catch { }

                        // Zero, the default when the setting is absent or unreadable, means no
                        // Givex variable is cleared.
                        if (varNum3 != 0)
                        {
                            qs.SetVariable(varNum3, "");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The caller gets false, but SQL updates already run in the loop above stay in
                // place.
                MessageBox.Show("There was an error (PrintReceipt): " + exc.Message, AddinName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if any transaction line has lookup code GIVEXACT or GIVEXINC, ignoring
        /// case. On an exception it shows a message and returns false, so Process then clears the
        /// Givex variable.
        /// </summary>
        private bool HasGivexEntries()
        {
            bool retValue = true;

            try
            {
                bool reloadablesFound = false;

                for (int idx = 0; idx < qs.Transaction.Entries.Count; idx++)
                {
                    QSTransactionEntry entry = qs.Transaction.Entries.GetEntry(idx + 1);

                    if (entry.Item.ItemLookupCode.ToUpper() == "GIVEXACT" || entry.Item.ItemLookupCode.ToUpper() == "GIVEXINC")
                    {
                        reloadablesFound = true;
                        break;
                    }
                }

                retValue = reloadablesFound;
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error (ProcessSale): " + ex.Message, AddinName);

                retValue = false;
            }

            return retValue;
        }
    }
}
