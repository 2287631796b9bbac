// Stands in for the POS host program. It creates the add-in's classes by ProgId (here the full
// class name in a DLL beside POS.exe) and calls Process(session) for the hooks registered under
// the host's Hooks key and for its custom buttons:
//   POS.exe start                          the Start POS hooks
//   POS.exe button <Command>               a custom button, e.g. RMSPaymentAddin.PaymentBridge
//   POS.exe sale <items> pay <tenders>     one sale; an item is CODE:price[:quantity], a tender
//                                          CODE:amount (a negative amount goes out)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace POS
{
    public static class Program
    {
        public const string HooksKey = @"SOFTWARE\Microsoft\Retail Management System\Store Operations\Hooks";
        const int PrintReceipt = 1, TenderBegin = 2, StartPOS = 7, TenderEnd = 15;

        [STAThread]
        public static int Main(string[] args)
        {
            CreateHooksKey();

            Session session = new Session();
            string command = args.Length > 0 ? args[0] : "";
            if (command == "start")
                return CallHooks(session, StartPOS) ? 0 : 1;
            if (command == "button" && args.Length > 1)
            {
                if (session.Query("SELECT ID FROM CustomButtons WHERE Command = @p0", args[1]).Count == 0)
                {
                    Console.WriteLine("No custom button runs " + args[1] + ".");
                    return 1;
                }
                return Call(args[1], session) ? 0 : 1;
            }
            if (command == "sale")
                return Sale(session, args) ? 0 : 1;
            Console.WriteLine("Usage: POS.exe start | button <Command> | sale <CODE:price[:quantity]>... pay <CODE:amount>...");
            return 2;
        }

        static bool Sale(Session session, string[] args)
        {
            int pay = Array.IndexOf(args, "pay");
            List<Entry> entries = new List<Entry>();
            for (int i = 1; i < (pay < 0 ? args.Length : pay); i++)
            {
                string[] item = args[i].Split(':');
                entries.Add(new Entry(item[0], decimal.Parse(item[1], CultureInfo.InvariantCulture),
                    item.Length > 2 ? double.Parse(item[2], CultureInfo.InvariantCulture) : 1));
            }
            session.Transaction = session.NewTransaction(entries);
            for (int i = pay + 1; pay >= 0 && i < args.Length; i++)
            {
                string[] tender = args[i].Split(':');
                decimal amount = decimal.Parse(tender[1], CultureInfo.InvariantCulture);
                Tender t = session.Transaction.Tenders.All.Find(x => x.Code == tender[0]);
                if (t == null)
                {
                    Console.WriteLine("No tender has the code " + tender[0] + ".");
                    return false;
                }
                if (amount < 0)
                    t.AmountOut = -amount;
                else
                    t.AmountIn = amount;
            }

            if (!CallHooks(session, TenderBegin) || !CallHooks(session, TenderEnd))
            {
                Console.WriteLine("The sale was stopped.");
                return false;
            }
            session.SaveTransaction();
            CallHooks(session, PrintReceipt);

            Console.WriteLine("Receipt, transaction " + session.Transaction.TransactionNumber);
            foreach (Entry e in session.Transaction.Entries.All)
                Console.WriteLine(e.Item.ItemLookupCode + " " + e.Quantity + " x " + e.Price.ToString("F2") + (e.Comment != "" ? " " + e.Comment.Replace(Environment.NewLine, " ") : ""));
            foreach (Tender t in session.Transaction.Tenders.All)
                if (t.Used)
                    Console.WriteLine(t.Description + " " + (t.AmountIn - t.AmountOut).ToString("F2"));
            foreach (object text in session.Variables)
                if (text != null && text.ToString() != "")
                    Console.WriteLine(text);
            return true;
        }

        /// <summary>
        /// Makes the Hooks key, with no hooks, as the host's installation does.
        /// </summary>
        public static void CreateHooksKey()
        {
            RegistryKey hooks = Registry.LocalMachine.CreateSubKey(HooksKey);
            if (hooks.GetValue("Count") == null)
                hooks.SetValue("Count", "0");
        }

        /// <summary>
        /// Calls each hook of this type in the order of the Hooks key; the first false stops.
        /// </summary>
        public static bool CallHooks(Session session, int hookType)
        {
            RegistryKey hooks = Registry.LocalMachine.OpenSubKey(HooksKey);
            int count = Convert.ToInt32((string)hooks.GetValue("Count"));
            for (int i = 0; i < count; i++)
            {
                RegistryKey hook = hooks.OpenSubKey(i.ToString().PadLeft(3, '0'));
                if (hook != null && (string)hook.GetValue("HookType") == hookType.ToString() && !Call((string)hook.GetValue("ObjectName"), session))
                    return false;
            }
            return true;
        }

        public static bool Call(string progId, Session session)
        {
            foreach (string dll in Directory.GetFiles(Path.GetDirectoryName(typeof(Program).Assembly.Location), "*.dll"))
            {
                Type type = Assembly.LoadFrom(dll).GetType(progId);
                if (type != null)
                    return (bool)type.GetMethod("Process").Invoke(Activator.CreateInstance(type), new object[] { session });
            }
            Console.WriteLine("Cannot create the object " + progId + ".");
            return false;
        }
    }
}
