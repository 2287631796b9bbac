/*
 * Exposes a COM entry point that wraps the host session object in a QSSession tied to the add-in's
 * settings name and shows the payment form modally with it. After the form closes, it sends a Tab
 * keystroke to the host. Any exception is shown in a message box and makes Process return false.
 * ParseComment splits text into lines on the platform newline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ADODB;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("RMSPaymentAddin.PaymentBridge")]
    public class PaymentBridge
    {
        public static string AddinName = "RMS Payment Bridge";
        /// <summary>
        /// Replaced on each Process call and handed to the form before it is shown.
        /// </summary>
        private QSSession qs;

        public bool Process(object session)
        {
            bool Success = true;
            try
            {
                qs = new QSRulesInterface.QSSession(session, "RMSPaymentAddinSettings");
                PaymentBridgeFrm pb = new PaymentBridgeFrm();
                pb.qs = qs;
                pb.ShowDialog();
                pb.Dispose();
                // Sent after the dialog closes, so it goes to whichever window then has focus.
                SendKeys.Send("{TAB}");
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error: " + ex.Message, AddinName);
                Success = false;
            }
            return Success;
        }
        public static List<string> ParseComment(string sFullComment)
        {
            List<string> sComments = new List<string>();
            string tempComment = sFullComment;
            // Empty input gives an empty list, and a trailing newline adds no empty last entry.
            // For example, on Windows "a\r\nb" gives ["a","b"], "a\r\n" gives ["a"], and
            // "\r\n\r\n" gives ["",""].
            while (tempComment.Length > 0)
            {
                int tagLinePos = tempComment.IndexOf(Environment.NewLine);
                if (tagLinePos == -1)
                {
                    sComments.Add(tempComment);
                    break;
                }
                else
                    sComments.Add(tempComment.Substring(0, tagLinePos));
                // Skips the separator, which is "\r\n" on Windows and "\n" under Mono.
                tempComment = tempComment.Substring(tagLinePos + Environment.NewLine.Length);
            }
            return sComments;
        }
    }
}
