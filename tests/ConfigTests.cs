/*
 * Drives the PIN pad configuration dialog through its controls and checks what each save writes to
 * the store settings and the registry, and what a refused save leaves unwritten. Configure opens
 * the dialog for a given session and passes every window that opens, in order, to the handlers it
 * is given. Ethernet is the common handler: it fills the network fields, presses OK and closes the
 * form. A refused save shows a message box during the OK click, so tests that expect one pass
 * Ui.Ok as the next handler and read the message text from the returned list.
 */
using System.Windows.Forms;
using QSRulesInterface;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Host.Till() runs before each of them.
        /// </summary>
        public ConfigTests()
        {
            Host.Till();
        }

        static void Ethernet(Form f, string ip, string port)
        {
            Ui.Get<RadioButton>(f, "rbEthernet").Checked = true;
            Ui.Get<TextBox>(f, "tbIPAddress").Text = ip;
            Ui.Get<TextBox>(f, "tbPort").Text = port;
            Ui.Click(f, "btnOK");
            // The close comes after the click so the dialog also ends when validation showed a
            // message and kept the form open.
            Ui.Close(f);
        }

        static System.Collections.Generic.List<string> Configure(QSSession qs, params System.Action<Form>[] handlers)
        {
            // The returned list has one entry per window in the order they appeared, which is why
            // refusal messages are read from index 1, the box shown over the dialog.
            return Ui.Drive(() => new ConfigFrm { qs = qs }.ShowDialog(), handlers);
        }

        [Fact]
        public void PinPadSettings_SavesEthernetForThisRegister_AndRefusesAnotherRegistersIP()
        {
            POS.Session session = Host.NewSession();
            QSSession qs = Host.Qs(session);
            Configure(qs, f => Ethernet(f, "127.0.0.1", "9100"));

            // Settings written for register 1 are stored under an R001_ prefix, which is why the
            // port can be read back with GetSetting("R001_PINPad Port").
            Assert.Equal("false", qs.GetRSetting("Use COM Port"));
            Assert.Equal("127.0.0.1", qs.GetRSetting("PINPad IP"));
            Assert.Equal("9100", qs.GetSetting("R001_PINPad Port"));
            // The save also stores the dialog's session variable number and header option, here 1
            // and true, without the handler setting them.
            Assert.Equal("1", qs.GetSetting("Session Variable 1"));
            Assert.Equal("true", qs.GetSetting("Suppress Header"));

            // Register 2 of the same store, with register 1's address.
            var windows = Configure(Host.Qs(new POS.Session(DbOf(session), 2, 1)), f => Ethernet(f, "127.0.0.1", "9200"), Ui.Ok);
            // The address check compares against the IP already saved for register 1, and it names
            // that register's ID in the message.
            Assert.Contains("This IP Address is already in use by another register (ID = 1)", windows[1]);
            // The refused save writes nothing for register 2, so its prefixed port stays empty.
            Assert.Equal("", qs.GetSetting("R002_PINPad Port"));
        }

        static string DbOf(POS.Session session)
        {
            // Reads the session's dbPath member so that a second register can open the same store
            // database.
            return Ui.Get<string>(session, "dbPath");
        }

        [Fact]
        public void PinPadSettings_RefusesBadInput()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            // Each call opens a fresh dialog. An empty IP, a non-numeric port, and a second
            // session variable set to 1 (the same number as the first) each stop the save with
            // their own message.
            Assert.Contains("Must fill in all fields", Configure(qs, f => Ethernet(f, "", "9100"), Ui.Ok)[1]);
            Assert.Contains("Port must be numeric", Configure(qs, f => Ethernet(f, "127.0.0.1", "x"), Ui.Ok)[1]);
            Assert.Contains("cannot have the same number", Configure(qs, f =>
            {
                Ui.Get<NumericUpDown>(f, "nudSessionVar2").Value = 1;
                Ethernet(f, "127.0.0.1", "9100");
            }, Ui.Ok)[1]);
            // No handlers are given, so the test only checks that some recorded window for the
            // Host.NewSession(1, 2) session carries the administrator message.
            Assert.Contains(Configure(Host.Qs(Host.NewSession(1, 2))), w => w.Contains("Administrative rights are required."));
        }

        [Fact]
        public void PinPadSettings_SavesComSettings_AndAutoDetectReadsTheRegistry()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            // Writes the registry keys that auto-detect reads: the driver's Enum list points at a
            // USB device, and that device's parameters give its port name.
            Microsoft.Win32.RegistryKey services = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet");
            services.CreateSubKey(@"services\Ingenico_cdc_acm\Enum").SetValue("0", @"USB\VID_0B00");
            services.CreateSubKey(@"Enum\USB\VID_0B00\Device Parameters").SetValue("PortName", "COM7");
            Configure(qs, f =>
            {
                Ui.Get<RadioButton>(f, "rbCOM").Checked = true;
                Ui.Get<CheckBox>(f, "chkAutoDetect").Checked = true;
                Ui.Click(f, "btnOK");
                Ui.Close(f);
            });

            Assert.Equal("true", qs.GetRSetting("Use COM Port"));
            // Auto-detect reduces the port name COM7 to its number, 7.
            Assert.Equal("7", qs.GetRSetting("PINPad COM Port"));
            // The handler never set baud rate or parity, so these are the values the dialog saves
            // by itself for a COM connection.
            Assert.Equal("19200", qs.GetRSetting("PINPad Baud Rate"));
            Assert.Equal("Even", qs.GetRSetting("PINPad Parity"));
        }

        [Fact]
        public void PinPadSettings_OfflineDatabase_GoesToTheRegistry_AndItsConnectionFailureStopsTheSave()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            var windows = Configure(qs, f =>
            {
                Ui.Get<CheckBox>(f, "chkConfigureOffline").Checked = true;
                // A comma in the server name gives host and port in SQL Server form; with the
                // timeout set to 1 the connection attempt fails quickly.
                Ui.Get<TextBox>(f, "tbServer").Text = "127.0.0.1,1";
                Ui.Get<TextBox>(f, "tbDB").Text = "Store";
                Ui.Get<TextBox>(f, "tbUsername").Text = "sa";
                Ui.Get<TextBox>(f, "tbPassword").Text = "secret";
                Ui.Get<NumericUpDown>(f, "nudDBtimeout").Value = 1;
                Ethernet(f, "127.0.0.1", "9100");
            }, Ui.Ok);

            // The offline database fields reach the registry before the connection is tested, so
            // they stay there even though the save is stopped.
            Assert.Contains("Unable to connect to offline database. Cannot save settings.", windows[1]);
            Microsoft.Win32.RegistryKey addin = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Retail Management System\Add Ins\RMS Payment Addin");
            Assert.Equal("Store", addin.GetValue("Offline DB Database"));
            Assert.Equal("secret", ConfigFrm.Decode((string)addin.GetValue("Offline DB Password")));
            // The PIN pad IP stays empty because the failed connection stopped the rest of the
            // save.
            Assert.Equal("", qs.GetRSetting("PINPad IP"));

            // Loaded back checked; unchecked, the save removes them.
            Configure(qs, f =>
            {
                // The checkbox comes back checked because the form reads the offline values from
                // the registry when it loads.
                Assert.True(Ui.Get<CheckBox>(f, "chkConfigureOffline").Checked);
                Ui.Get<CheckBox>(f, "chkConfigureOffline").Checked = false;
                Ethernet(f, "127.0.0.1", "9100");
            });
            // With the box unchecked the save deletes the offline values, and with no connection
            // to test it saves the PIN pad settings too.
            Assert.Null(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Retail Management System\Add Ins\RMS Payment Addin").GetValue("Offline DB Server"));
            Assert.Equal("127.0.0.1", qs.GetRSetting("PINPad IP"));
        }
    }
}
