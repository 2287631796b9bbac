/*
 * Talks to a PIN pad through IngenicoPinpad. The class reads its definition file, sends a command
 * built from named data packets and exposes the parsed answer in Response. Send is the shared
 * helper: it looks up transaction and card type codes by name in the definition file, sends the
 * amount, the clerk and an optional card number, and fails the test with the returned error text
 * if the command fails. Host.WithPinPad points a session at a PIN pad that answers, and the tests
 * cover masking, logging, timeouts, a missing definition file and receipt text built from a
 * response.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QSRulesInterface;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class PinPadTests
    {
        public static IngenicoPinpad Send(QSSession qs, string type, long cents, string card = null, bool credit = true)
        {
            IngenicoPinpad ipp = new IngenicoPinpad(qs);
            // ReadXML loads the definition file, and CodeOf depends on it, so it must succeed
            // before any code lookup.
            Assert.True(ipp.ReadXML());
            // Amounts travel as whole cents, so 1234 stands for 12.34.
            List<DataPacket> packets = new List<DataPacket> { new DataPacket("ECR Transaction Amount", cents.ToString()), new DataPacket("ECR Clerk ID", "1") };
            packets.Add(new DataPacket("Card Type", ipp.CodeOf("CardType", credit ? "Credit" : "Debit")));
            if (card != null)
                packets.Add(new DataPacket("Card Number", card));
            string error;
            // The error text is passed as the assertion message, so a failed send shows why it
            // failed.
            Assert.True(ipp.SendCommand(ipp.CodeOf("TransactionType", type), packets, out error, null), error);
            return ipp;
        }

        [Fact]
        public void SendCommand_RoundTripsThroughTheDefinitionFile()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession(), 5000);
            qs.SetSetting("Logging", "true");
            IPPResult r = Send(qs, "Sale", 1234).Response;

            Assert.Equal("Approved", r.TransactionStatus);
            Assert.Equal("Sale", r.TransactionType);
            Assert.Equal("Credit", r.TransactionCardType);
            Assert.Equal("Signature Required", r.CVM);
            Assert.Equal("Swiped", r.CardEntryMode);
            Assert.Equal("1234", r.TransactionAmount);
            // Only the last four digits of the card number are kept in the response.
            Assert.Equal("************1111", r.AccountNumber);
            Assert.True(r.ECRPrintReceipt);

            // With this pad setup, a debit sale of 5001 cents comes back declined, with PIN as the
            // verification method.
            r = Send(qs, "Sale", 5001, null, false).Response;
            Assert.Equal("Declined", r.TransactionStatus);
            Assert.Equal("PIN", r.CVM);

            // With Logging on, the log next to the assembly holds the masked number and never the
            // full card number from Host.Card.
            string log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(IngenicoPinpad).Assembly.Location), "IngenicoPinpad.log"));
            Assert.Contains("************1111", log);
            Assert.DoesNotContain(Host.Card, log);
        }

        [Fact]
        public void RefusedConnection_FailsWithAMessage_AndSilenceTimesOut()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            // Binding to port 0 takes a free port; stopping the listener afterwards leaves nothing
            // on that port, so the connection is refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            qs.SetRSetting("PINPad IP", "127.0.0.1");
            qs.SetRSetting("PINPad Port", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            listener.Stop();
            IngenicoPinpad ipp = null;
            // The constructor itself tries to connect, shows the failure message and sets the
            // response status to FAIL.
            var windows = Ui.Drive(() => ipp = new IngenicoPinpad(qs), Ui.Ok);
            Assert.Equal("FAIL", ipp.Response.TransactionStatus);
            Assert.Contains("Unable to connect to the PIN Pad", windows[0]);

            // A PIN pad that takes the request and never answers.
            listener = new TcpListener(IPAddress.Loopback, 0);
            // This listener stays started but never accepts or answers, so the request goes
            // unanswered.
            listener.Start();
            qs.SetRSetting("PINPad Port", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            // The second argument sets the answer timeout in seconds, as the error text below
            // shows.
            ipp = new IngenicoPinpad(qs, 1);
            Assert.True(ipp.ReadXML());
            string error;
            Assert.False(ipp.SendCommand(ipp.CodeOf("TransactionType", "Sale"), new List<DataPacket>(), out error, null));
            Assert.Contains("did not answer within 1 seconds", error);
            listener.Stop();
        }

        [Fact]
        public void ReadXML_WithoutTheDefinitionFile_SaysSoAndFails()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession());
            string xml = Path.Combine(Path.GetDirectoryName(typeof(IngenicoPinpad).Assembly.Location), "IngenicoPinpad.xml");
            // The file is moved aside and restored in the finally block, so later tests still find
            // it even if an assertion fails.
            File.Move(xml, xml + ".away");
            try
            {
                bool read = true;
                var windows = Ui.Drive(() => read = new IngenicoPinpad(qs).ReadXML(), Ui.Ok);
                Assert.False(read);
                Assert.Contains("Unable to read the PIN Pad definition file", windows[0]);
            }
            finally
            {
                File.Move(xml + ".away", xml);
            }
        }

        [Fact]
        public void Receipt_CopiesDiffer_AndHeaderFooterAndWidthSettingsHold()
        {
            QSSession qs = Host.WithPinPad(Host.NewSession());
            IngenicoPinpad ipp = Send(qs, "Sale", 1234);
            // Passing 1 builds the customer copy and 2 the merchant copy; only the merchant copy
            // of a signature sale has the signature line.
            string customer = ipp.AppendReceipt(1, false);
            string merchant = ipp.AppendReceipt(2, false);

            Assert.DoesNotContain("Signature", customer);
            Assert.Contains("Signature", merchant);
            // The store name and the COPY label are missing because the header and footer are
            // suppressed at this point.
            Assert.DoesNotContain("Test Store", customer);
            Assert.DoesNotContain("COPY", customer);
            Assert.Contains("************1111", customer);
            Assert.EndsWith("\n", customer);
            // Without a Receipt Width setting, every line stays within 40 characters.
            Assert.True(customer.Split('\n').All(l => l.Length <= 40));

            qs.SetSetting("Suppress Header", "false");
            qs.SetSetting("Suppress Footer", "false");
            qs.SetRSetting("Receipt Width", "24");
            // Passing true also stores the receipt in session variable 1, as the check against
            // GetVariable(1) confirms.
            customer = ipp.AppendReceipt(1, true);
            Assert.Contains("Test Store", customer);
            Assert.Contains("CUSTOMER COPY", customer);
            Assert.Contains("MERCHANT COPY", ipp.AppendReceipt(2, false));
            Assert.True(customer.Split('\n').All(l => l.Length <= 24));
            Assert.Equal(customer, qs.GetVariable(1));

            // A debit sale verified by PIN needs no signature, so its merchant copy has no
            // signature line.
            Assert.DoesNotContain("Signature", Send(qs, "Sale", 100, null, false).AppendReceipt(2, false));
        }

        [Fact]
        public void ParseComment_SplitsOnNewLine()
        {
            string nl = System.Environment.NewLine;
            // The empty line between two separators is kept, and the trailing separator adds no
            // empty entry.
            Assert.Equal(new[] { "1234", "", "5678" }, PaymentBridge.ParseComment("1234" + nl + nl + "5678" + nl));
        }
    }
}
