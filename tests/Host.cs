using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using QSRulesInterface;

namespace Tests
{
    /// <summary>
    /// A fresh host stand-in session on its own database, and a PIN pad stand-in to point it at.
    /// </summary>
    public static class Host
    {
        public const string Card = "4111111111111111";

        public static POS.Session NewSession(int registerID = 1, int cashierID = 1)
        {
            return new POS.Session(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"), registerID, cashierID);
        }

        /// <summary>
        /// The registry of a till: the host's Hooks key, then the add-in's keys from HooksIn.
        /// </summary>
        public static void Till()
        {
            POS.Program.CreateHooksKey();
            RunHooksIn("Q");
        }

        public static void RunHooksIn(string arguments)
        {
            // Mono's registry is cached per process, so the built HooksIn.exe runs in this one.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "HooksIn.exe");
            Assembly.LoadFrom(exe).EntryPoint.Invoke(null, new object[] { arguments.Split(' ') });
        }

        public static QSSession Qs(POS.Session session)
        {
            return new QSSession(session, "RMSPaymentAddinSettings");
        }

        /// <summary>
        /// Starts a PIN pad stand-in approving the test card up to limit cents and points this
        /// register's settings at it.
        /// </summary>
        public static QSSession WithPinPad(POS.Session session, long limit = 100000)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            PinPad.Program pinPad = new PinPad.Program(Card, limit);
            new Thread(() => pinPad.Serve(listener)) { IsBackground = true }.Start();
            QSSession qs = Qs(session);
            qs.SetRSetting("Use COM Port", "false");
            qs.SetRSetting("PINPad IP", "127.0.0.1");
            qs.SetRSetting("PINPad Port", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            return qs;
        }

        /// <summary>
        /// Runs action with Givex.txt beside the add-in.
        /// </summary>
        public static void WithGivexTxt(Action action)
        {
            string givex = Path.Combine(Path.GetDirectoryName(typeof(RMSPaymentAddin.PaymentBridge).Assembly.Location), "Givex.txt");
            File.WriteAllText(givex, "");
            try
            {
                action();
            }
            finally
            {
                File.Delete(givex);
            }
        }

        /// <summary>
        /// What the host's printers and console print while action runs.
        /// </summary>
        public static string Printed(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(sw));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return sw.ToString();
        }
    }
}
