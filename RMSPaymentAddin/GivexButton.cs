/*
 * COM entry point for a custom button. Process wraps the host session in a QSSession, stops unless
 * the add-in is licensed, and runs the balance inquiry. That inquiry asks for a card number,
 * connects to the PIN pad, loads its definition file and sends a balance request. Any exception on
 * this path ends in a message box and a false result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    /// <summary>
    /// The gift-card custom button that StartPOS installs when Givex.txt is present: asks a card
    /// number and shows its balance.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("RMSPaymentAddin.GivexButton")]
    public class GivexButton
    {
        private QSSession qs;

        public bool Process(object session)
        {
            bool Success = true;
            try
            {
                qs = new QSSession(session, "RMSPaymentAddinSettings");
                if (!qs.Licensed())
                {
                    MessageBox.Show("The Payment Add-in is not licensed. Add-in must be licensed prior to use.", PaymentBridge.AddinName);
                    return false;
                }
                ShowBalance(qs);
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error: " + ex.Message, PaymentBridge.AddinName);
                Success = false;
            }
            // True also when the cashier cancels or the PIN pad reports an error, since those
            // paths return without throwing.
            return Success;
        }

        internal void ShowBalance(QSSession session)
        {
            qs = session;
            GivexNumberFrm givexNumberFrm = new GivexNumberFrm();
            givexNumberFrm.sTitle = "Givex Balance";
            if (givexNumberFrm.ShowDialog() != DialogResult.OK)
                return;

            IngenicoPinpad ipp = new IngenicoPinpad(qs);
            // The constructor has already tried to connect and set FAIL if it could not; ReadXML
            // must succeed before CodeOf and SendCommand, which read the tables it loads.
            if (ipp.Response.TransactionStatus == "FAIL" || !ipp.ReadXML())
                return;

            List<DataPacket> lPackets = new List<DataPacket>();
            lPackets.Add(new DataPacket("ECR Clerk ID", qs.Cashier.CashierID.ToString()));
            lPackets.Add(new DataPacket("Card Number", givexNumberFrm.sCardNumber));
            string sErrorMessage;
            if (!ipp.SendCommand(ipp.CodeOf("TransactionType", "Givex Balance"), lPackets, out sErrorMessage, null))
                MessageBox.Show("An error occurred: " + sErrorMessage, PaymentBridge.AddinName);
            else if (ipp.Response.TransactionStatus == "Approved")
                MessageBox.Show("Card balance: " + (Convert.ToDecimal(ipp.Response.CardBalance) / 100).ToString("C"), PaymentBridge.AddinName);
            else
                MessageBox.Show(ipp.Response.HostResponseText, PaymentBridge.AddinName);
        }
    }
}
