/*
 * Before tendering, prompts for one Givex card number per unit on each GIVEXACT or GIVEXINC line
 * and stores the numbers, newline separated, in that line's Comment. Numbers already parsed from
 * the Comment prefill the dialogs by position. A number already entered in the transaction is
 * refused until another is given or the dialog is cancelled. Process returns false on a cancel, on
 * more than 10 units in one line or on an exception, and true otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RMSPaymentAddin.TenderBegin")]
    public class TenderBegin
    {
        public static string AddinName = "RMS Payment Addin";
        private QSSession qs;

        public bool Process(object session)
        {
            // Stays null while everything succeeds. False records a cancel or error and stops
            // every loop, and null becomes true on return.
            bool? retValue = null;

            try
            {
                qs = new QSSession(session, "RMSPaymentAddinSettings");

                // Card numbers accepted so far across all lines, used to reject repeats.
                List<string> usedCards = new List<string>();

                for (int idx = 0; idx < qs.Transaction.Entries.Count; idx++)
                {
                    QSTransactionEntry entry = qs.Transaction.Entries.GetEntry(idx + 1);

                    if (entry.Item.ItemLookupCode.ToUpper() == "GIVEXACT" || entry.Item.ItemLookupCode.ToUpper() == "GIVEXINC")
                    {
                        // Grab the values currently in there as the "many" will be keys off of the count 

                        List<string> oldNumbers = PaymentBridge.ParseComment(entry.Comment != null ? entry.Comment : "");

                        string newNumber = "";

                        // Abs covers return lines, whose quantity is negative, so a quantity of -3
                        // asks for three cards and -11 is refused.
                        if (Math.Abs(entry.Quantity) > 10)
                        {
                            MessageBox.Show("Cannot activate more than 10 cards per line", AddinName);
                            return false;
                        }

                        for (int x = 0; x < Math.Abs(entry.Quantity); x++)
                        {
                            GivexNumberFrm givexNumberFrm = new GivexNumberFrm();

                            // The line price is shown as currency for each card.
                            givexNumberFrm.sAmount = entry.Price.ToString("C");

                            // Pass the information to the correct fields

                            if (x <= oldNumbers.Count - 1)
                                givexNumberFrm.sCardNumber = oldNumbers[x];

                            if (entry.Item.ItemLookupCode.ToUpper() == "GIVEXACT")
                            {
                                // A negative quantity titles the dialog as a return for either
                                // item code.
                                if (entry.Quantity < 0)
                                    givexNumberFrm.sTitle = "Givex Return";
                                else
                                    givexNumberFrm.sTitle = "Givex Activate";
                            }
                            else if (entry.Item.ItemLookupCode.ToUpper() == "GIVEXINC")
                            {
                                if (entry.Quantity < 0)
                                    givexNumberFrm.sTitle = "Givex Return";
                                else
                                    givexNumberFrm.sTitle = "Givex Increment";
                            }

                            // Cancelling any prompt ends the whole process, and this line's
                            // Comment is not rewritten.
                            if (givexNumberFrm.ShowDialog() != DialogResult.OK)
                            {
                                givexNumberFrm.Dispose();
                                retValue = false;
                                break;
                            }

                            // Re-shows the same form until an unused number is entered. A cancel
                            // sets false, and its break leaves only this loop; the check below
                            // then leaves the card loop.
                            while (usedCards.Contains(givexNumberFrm.sCardNumber))
                            {
                                MessageBox.Show("Cannot activate or increment a Givex card more than once in a transaction.", AddinName);

                                if (givexNumberFrm.ShowDialog() != DialogResult.OK)
                                {
                                    retValue = false;
                                    break;
                                }
                            }
                            givexNumberFrm.Dispose();

                            if (retValue != null && retValue == false)
                                break;

                            // The accepted number is recorded so later lines cannot reuse it.
                            usedCards.Add(givexNumberFrm.sCardNumber);

                            // Continue to build the list of card numbers - newline delimited

                            newNumber = newNumber + givexNumberFrm.sCardNumber + Environment.NewLine;
                        }

                        // Written only when every card for this line was entered, so lines
                        // finished before a later cancel keep their new Comment.
                        if (retValue == null)
                            entry.Comment = newNumber;
                    }

                    // Stops scanning further lines after a cancel or error.
                    if (retValue != null && retValue == false)
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error (TenderBegin): " + ex.Message, AddinName);

                retValue = false;
            }

            // Null means no cancel or error occurred, so the result is true.
            return retValue ?? true;
        }
    }
}
