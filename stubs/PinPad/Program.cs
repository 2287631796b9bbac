// Stands in for the card PIN pad, which can't be had here. It listens on 127.0.0.1 and answers
// the add-in's requests, framed and coded as IngenicoPinpad.xml (beside this program) defines:
//   PinPad.exe <port> <test card number> <limit in cents>
// Sale, Force and Return approve the test card up to the limit and decline above it; gift cards
// keep their balances by card number; Settlement answers the batch totals since the last one;
// Reprint Receipt repeats the last response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PinPad
{
    public class Program
    {
        const char STX = '\x02', ETX = '\x03', FS = '\x1C';

        readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        readonly Dictionary<string, long> balances = new Dictionary<string, long>();
        // card type -> approved count and amount since the last settlement
        readonly Dictionary<string, long[]> batch = new Dictionary<string, long[]>();
        readonly string card;
        readonly long limit;
        int authNumber = 100000;
        string lastResponse;

        public Program(string card, long limit)
        {
            this.card = card;
            this.limit = limit;
            XElement doc = XElement.Load(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "IngenicoPinpad.xml"));
            foreach (XElement f in doc.Element("Fields").Elements())
                fields[(string)f.Attribute("name")] = (string)f.Attribute("code");
            foreach (XElement t in doc.Elements("Table"))
                tables[(string)t.Attribute("name")] = t.Elements().ToDictionary(c => (string)c.Attribute("name"), c => (string)c.Attribute("code"));
        }

        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("PIN pad listening on 127.0.0.1:" + args[0]);
            new Program(args[1], long.Parse(args[2])).Serve(listener);
        }

        public void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Talk(client)) { IsBackground = true }.Start();
            }
        }

        void Talk(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StringBuilder frame = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) != -1)
                {
                    frame.Append((char)b);
                    string f = frame.ToString();
                    int etx = f.IndexOf(ETX);
                    if (etx == -1 || etx == f.Length - 1)
                        continue;
                    frame.Clear();
                    byte[] request = Encoding.GetEncoding("ISO-8859-1").GetBytes(f);
                    string text = Encoding.UTF8.GetString(request, f.IndexOf(STX) + 1, etx - f.IndexOf(STX) - 1);
                    string reply;
                    lock (this)
                        reply = Answer(text);
                    Console.WriteLine("> " + text.Replace(FS, '|'));
                    Console.WriteLine("< " + reply.Replace(FS, '|'));
                    byte[] body = Encoding.UTF8.GetBytes(reply + ETX);
                    byte lrc = 0;
                    foreach (byte x in body)
                        lrc ^= x;
                    byte[] response = new[] { (byte)STX }.Concat(body).Concat(new[] { lrc }).ToArray();
                    stream.Write(response, 0, response.Length);
                }
            }
        }

        string Name(string table, string code)
        {
            return tables[table].FirstOrDefault(kv => kv.Value == code).Key;
        }

        string Answer(string request)
        {
            string[] parts = request.Split(FS);
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string p in parts.Skip(1))
                values[fields.First(kv => kv.Value == p.Substring(0, 3)).Key] = p.Substring(3);
            string type = Name("TransactionType", parts[0]);
            string value;
            long amount = values.TryGetValue("ECR Transaction Amount", out value) ? long.Parse(value) : 0;
            // When the request carries no Card Number, the test card from the command line stands
            // in for the card a real pad would read from the customer.
            string number = values.TryGetValue("Card Number", out value) ? value : card;

            Dictionary<string, string> r = new Dictionary<string, string>();
            r["Transaction Type"] = parts[0];
            // The merchant and terminal IDs are fixed values here, while a real terminal answers
            // with the IDs it is set up with.
            r["Merchant ID"] = "100000000001";
            r["Terminal ID"] = "00000001";
            r["ECR Print Receipt"] = "1";

            if (type == "Reprint Receipt")
                return lastResponse ?? Reply(r, "Declined", "NO RECEIPT");
            if (type == "Settlement")
            {
                if (batch.Count == 0)
                    return Reply(r, "Batch Empty", "BATCH EMPTY");
                r["Batch Totals"] = string.Concat(batch.Select(kv => kv.Key + ": " + kv.Value[0] + " for " + (kv.Value[1] / 100m).ToString("F2") + Environment.NewLine));
                batch.Clear();
                return Reply(r, "Approved", "BATCH CLOSED");
            }

            r["Account Number"] = new string('*', Math.Max(0, number.Length - 4)) + number.Substring(Math.Max(0, number.Length - 4));
            r["Transaction Amount"] = amount.ToString();
            string cardType = "Gift Card";
            string status = "Approved";
            if (type.StartsWith("Givex"))
            {
                r["Card Entry Mode"] = tables["EntryMode"]["Keyed"];
                r["CVM"] = tables["CVM"]["No CVM"];
                long balance;
                bool known = balances.TryGetValue(number, out balance);
                if (type == "Givex Activate" ? known : !known)
                    return Reply(r, "Declined", known ? "CARD ALREADY ACTIVE" : "UNKNOWN CARD");
                if (type == "Givex Redeem" || type == "Givex Return")
                {
                    if (amount > balance)
                    {
                        amount = balance;
                        r["Transaction Amount"] = amount.ToString();
                        status = "Partially Approved";
                    }
                    balance -= amount;
                }
                else if (type != "Givex Balance")
                    balance += amount;
                balances[number] = balance;
                r["Card Balance"] = balance.ToString();
            }
            else
            {
                bool credit = !values.TryGetValue("Card Type", out value) || Name("CardType", value) == "Credit";
                cardType = credit ? "Credit" : "Debit";
                // The entry mode is always Swiped for credit and debit, and Keyed for gift cards,
                // whatever happened at the pad; a real terminal reports how the card was actually
                // entered.
                r["Card Entry Mode"] = tables["EntryMode"]["Swiped"];
                r["CVM"] = tables["CVM"][credit ? "Signature Required" : "PIN"];
                if (number != card || amount > limit)
                    return Reply(r, "Declined", "DECLINED");
            }
            r["Transaction Card Type"] = tables["CardType"][cardType];
            r["Auth Number"] = (++authNumber).ToString();
            r["Reference Number"] = authNumber.ToString("D8");
            if (type != "Givex Balance")
            {
                long[] totals;
                if (!batch.TryGetValue(cardType, out totals))
                    batch[cardType] = totals = new long[2];
                totals[0]++;
                totals[1] += type == "Return" ? -amount : amount;
            }
            return Reply(r, status, status.ToUpper());
        }

        string Reply(Dictionary<string, string> r, string status, string text)
        {
            r["Transaction Status"] = tables["TransactionStatus"][status];
            r["Host Response Text"] = text;
            string response = r["Transaction Type"] + string.Concat(r.Select(kv => FS + fields[kv.Key] + kv.Value));
            string type = Name("TransactionType", r["Transaction Type"]);
            if (type != "Settlement" && type != "Reprint Receipt")
                lastResponse = response;
            return response;
        }
    }
}
