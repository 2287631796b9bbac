/*
 * Runs one PIN pad exchange per SendCommand call and turns the reply into receipt text. The
 * constructor settles the timeout and opens the link. ReadXML then fills three maps from the
 * definition file and must run before CodeOf, SendCommand or logging, which look codes up in them.
 * SendCommand writes a framed request, polls until a whole frame is back, checks it, parses it
 * into Response by reflection, and always closes the link. AppendReceipt lays Response out as
 * fixed-width text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using QSRulesInterface;

namespace RMSPaymentAddin
{
    /// <summary>
    /// Talks to the PIN pad over TCP or a COM port with the settings PIN Pad Settings saves. A
    /// request is STX, the transaction type code, each field as FS, code and value, then ETX and
    /// an LRC (XOR of every byte after STX up to ETX); the response comes back framed the same way.
    /// </summary>
    public class IngenicoPinpad
    {
        const byte STX = 0x02;
        const byte ETX = 0x03;
        /// <summary>
        /// ASCII control bytes: STX and ETX bracket the body, and FS comes before every field after
        /// the transaction type.
        /// </summary>
        const byte FS = 0x1C;

        /// <summary>
        /// Filled by Parse after a valid reply; when the constructor cannot connect, only its
        /// TransactionStatus is set, to "FAIL".
        /// </summary>
        public IPPResult Response;

        private QSSession qs;
        private int iTimeout;
        private TcpClient tcp;
        private SerialPort serial;
        private Stream stream;

        // field name -> code, response code -> field element, table -> (name -> code)
        private Dictionary<string, string> fieldCodes = new Dictionary<string, string>();
        /// <summary>
        /// Only definition fields with a member attribute are stored here, keyed by code, so Parse
        /// skips any reply field without one.
        /// </summary>
        private Dictionary<string, XmlElement> responseFields = new Dictionary<string, XmlElement>();
        private Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

        public IngenicoPinpad(QSSession qs) : this(qs, 0)
        {
        }

        /// <summary>
        /// A timeout above 0 wins over the "Timeout" setting, which gives 120 seconds when unset
        /// or not a number.
        /// </summary>
        public IngenicoPinpad(QSSession qs, int timeout)
        {
            this.qs = qs;
            iTimeout = timeout;
            if (iTimeout <= 0)
            {
                try
                {
                    iTimeout = Convert.ToInt32(qs.GetSetting("Timeout"));
                }
                catch
                {
                    iTimeout = 120;
                }
            }

            // A failed connect has already shown a message; SendCommand tries again later because
            // stream is still null.
            if (!Connect())
                Response.TransactionStatus = "FAIL";
        }

        private bool Connect()
        {
            try
            {
                // Only the exact string "true" selects the serial port; anything else uses TCP
                // with the IP and port settings.
                if (qs.GetRSetting("Use COM Port") == "true")
                {
                    string sStopBits = qs.GetRSetting("PINPad Stop Bits");
                    // The port name is "COM" plus the setting, so "3" opens COM3; parity must be
                    // an enum name such as "None" or "Even", and stop bits other than "2" or "1.5"
                    // mean one.
                    serial = new SerialPort("COM" + qs.GetRSetting("PINPad COM Port"),
                        Convert.ToInt32(qs.GetRSetting("PINPad Baud Rate")),
                        (Parity)Enum.Parse(typeof(Parity), qs.GetRSetting("PINPad Parity")),
                        Convert.ToInt32(qs.GetRSetting("PINPad Data Bits")),
                        sStopBits == "2" ? StopBits.Two : (sStopBits == "1.5" ? StopBits.OnePointFive : StopBits.One));
                    serial.Open();
                    stream = serial.BaseStream;
                }
                else
                {
                    tcp = new TcpClient();
                    tcp.Connect(qs.GetRSetting("PINPad IP"), Convert.ToInt32(qs.GetRSetting("PINPad Port")));
                    stream = tcp.GetStream();
                }
            }
            catch (Exception ex)
            {
                // Closes whatever opened before the failure and leaves stream null.
                Disconnect();
                MessageBox.Show("Unable to connect to the PIN Pad: " + ex.Message, PaymentBridge.AddinName);
                return false;
            }
            return true;
        }

        private void Disconnect()
        {
            if (tcp != null)
                tcp.Close();
            if (serial != null)
                serial.Close();
            tcp = null;
            serial = null;
            stream = null;
        }

        private int BytesWaiting()
        {
            return tcp != null ? tcp.Available : serial.BytesToRead;
        }

        private static string AssemblyFolder()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }

        /// <summary>
        /// Loads IngenicoPinpad.xml from beside this assembly.
        /// </summary>
        public bool ReadXML()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(AssemblyFolder(), "IngenicoPinpad.xml"));
                foreach (XmlElement field in doc.SelectNodes("/PinPad/Fields/Field"))
                {
                    // Indexer assignment means a repeated name keeps its last code instead of
                    // throwing; an exception partway through leaves the maps partly filled.
                    fieldCodes[field.GetAttribute("name")] = field.GetAttribute("code");
                    if (field.HasAttribute("member"))
                        responseFields[field.GetAttribute("code")] = field;
                }
                foreach (XmlElement table in doc.SelectNodes("/PinPad/Table"))
                {
                    Dictionary<string, string> codes = new Dictionary<string, string>();
                    foreach (XmlElement code in table.SelectNodes("Code"))
                        codes[code.GetAttribute("name")] = code.GetAttribute("code");
                    tables[table.GetAttribute("name")] = codes;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to read the PIN Pad definition file IngenicoPinpad.xml: " + ex.Message, PaymentBridge.AddinName);
                return false;
            }
            return true;
        }

        public string CodeOf(string table, string name)
        {
            return tables[table][name];
        }

        private string NameOf(string table, string code)
        {
            // Reverse lookup by linear scan; an unknown code comes back unchanged, so it still
            // reaches Response as raw text.
            foreach (KeyValuePair<string, string> kv in tables[table])
                if (kv.Value == code)
                    return kv.Key;
            return code;
        }

        /// <summary>
        /// Sends one request and waits up to the timeout for its response, reporting progress
        /// about once a second. True when a valid response came back, whatever its status.
        /// </summary>
        public bool SendCommand(string transactionType, List<DataPacket> packets, out string errorMessage, BackgroundWorker worker)
        {
            errorMessage = "";
            try
            {
                // The finally block closes the link after every call, so only the first send on an
                // instance uses the constructor's connection.
                if (stream == null && !Connect())
                {
                    errorMessage = "Unable to connect to the PIN Pad.";
                    return false;
                }

                // For type "A" and one packet whose field code is "B01" with value "7", the body
                // is A, FS, B01, 7; a packet name missing from the definition file throws and
                // fails the call with that message.
                StringBuilder sb = new StringBuilder(transactionType);
                foreach (DataPacket packet in packets)
                    sb.Append((char)FS).Append(fieldCodes[packet.Name]).Append(packet.Value);
                byte[] request = Frame(sb.ToString());
                Log("Request: ", sb.ToString());
                stream.Write(request, 0, request.Length);

                // With 02 41 03 received, ETX is the last byte, so the loop keeps waiting; once
                // the LRC arrives, ETX is second to last and the loop ends.
                List<byte> received = new List<byte>();
                DateTime deadline = DateTime.Now.AddSeconds(iTimeout);
                DateTime nextReport = DateTime.Now.AddSeconds(1);
                // A frame is complete once ETX and the LRC byte after it have arrived.
                while (received.IndexOf(ETX) == -1 || received.IndexOf(ETX) == received.Count - 1)
                {
                    // While bytes keep arriving, the loop reads and restarts without checking the
                    // deadline; the sleep and the checks below run only in quiet moments.
                    if (BytesWaiting() > 0)
                    {
                        byte[] buffer = new byte[BytesWaiting()];
                        received.AddRange(new ArraySegment<byte>(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                        continue;
                    }
                    // On TCP, a socket that polls readable with nothing available has been closed
                    // by the far end; the serial port has no such check and waits for the
                    // deadline.
                    if (tcp != null && tcp.Client.Poll(0, SelectMode.SelectRead) && tcp.Available == 0)
                    {
                        errorMessage = "The PIN Pad closed the connection.";
                        return false;
                    }
                    if (DateTime.Now > deadline)
                    {
                        errorMessage = "The PIN Pad did not answer within " + iTimeout + " seconds.";
                        return false;
                    }
                    if (DateTime.Now > nextReport)
                    {
                        // Each report time moves one second past the previous one rather than past
                        // now, so after a stall the missed reports come on the following passes.
                        nextReport = nextReport.AddSeconds(1);
                        if (worker != null)
                            worker.ReportProgress(0);
                    }
                    Thread.Sleep(50);
                }

                string response = Unframe(received.ToArray());
                if (response == null)
                {
                    errorMessage = "The PIN Pad sent an invalid response.";
                    return false;
                }
                Log("Response: ", response);
                // Response is replaced only here, so after any failure it still holds the previous
                // reply.
                Response = Parse(response);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                Disconnect();
            }
            return true;
        }

        private static byte[] Frame(string body)
        {
            List<byte> frame = new List<byte>();
            frame.Add(STX);
            frame.AddRange(Encoding.UTF8.GetBytes(body));
            frame.Add(ETX);
            byte lrc = 0;
            // The LRC starts at index 1, so it covers the body and ETX but not STX: for body "A"
            // (0x41) the frame is 02 41 03 and the LRC is 0x41 XOR 0x03 = 0x42.
            for (int i = 1; i < frame.Count; i++)
                lrc ^= frame[i];
            frame.Add(lrc);
            return frame.ToArray();
        }

        /// <summary>
        /// The text between STX and ETX, or null when the frame or its LRC is wrong.
        /// </summary>
        private static string Unframe(byte[] frame)
        {
            int start = Array.IndexOf(frame, STX);
            int end = Array.IndexOf(frame, ETX);
            // Uses the first STX and the first ETX and needs one more byte after ETX; for 02 41 03
            // 42 the check passes and "A" is returned.
            if (start == -1 || end < start || end + 1 >= frame.Length)
                return null;
            byte lrc = 0;
            for (int i = start + 1; i <= end; i++)
                lrc ^= frame[i];
            if (lrc != frame[end + 1])
                return null;
            return Encoding.UTF8.GetString(frame, start + 1, end - start - 1);
        }

        private IPPResult Parse(string response)
        {
            // Held as object so every SetValue call writes into the same instance, which the final
            // cast returns.
            object result = new IPPResult();
            // fields[0] is the transaction type and is skipped; every later field is a
            // three-character code followed by its value.
            string[] fields = response.Split((char)FS);
            for (int i = 1; i < fields.Length; i++)
            {
                XmlElement field;
                if (fields[i].Length < 3 || !responseFields.TryGetValue(fields[i].Substring(0, 3), out field))
                    continue;
                string value = fields[i].Substring(3);
                // A field with a table attribute stores the table's name for the received code
                // instead of the code itself.
                if (field.HasAttribute("table"))
                    value = NameOf(field.GetAttribute("table"), value);
                // The member attribute must name a public field of IPPResult; bool fields become
                // true only for "1", all others get the string, so any other field type throws and
                // fails the send.
                FieldInfo member = typeof(IPPResult).GetField(field.GetAttribute("member"));
                member.SetValue(result, member.FieldType == typeof(bool) ? (object)(value == "1") : value);
            }
            return (IPPResult)result;
        }

        /// <summary>
        /// Appends to IngenicoPinpad.log beside the assembly when "Logging" is on; account and
        /// card numbers keep only their last four digits.
        /// </summary>
        private void Log(string sPrefix, string sMessage)
        {
            if (qs.GetSetting("Logging").ToLower() != "true")
                return;
            foreach (string name in new string[] { "Account Number", "Card Number" })
            {
                // Both names must be in the definition file whenever logging is on, or the lookup
                // throws; only the first occurrence of each field is masked, from its code to the
                // next FS or the end.
                string code = ((char)FS) + fieldCodes[name];
                int pos = sMessage.IndexOf(code);
                if (pos == -1)
                    continue;
                int start = pos + code.Length;
                int end = sMessage.IndexOf((char)FS, start);
                string number = end == -1 ? sMessage.Substring(start) : sMessage.Substring(start, end - start);
                sMessage = sMessage.Substring(0, start) + Mask(number) + sMessage.Substring(start + number.Length);
            }
            File.AppendAllText(Path.Combine(AssemblyFolder(), "IngenicoPinpad.log"),
                DateTime.Now.ToString("s") + " " + sPrefix + sMessage.Replace((char)FS, '|') + Environment.NewLine);
        }

        private static string Mask(string sNumber)
        {
            // Keeps the last four characters: "123456789" becomes "*****6789"; four or fewer are
            // left as they are.
            return sNumber.Length <= 4 ? sNumber : new string('*', sNumber.Length - 4) + sNumber.Substring(sNumber.Length - 4);
        }

        /// <summary>
        /// The card receipt of the last response for copy 1 (customer) or 2 (merchant). With
        /// toSessionVariable the text is also appended to the session variable that "Session
        /// Variable 1" or "2" names.
        /// </summary>
        public string AppendReceipt(int copy, bool toSessionVariable)
        {
            int width = 40;
            try
            {
                // Stays at 40 columns when the setting does not convert.
                width = Convert.ToInt32(qs.GetRSetting("Receipt Width"));
            }
            catch { }

            StringBuilder sb = new StringBuilder();
            // Only the exact string "false" prints the header, so an unset or differently cased
            // value suppresses it; the footer below follows the same rule.
            if (qs.GetSetting("Suppress Header") == "false")
            {
                // The store header as PaymentBridgeFrm.PrintTotals builds it, a line centred each.
                QSConfiguration config = qs.Configuration;
                foreach (string s in new string[] { config.storeName, config.storeAddress, config.storeAddress2,
                    config.storeCity + ", " + config.storeState, config.storeCountry, config.storeZip,
                    config.storePhone != "" ? "Telephone #: " + config.storePhone : "",
                    config.storeFax != "" ? "Fax #: " + config.storeFax : "",
                    config.storeEmail != "" ? "Email Address: " + config.storeEmail : "" })
                    if (!String.IsNullOrEmpty(s))
                        sb.Append(Center(s, width));
                sb.Append(Environment.NewLine);
            }
            // Reads the last parsed Response, so call this only after SendCommand has returned
            // true.
            sb.Append(Center(Response.TransactionType + " - " + Response.TransactionCardType, width));
            sb.Append(Line("Account:", Response.AccountNumber, width));
            sb.Append(Line("Entry:", Response.CardEntryMode, width));
            sb.Append(Line("Amount:", Money(Response.TransactionAmount), width));
            if (!String.IsNullOrEmpty(Response.TipAmount))
            {
                sb.Append(Line("Tip:", Money(Response.TipAmount), width));
                sb.Append(Line("Total:", Money(Response.TotalAmount), width));
            }
            sb.Append(Line("Auth #:", Response.AuthNum, width));
            sb.Append(Line("Ref #:", Response.ReferenceNum, width));
            sb.Append(Line("Merchant ID:", Response.MerchantID, width));
            sb.Append(Line("Terminal ID:", Response.TerminalID, width));
            if (!String.IsNullOrEmpty(Response.CardBalance))
                sb.Append(Line("Balance:", Money(Response.CardBalance), width));
            sb.Append(Center(Response.TransactionStatus, width));
            sb.Append(Center(Response.HostResponseText, width));
            // The signature line prints only on the merchant copy, and only when CVM holds one of
            // these two names.
            if (copy == 2 && (Response.CVM == "Signature Required" || Response.CVM == "PIN & Signature"))
            {
                sb.Append(Environment.NewLine + Environment.NewLine);
                sb.Append("X".PadRight(width, '_') + Environment.NewLine);
                sb.Append(Center("Signature", width));
            }
            if (qs.GetSetting("Suppress Footer") == "false")
                sb.Append(Environment.NewLine + Center(copy == 1 ? "CUSTOMER COPY" : "MERCHANT COPY", width));

            string sReceipt = sb.ToString();
            if (toSessionVariable)
            {
                // Defaults to the copy number when the setting does not convert, so copy 2 then
                // goes to variable 2.
                int varNum = copy;
                try
                {
                    varNum = Convert.ToInt32(qs.GetSetting("Session Variable " + copy));
                }
                catch { }
                AppendToVariable(qs, varNum, sReceipt);
            }
            return sReceipt;
        }

        internal static void AppendToVariable(QSSession qs, int varNum, string sText)
        {
            object existing = qs.GetVariable(varNum);
            // A variable holding null counts as empty, so the first append just stores the text.
            qs.SetVariable(varNum, (existing == null ? "" : existing.ToString()) + sText);
        }

        private static string Money(string sCents)
        {
            try
            {
                // Values are in cents: "1999" becomes 19.99 in the current currency format; text
                // that will not convert is returned as is, and a null string converts to 0.
                return (Convert.ToDecimal(sCents) / 100).ToString("C");
            }
            catch
            {
                return sCents;
            }
        }

        /// <summary>
        /// The label on the left and the value on the right; a pair too wide for one line puts
        /// the value on its own line.
        /// </summary>
        private static string Line(string sLabel, string sValue, int width)
        {
            sValue = sValue ?? "";
            // At least one space must separate label and value: at width 40, "Auth #:" and
            // "123456" give 7 + 1 + 6 = 14, so they share one 40-character line; past the limit,
            // the label and the right-aligned value each get their own lines.
            if (sLabel.Length + 1 + sValue.Length > width)
                return Fit(sLabel, width) + Fit(sValue.PadLeft(width), width);
            return sLabel + sValue.PadLeft(width - sLabel.Length) + Environment.NewLine;
        }

        private static string Center(string sText, int width)
        {
            sText = sText ?? "";
            if (sText.Length >= width)
                return Fit(sText, width);
            // Pads on the left only, by (width - length) / 2 rounded down: "Signature" at width 40
            // pads to 24 characters, so 15 spaces; an empty text yields a line of spaces.
            return sText.PadLeft((width + sText.Length) / 2) + Environment.NewLine;
        }

        /// <summary>
        /// Wraps text wider than the receipt onto as many lines as it needs.
        /// </summary>
        private static string Fit(string sText, int width)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sText.Length; i += width)
                sb.Append(sText.Substring(i, Math.Min(width, sText.Length - i)) + Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// The add-in's card tenders are the ones whose code starts "PB-" (PB-CR, PB-DB, PB-GC).
        /// </summary>
        public static bool IsPaymentBridgeCode(string tenderCode)
        {
            return tenderCode.StartsWith("PB-");
        }
    }
}
