/*
 * Shows and saves the payment add-in's setup: how the PIN pad is connected (serial/USB port or IP
 * and port), receipt and printer options, and an optional offline SQL Server copy of the settings.
 * On load it reads every value through the qs session, plus the offline connection details from
 * the registry, into the controls. On OK it writes the offline details to the registry first, or
 * removes them. It then opens the offline database, creates its settings table if needed and
 * checks the fields. Every value goes to qs and, when an offline connection exists, also to that
 * table. Register-scoped values use names prefixed with the three-digit register ID.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace RMSPaymentAddin
{
    /// <summary>
    /// Dialog that fills itself in its Load handler and sets DialogResult.OK only after every
    /// setting has been written.
    /// </summary>
    public class ConfigFrm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Session supplying the cashier, register, settings and SQL access; it must be assigned
        /// before the form is shown, because the Load handler reads it first.
        /// </summary>
        public QSRulesInterface.QSSession qs;

        /// <summary>
        /// Number of random bytes that Encode appends before encrypting and that Decode strips
        /// after decrypting; the two must agree, so changing it makes stored passwords unreadable.
        /// </summary>
        const int saltLength = 32;

        /// <summary>
        /// Session-variable numbers read at load; the defaults 1 and 2 match the spin boxes'
        /// designer defaults.
        /// </summary>
        int OriginalSessionVar1 = 1;
        int OriginalSessionVar2 = 2;

        /// <summary>
        /// SQL Server connection string rebuilt by LoadOfflineSettings and UpdateConnectionString,
        /// and read by the OK and test-connection handlers.
        /// </summary>
        private string ConnectionString;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox tbIPAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox gbPrinter1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.NumericUpDown nudSessionVar2;
        private System.Windows.Forms.NumericUpDown nudSessionVar1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox gbEth;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkBold;
        private System.Windows.Forms.NumericUpDown nudMargin;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.CheckBox chkSuppressFooter;
        private System.Windows.Forms.CheckBox chkSuppressHeader;
        private System.Windows.Forms.GroupBox gbCOM;
        private System.Windows.Forms.Button btnDetect;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbCOMPort;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cbStopBits;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cbParity;
        private System.Windows.Forms.ComboBox cbBaudRate;
        private System.Windows.Forms.ComboBox cbDataBits;
        private System.Windows.Forms.RadioButton rbEthernet;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbCOM;
        private System.Windows.Forms.NumericUpDown nudPrinterWidth;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown nudReceiptWidth;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox gbPrinter2;
        private System.Windows.Forms.NumericUpDown nudPrinterWidth2;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox chkBold2;
        private System.Windows.Forms.NumericUpDown nudMargin2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox chkConfigureOffline;
        private System.Windows.Forms.GroupBox gbOffline;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Button btnTestDBConn;
        private System.Windows.Forms.Label lblUsername2;
        private System.Windows.Forms.Label lblDatabase2;
        private System.Windows.Forms.Label lblServerName2;
        private System.Windows.Forms.TextBox tbDB;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label lblPassword2;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.NumericUpDown nudDBtimeout;
        private System.Windows.Forms.GroupBox gbPreAuth;
        private System.Windows.Forms.ComboBox cbCategory;
        private System.Windows.Forms.Label label16;
        private CheckBox chkEnableLogging;
        private CheckBox chkExtraAdministrative;
        private CheckBox chkAutoDetect;

        /// <summary>
        /// Builds the controls only; no settings are read until the Load event.
        /// </summary>
        public ConfigFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies every stored setting into the controls, applying a default where a value is blank
        /// or cannot be parsed.
        /// </summary>
        private void ConfigFrm_Load(object sender, EventArgs e)
        {
            Icon = RMSPaymentAddin.Properties.Resources.tsys;

            // Non-admin cashiers get a message and the form closes before any setting is read.
            if (!qs.Cashier.IsAdmin)
            {
                MessageBox.Show("Administrative rights are required.", PaymentBridge.AddinName);
                this.Close();
                return;
            }
            // Only the exact strings "true" and "false" pick a mode; any other value leaves both
            // radio buttons unchecked, so both PIN pad groups stay hidden.
            string sCOM = qs.GetRSetting("Use COM Port");
            if (sCOM == "true")
            {
                rbCOM.Checked = true;
            }
            else if (sCOM == "false")
            {
                rbEthernet.Checked = true;
            }

            tbIPAddress.Text = qs.GetRSetting("PINPad IP");
            tbPort.Text = qs.GetRSetting("PINPad Port");

            // Any value other than "false", in any case, counts as on, so a blank value turns
            // auto-detect on.
            chkAutoDetect.Checked = (qs.GetRSetting("Auto Detect").ToLower() != "false");
            // The port is re-detected from the registry only in serial mode; otherwise the stored
            // port is shown with its prefix stripped, for example "COM3" becomes "3".
            if ((chkAutoDetect.Checked) && rbCOM.Checked)
            {
                btnDetect_Click(sender, e);
            }
            else
            {
                tbCOMPort.Text = qs.GetRSetting("PINPad COM Port").Replace("COM", "");
            }

            // Blank serial settings fall back to 19200 baud, Even parity, 7 data bits and 1 stop
            // bit.
            string s = qs.GetRSetting("PINPad Baud Rate");
            if (s != "")
            {
                cbBaudRate.SelectedItem = s;
            }
            else
            {
                cbBaudRate.SelectedItem = "19200";
            }
            s = qs.GetRSetting("PINPad Parity");
            if (s != "")
            {
                cbParity.SelectedItem = s;
            }
            else
            {
                cbParity.SelectedItem = "Even";
            }
            s = qs.GetRSetting("PINPad Data Bits");
            if (s != "")
            {
                cbDataBits.SelectedItem = s;
            }
            else
            {
                cbDataBits.SelectedItem = "7";
            }
            s = qs.GetRSetting("PINPad Stop Bits");
            if (s != "")
            {
                cbStopBits.SelectedItem = s;
            }
            else
            {
                cbStopBits.SelectedItem = "1";
            }

            // These store-wide values are read with GetSetting and written back with SetSetting,
            // whose offline copy carries no register prefix.
            string sKey1str = qs.GetSetting("Session Variable 1");
            string sKey2str = qs.GetSetting("Session Variable 2");
            // A non-numeric value, or one outside the spin boxes' 1–10 range, throws and is
            // ignored. Both lines share one try, so a bad first value also skips the second.
            try
            {
                nudSessionVar1.Value = OriginalSessionVar1 = Convert.ToInt32(sKey1str);
                nudSessionVar2.Value = OriginalSessionVar2 = Convert.ToInt32(sKey2str);
            }
            catch { }

            // As with auto-detect, any value except "false" turns bold on.
            chkBold.Checked = qs.GetRSetting("Bold Printer Text (1)").ToLower() != "false";
            chkBold2.Checked = qs.GetRSetting("Bold Printer Text (2)").ToLower() != "false";

            string sMargin;
            sMargin = qs.GetRSetting("Printer Left Margin (1)");
            try
            {
                nudMargin.Value = Convert.ToInt32(sMargin);
            }
            catch { }
            sMargin = qs.GetRSetting("Printer Left Margin (2)");
            try
            {
                nudMargin2.Value = Convert.ToInt32(sMargin);
            }
            catch { }

            string sSize;
            sSize = qs.GetRSetting("Printer Width (1)");
            try
            {
                nudPrinterWidth.Value = Convert.ToInt32(sSize);
            }
            catch { }
            sSize = qs.GetRSetting("Printer Width (2)");
            try
            {
                nudPrinterWidth2.Value = Convert.ToInt32(sSize);
            }
            catch { }
            sSize = qs.GetRSetting("Receipt Width");
            try
            {
                nudReceiptWidth.Value = Convert.ToInt32(sSize);
            }
            catch { }
            chkSuppressHeader.Checked = (qs.GetSetting("Suppress Header").ToLower() != "false");
            chkSuppressFooter.Checked = (qs.GetSetting("Suppress Footer").ToLower() != "false");
            chkEnableLogging.Checked = (qs.GetSetting("Logging").ToLower() != "false");
            // Unlike the checkboxes above, this one is on only for an exact "true", so a blank
            // value leaves it off.
            chkExtraAdministrative.Checked = (qs.GetSetting("Admin Required").ToLower()=="true");

            // The group titles show the register's printer names, replacing the designer captions.
            gbPrinter1.Text = "Printer 1: " + qs.Register.Printer1.PrinterName;
            gbPrinter2.Text = "Printer 2: " + qs.Register.Printer2.PrinterName;

            // The checkbox is ticked only when all five offline registry values were found.
            // Ticking it fires CheckedChanged, which enables the offline group.
            chkConfigureOffline.Checked = LoadOfflineSettings();
        }

        /// <summary>
        /// Sets Cancel explicitly and closes, so no settings are written.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Saves all settings: offline registry and connection first, then validation, then writes
        /// to qs and the offline table together.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // When offline is off, conn stays null and the SetSetting/SetRSetting helpers write to
            // qs only.
            bool bConfigOffline = chkConfigureOffline.Checked;
            SqlConnection conn = null;

            if (bConfigOffline)
            {
                // The connection string is built from the text boxes as they are now, not from the
                // values loaded at start.
                UpdateConnectionString();
                // Registry values are saved before the connection is tried; a failed save, such as
                // a password outside 2–18 characters, stops the whole OK.
                if (!SaveOfflineSettings())
                {
                    return;
                }

                try
                {
                    // The SqlConnection constructor parses the string, so a malformed string is
                    // caught here before any connection is attempted.
                    conn = new SqlConnection(ConnectionString);
                }
                catch
                {
                    MessageBox.Show("Unable to connect to offline database. Cannot save settings.", PaymentBridge.AddinName);
                    return;
                }
            }
            else
            {
                // Clearing the offline registry values never blocks the save; a failure only shows
                // a message.
                RemoveOfflineSettings();
            }

            // The finally below closes the offline connection on every exit from this block,
            // including the validation returns.
            try
            {
                if (conn != null)
                {
                    try
                    {
                        if (conn.State != System.Data.ConnectionState.Open)
                        {
                            conn.Open();
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Unable to connect to offline database. Cannot save settings.", PaymentBridge.AddinName);
                        return;
                    }
                    // The settings table must exist before any SetOffline* call inserts into it.
                    InitOfflineSettings(conn);
                }

                // Both session variables share the range 1–10 and must differ; for example, 3 and
                // 3 is rejected.
                if (nudSessionVar1.Value == nudSessionVar2.Value)
                {
                    MessageBox.Show("The session variables cannot have the same number", PaymentBridge.AddinName);
                    return;
                }

                // Widths may be 0 in the spin boxes (minimum 0), so zero is rejected here.
                if (nudPrinterWidth.Value == 0 || nudPrinterWidth2.Value == 0 || nudReceiptWidth.Value == 0)
                {
                    MessageBox.Show("Width must be greater than 0", PaymentBridge.AddinName);
                    return;
                }

                if (rbCOM.Checked)
                {
                    // With auto-detect on, the port is detected again at save time, so the stored
                    // port matches the device attached now.
                    if (chkAutoDetect.Checked)
                    {
                        btnDetect_Click(sender, e);
                    }
                    if (tbCOMPort.Text == "" || cbBaudRate.SelectedItem == null || cbParity.SelectedItem == null ||
                        cbDataBits.SelectedItem == null || cbStopBits.SelectedItem == null)
                    {
                        MessageBox.Show("Must fill in all fields", PaymentBridge.AddinName);
                        return;
                    }
                    try
                    {
                        // Parsed only to check that it is numeric; the stored value is the text as
                        // typed, without a "COM" prefix.
                        Convert.ToInt32(tbCOMPort.Text);
                    }
                    catch
                    {
                        MessageBox.Show("COM Port must be numeric", PaymentBridge.AddinName);
                        return;
                    }
                    SetRSetting(conn, "Use COM Port", "true");
                    SetRSetting(conn, "Auto Detect", chkAutoDetect.Checked.ToString().ToLower());
                    SetRSetting(conn, "PINPad COM Port", tbCOMPort.Text);
                    SetRSetting(conn, "PINPad Baud Rate", (string)cbBaudRate.SelectedItem);
                    SetRSetting(conn, "PINPad Parity", (string)cbParity.SelectedItem);
                    SetRSetting(conn, "PINPad Data Bits", (string)cbDataBits.SelectedItem);
                    SetRSetting(conn, "PINPad Stop Bits", (string)cbStopBits.SelectedItem);
                }
                else if (rbEthernet.Checked)
                {
                    if (tbIPAddress.Text == "" || tbPort.Text == "")
                    {
                        MessageBox.Show("Must fill in all fields", PaymentBridge.AddinName);
                        return;
                    }

                    // Looks for another register with the same PIN pad IP. Field names look like
                    // "R007_PINPad IP", so SUBSTRING(Field, 2, 3) yields "007", cast to 7. This
                    // register's own row is excluded by name, and single quotes in the IP are
                    // doubled.
                    qs.SQLCommand = "SELECT CAST(SUBSTRING(Field, 2, 3) AS INT)  FROM RMSPaymentAddinSettings" +
                        @"
                        WHERE Field LIKE 'R%_PINPad IP' AND Field <> 'R" + qs.Register.RegisterID.ToString("000") + 
                        "_PINPad IP' AND Setting = '" + tbIPAddress.Text.Trim().Replace("'", "''") + "'";
                    ADODB.Recordset rs = qs.ExecSQLRead();
                    int outRId = 0;
                    // Only the first matching row's register ID is used.
                    if (!rs.EOF)
                    {
                        outRId = ((Int32)rs.Fields[0].Value);
                    }
                    rs.Close();

                    // A nonzero ID means another register already stores this IP, so nothing is
                    // saved.
                    if (outRId != 0 && outRId != qs.Register.RegisterID)
                    {
                        MessageBox.Show("This IP Address is already in use by another register (ID = " + outRId.ToString() + ")", PaymentBridge.AddinName);
                        return;
                    }

                    try
                    {
                        Convert.ToInt32(tbPort.Text);
                    }
                    catch
                    {
                        MessageBox.Show("Port must be numeric", PaymentBridge.AddinName);
                        return;
                    }
                    // Ethernet mode writes only the mode flag, IP and port; the stored serial
                    // settings are left as they were.
                    SetRSetting(conn, "Use COM Port", "false");
                    SetRSetting(conn, "PINPad Port", tbPort.Text);
                    SetRSetting(conn, "PINPad IP", tbIPAddress.Text);
                }

                // These settings are written in both modes, each to qs and, when conn is set, to
                // the offline table.
                SetRSetting(conn, "Bold Printer Text (1)", chkBold.Checked.ToString().ToLower());
                SetRSetting(conn, "Bold Printer Text (2)", chkBold2.Checked.ToString().ToLower());
                // Decimal values from the spin boxes have no fraction here, so "2" rather than
                // "2.0" is stored.
                SetSetting(conn, "Session Variable 1", nudSessionVar1.Value.ToString());
                SetSetting(conn, "Session Variable 2", nudSessionVar2.Value.ToString());
                SetRSetting(conn, "Printer Left Margin (1)", nudMargin.Value.ToString());
                SetRSetting(conn, "Printer Left Margin (2)", nudMargin2.Value.ToString());
                SetRSetting(conn, "Printer Width (1)", nudPrinterWidth.Value.ToString());
                SetRSetting(conn, "Printer Width (2)", nudPrinterWidth2.Value.ToString());
                SetRSetting(conn, "Receipt Width", nudReceiptWidth.Value.ToString());
                SetSetting(conn, "Suppress Header", chkSuppressHeader.Checked.ToString().ToLower());
                SetSetting(conn, "Suppress Footer", chkSuppressFooter.Checked.ToString().ToLower());
                SetSetting(conn, "Logging", chkEnableLogging.Checked.ToString().ToLower());
                SetSetting(conn, "Admin Required", chkExtraAdministrative.Checked.ToString().ToLower());
            }
            catch (Exception ex)
            {
                // Any SQL or settings error ends the save with a message; settings already written
                // before the error stay written.
                MessageBox.Show("There was an error:\n" + ex.Message, PaymentBridge.AddinName);
                return;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }

            // Only a save that reaches this point returns OK.
            Cursor.Current = Cursors.Default;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Each radio button's change event re-lays out the PIN pad groups.
        /// </summary>
        private void rbEthernet_CheckedChanged(object sender, EventArgs e)
        {
            SwitchMode();
        }

        private void rbCOM_CheckedChanged(object sender, EventArgs e)
        {
            SwitchMode();
        }

        /// <summary>
        /// Shows the group for the chosen connection and moves it to the same point (12, 67), so
        /// the visible group always fills that slot. When neither radio is checked, neither group
        /// is shown.
        /// </summary>
        private void SwitchMode()
        {
            if (rbCOM.Checked)
            {
                gbEth.Visible = false;
                gbCOM.Visible = true;
                gbCOM.Location = new System.Drawing.Point(12, 67);
            }
            if (rbEthernet.Checked)
            {
                gbEth.Visible = true;
                gbCOM.Visible = false;
                gbEth.Location = new System.Drawing.Point(12, 67);
            }
        }

        /// <summary>
        /// Reads the serial port name of the USB PIN pad from the Windows registry and shows only
        /// its number in the COM port box.
        /// </summary>
        private void btnDetect_Click(object sender, EventArgs e)
        {
            string com = "";
            try
            {
                // Walks HKLM\SYSTEM\CurrentControlSet\services\<driver>\Enum, whose value "0"
                // holds the device instance path. That path then leads under
                // CurrentControlSet\Enum to "Device Parameters"\PortName.
                RegistryKey lm = Registry.LocalMachine;
                RegistryKey services = lm.OpenSubKey("SYSTEM").OpenSubKey("CurrentControlSet");
                // OpenSubKey returns null for a missing key, so a missing key ends in an exception
                // that the catch turns into the "Unable to connect" message.
                object o = services.OpenSubKey("services").OpenSubKey("Ingenico_cdc_acm").OpenSubKey("Enum").GetValue("0");
                string cdc_acm = "";
                if (o != null)
                {
                    cdc_acm = (string)o;
                }
                object oo = services.OpenSubKey("Enum").OpenSubKey(cdc_acm).OpenSubKey("Device Parameters").GetValue("PortName");
                if (oo != null)
                {
                    com = (string)oo;
                }
                // A missing PortName leaves com empty and clears the box; "COM5" becomes "5".
                tbCOMPort.Text = com.Replace("COM", "");
            }
            catch { MessageBox.Show("Unable to connect to PIN Pad", PaymentBridge.AddinName); }
        }

        /// <summary>
        /// With auto-detect on, the port box is read-only and the manual Detect button is disabled,
        /// so the port can come only from the registry.
        /// </summary>
        private void chkAutoDetect_CheckedChanged(object sender, EventArgs e)
        {
            btnDetect.Enabled = !chkAutoDetect.Checked;
            tbCOMPort.ReadOnly = chkAutoDetect.Checked;
        }

        /// <summary>
        /// The offline connection fields can be edited only while offline configuration is ticked.
        /// </summary>
        private void chkConfigureOffline_CheckedChanged(object sender, EventArgs e)
        {
            gbOffline.Enabled = chkConfigureOffline.Checked;
        }

        /// <summary>
        /// Tests the offline database with the values now in the fields, without saving them.
        /// </summary>
        private void btnTestDBConn_Click(object sender, EventArgs e)
        {
            // The spin box value feeds both the connect timeout in the string and the command
            // timeout below.
            UpdateConnectionString();
            SqlConnection conn = new SqlConnection(ConnectionString);

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = (int)nudDBtimeout.Value;
                // Any cheap query on a system table will do; success is reported only when it
                // returns a row, and any exception counts as failure.
                command.CommandText = "SELECT TOP 1 ID FROM sysobjects";
                SqlDataReader results = command.ExecuteReader();
                if (results.HasRows)
                {
                    MessageBox.Show("Database connection made successfully", PaymentBridge.AddinName);
                }
                results.Close();
                return;
            }
            catch (Exception)
            {
                MessageBox.Show("Database connection failed", PaymentBridge.AddinName);
                return;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Fills the offline fields and ConnectionString from the registry. Returns true only when
        /// all five values exist and nothing throws. Missing SOFTWARE or product keys show a
        /// message; missing add-in keys fail silently.
        /// </summary>
        private bool LoadOfflineSettings()
        {
            // Set to false for each missing value, while the rest are still loaded and shown.
            bool bAllSettingsLoaded = true;

            try
            {
                RegistryKey regLM = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                if (regLM == null)
                {
                    MessageBox.Show("There appears to be a serious problem in the registry. Cannot load registry settings.");
                    return false;
                }

                regLM = regLM.OpenSubKey("Microsoft").OpenSubKey("Retail Management System");
                if (regLM == null)
                {
                    MessageBox.Show("There appears to be a problem in the registry. Cannot load registry settings.");
                    return false;
                }

                // An absent add-in key just means offline mode was never configured, so no message
                // is shown.
                RegistryKey rk = regLM.OpenSubKey("Add Ins");
                if (rk == null)
                {
                    return false;
                }

                rk = rk.OpenSubKey("RMS Payment Addin");
                if (rk == null)
                {
                    return false;
                }

                string sUsername = "";
                string sPassword = "";
                string sServer = "";
                string sDatabase = "";
                string sDBTimeout = "30";

                // The stored password is the Encode output; Decode gives "" for text that is not
                // base64.
                object val = rk.GetValue("Offline DB Password");
                if (val != null)
                {
                    sPassword = Decode((string)val);
                }
                else { bAllSettingsLoaded = false; }

                val = rk.GetValue("Offline DB Username");
                if (val != null)
                {
                    sUsername = (string)val;
                }
                else { bAllSettingsLoaded = false; }

                val = rk.GetValue("Offline DB Server");
                if (val != null)
                {
                    sServer = (string)val;
                }
                else { bAllSettingsLoaded = false; }

                val = rk.GetValue("Offline DB Database");
                if (val != null)
                {
                    sDatabase = (string)val;
                }
                else { bAllSettingsLoaded = false; }

                // A missing timeout keeps 30 seconds but still marks the load incomplete.
                val = rk.GetValue("Offline DB Timeout");
                sDBTimeout = "30";
                if (val != null)
                {
                    sDBTimeout = (string)val;
                }
                else { bAllSettingsLoaded = false; }

                // Same format as UpdateConnectionString, so loaded and edited values produce
                // matching strings.
                ConnectionString = "integrated security=false;User ID="
                        + sUsername
                        + ";server=" + sServer
                        + ";Password=" + sPassword
                        + ";persist security info=False;Database=" + sDatabase
                        + ";Connect Timeout=" + sDBTimeout + ";";

                tbDB.Text = sDatabase;
                tbPassword.Text = sPassword;
                tbServer.Text = sServer;
                tbUsername.Text = sUsername;
                // A non-numeric timeout, or one above the spin box's maximum of 100000, throws and
                // is reported by the catch below.
                nudDBtimeout.Value = Convert.ToDecimal(sDBTimeout);
            }
            catch(Exception e)
            {
                MessageBox.Show("There was an error reading from the registry. Please ensure permissions are properly set. " + e.Message);
                return false;
            }

            return bAllSettingsLoaded;
        }

        /// <summary>
        /// Writes the five offline values to the add-in's registry key. Returns false, after a
        /// message, when the password length is out of range or the key cannot be written.
        /// </summary>
        private bool SaveOfflineSettings()
        {
            string sPassword = tbPassword.Text;
            // Passwords must be 2 to 18 characters long.
            if (sPassword.Length < 2)
            {
                MessageBox.Show("password must be longer", PaymentBridge.AddinName);
                return false;
            }
            if (sPassword.Length > 18)
            {
                MessageBox.Show("password is too long", PaymentBridge.AddinName);
                return false;
            }

            // Perform encryption
            string sPasswordE = Encode(sPassword);

            // The other four values are stored as plain strings; only the password is encoded.
            string sDatabase = tbDB.Text;
            string sServer = tbServer.Text;
            string sUsername = tbUsername.Text;
            string sDBTimeout = nudDBtimeout.Value.ToString();

            try
            {
                // The last key is opened writable; if any key in the path is missing, OpenSubKey
                // returns null and the next call throws into the catch.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft")
                    .OpenSubKey("Retail Management System").OpenSubKey("Add Ins").OpenSubKey("RMS Payment Addin", true);

                rk.SetValue("Offline DB Password", sPasswordE);
                rk.SetValue("Offline DB Username", sUsername);
                rk.SetValue("Offline DB Server", sServer);
                rk.SetValue("Offline DB Database", sDatabase);
                rk.SetValue("Offline DB Timeout", sDBTimeout);
            }
            catch
            {
                MessageBox.Show("Cannot save to the registry. Please ensure you have Administrator rights to make the changes", PaymentBridge.AddinName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes the five offline values. throwOnMissingValue is false, so values that are
        /// already gone cause no error.
        /// </summary>
        private void RemoveOfflineSettings()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft")
                    .OpenSubKey("Retail Management System").OpenSubKey("Add Ins").OpenSubKey("RMS Payment Addin", true);

                rk.DeleteValue("Offline DB Password", false);
                rk.DeleteValue("Offline DB Username", false);
                rk.DeleteValue("Offline DB Server", false);
                rk.DeleteValue("Offline DB Database", false);
                rk.DeleteValue("Offline DB Timeout", false);
            }
            catch
            {
                MessageBox.Show("Cannot save to the registry. Please ensure you have Administrator rights to make the changes", PaymentBridge.AddinName);
            }
        }

        /// <summary>
        /// Builds a SQL Server login string from the offline fields. For example, server "POS1",
        /// database "Store" and timeout 30 give "...;server=POS1;...;Database=Store;Connect
        /// Timeout=30;".
        /// </summary>
        public void UpdateConnectionString()
        {
            string sUsername = tbUsername.Text;
            string sPassword = tbPassword.Text;
            string sServer = tbServer.Text;
            string sDatabase = tbDB.Text;
            string sTimeout = nudDBtimeout.Value.ToString();

            ConnectionString = "integrated security=false;User ID="
                        + sUsername
                        + ";server=" + sServer
                        + ";Password=" + sPassword
                        + ";persist security info=False;Database=" + sDatabase
                        + ";Connect Timeout=" + sTimeout + ";";
        }
        /// <summary>
        /// Turns the password into the base64 text stored in the registry, using Triple DES in ECB
        /// mode with PKCS7 padding and the same 16-byte key that Decode uses.
        /// </summary>
        private static string Encode(string instr)
        {
            byte[] DESkey = new byte[16] {0x01,0x02,0x03,0x04,
                           0x05,0x06,0x07,0x08,
                           0x09,0x0A,0x0B,0x0C,
                           0x0D,0x0E,0x0F,0x10 };
            //Encrypt the string using the Triple DES algorithm and a fixed key
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(instr);

            // Pad the string
            byte[] passWithSaltBytes;
            // Fresh random salt on each call, so saving the same password twice stores different
            // text.
            byte[] salt = new byte[saltLength];
            RandomNumberGenerator.Create().GetBytes(salt);

            // Layout is password bytes followed by salt. An 8-character ASCII password gives 8 +
            // 32 = 40 bytes; padding adds a full 8-byte block, making 48 bytes, which is 64 base64
            // characters.
            passWithSaltBytes = new byte[toEncryptArray.Length + salt.Length];
            System.Buffer.BlockCopy(toEncryptArray, 0, passWithSaltBytes, 0, toEncryptArray.Length);
            System.Buffer.BlockCopy(salt, 0, passWithSaltBytes, toEncryptArray.Length, salt.Length);

            //Create the provider with the key and mode to use
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider()
            {
                Key = DESkey,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // The whole buffer is encrypted in one final block call.
            byte[] resArray = tdes.CreateEncryptor().TransformFinalBlock(passWithSaltBytes, 0, passWithSaltBytes.Length);
            tdes.Clear();
            //Return the encrypted data as an base64 encoded string
            return Convert.ToBase64String(resArray, 0, resArray.Length);
        }

        /// <summary>
        /// Reverses Encode: base64 to bytes, decrypt, then drop the trailing salt and read the rest
        /// as UTF-8.
        /// </summary>
        public static string Decode(string instr)
        {
            byte[] DESkey = new byte[16] {0x01,0x02,0x03,0x04,
                           0x05,0x06,0x07,0x08,
                           0x09,0x0A,0x0B,0x0C,
                           0x0D,0x0E,0x0F,0x10 };
            byte[] toDecryptArray;
            //Decrypt the string using the Triple DES algorithm and a fixed key
            try
            {
                // Input that is not base64 returns "" rather than throwing; decryption errors
                // further down do reach the caller.
                toDecryptArray = System.Convert.FromBase64String(instr);
            }
            catch
            {
                return "";
            }

            //Create the provider with the key and mode to use, use them to decode an encrypted string into an unencrypted one
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider()
            {
                Key = DESkey,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // Decrypting removes the PKCS7 padding, leaving password plus salt, for example 48
            // bytes back to 40.
            byte[] passWithSaltBytes = tdes.CreateDecryptor()
                .TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            tdes.Clear();

            // extract actual pass
            byte[] plainBytes = new byte[passWithSaltBytes.Length - saltLength];
            // Keeps everything before the last saltLength bytes: 40 - 32 = 8 password bytes.
            System.Buffer.BlockCopy(passWithSaltBytes, 0, plainBytes, 0, passWithSaltBytes.Length - saltLength);

            //Return the unencrypted parameter string
            return Encoding.UTF8.GetString(plainBytes);
        }

        /// <summary>
        /// Creates the offline settings table, named by qs.sSettingsTableName, only when no user
        /// table with that name exists yet, so repeated saves are harmless.
        /// </summary>
        private void InitOfflineSettings(SqlConnection conn)
        {
            SqlCommand command = conn.CreateCommand();

            // StoreID defaults to 0; Field and Setting hold the name/value pairs that
            // SetOfflineSetting upserts.
            command.CommandText = "IF NOT EXISTS (SELECT top 1 id FROM sysobjects " +
                "WHERE id = object_id(N'[dbo].[" + qs.sSettingsTableName + "]') " +
                "AND OBJECTPROPERTY(id, N'IsUserTable') = 1) " + 
                "CREATE TABLE " + qs.sSettingsTableName + " (" +
                "ID INT IDENTITY, " +
                "StoreID INT DEFAULT 0, " +
                "Field NVARCHAR(512), " +
                "Setting NVARCHAR(512), " +
                "DBTimeStamp TIMESTAMP)";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts or updates one row keyed by Field, with StoreID taken from the offline
        /// database's Configuration table.
        /// </summary>
        private void SetOfflineSetting(SqlConnection conn, string sField, string sSetting)
        {
            // A null value is stored as an empty string.
            if (sSetting == null)
            {
                sSetting = "";
            }

            SqlCommand command = conn.CreateCommand();

            // Inserts when no row has this Field, otherwise updates it. Only the table name is
            // concatenated; the field and value go in as NVarChar parameters.
            command.CommandText = "IF NOT EXISTS (SELECT ID FROM " + qs.sSettingsTableName + " WHERE Field = @FLD) " +
            "INSERT INTO " + qs.sSettingsTableName +
            " (Field, Setting, StoreID) VALUES (@FLD, @VAL, (SELECT StoreID FROM Configuration)) " +
            "ELSE UPDATE " + qs.sSettingsTableName + " SET Setting = @VAL, StoreID = (SELECT StoreID FROM Configuration) WHERE Field = @FLD";
            command.Parameters.Add("@FLD", System.Data.SqlDbType.NVarChar).Value = sField;
            command.Parameters.Add("@VAL", System.Data.SqlDbType.NVarChar).Value = sSetting;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Prefixes the field with "R", the zero-padded three-digit register ID and "_": register 7
        /// and "Receipt Width" give "R007_Receipt Width", the form the IP check in the OK handler
        /// parses.
        /// </summary>
        private void SetOfflineRSetting(SqlConnection conn, string sField, string sSetting)
        {
            SetOfflineSetting(conn, "R" + qs.Register.RegisterID.ToString().PadLeft(3, '0') +
                "_" + sField, sSetting);
        }

        /// <summary>
        /// Writes a store-wide setting through qs, then mirrors it to the offline table when a
        /// connection is supplied.
        /// </summary>
        private void SetSetting(SqlConnection conn, string sField, string sSetting)
        {
            qs.SetSetting(sField, sSetting);
            if (conn != null)
            {
                SetOfflineSetting(conn, sField, sSetting);
            }
        }
        /// <summary>
        /// Register-scoped version: qs.SetRSetting, then the R###_-prefixed offline row when conn
        /// is not null.
        /// </summary>
        private void SetRSetting(SqlConnection conn, string sField, string sSetting)
        {
            qs.SetRSetting(sField, sSetting);
            if (conn != null)
            {
                SetOfflineRSetting(conn, sField, sSetting);
            }
        }

        /// <summary>
        /// Disposes the designer container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and sets their defaults: widths 40, margins 0–255,
        /// session variables 1 and 2 within 1–10, timeout 30 up to 100000, and auto-detect on. Both
        /// PIN pad groups start hidden, the offline group disabled and the pre-auth group hidden;
        /// the Load handler then overrides these from stored settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbIPAddress = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbPrinter1 = new System.Windows.Forms.GroupBox();
            this.nudPrinterWidth = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.chkBold = new System.Windows.Forms.CheckBox();
            this.nudMargin = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.nudReceiptWidth = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.chkSuppressFooter = new System.Windows.Forms.CheckBox();
            this.chkSuppressHeader = new System.Windows.Forms.CheckBox();
            this.nudSessionVar2 = new System.Windows.Forms.NumericUpDown();
            this.nudSessionVar1 = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.gbEth = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.gbCOM = new System.Windows.Forms.GroupBox();
            this.chkAutoDetect = new System.Windows.Forms.CheckBox();
            this.btnDetect = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.tbCOMPort = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.cbStopBits = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbParity = new System.Windows.Forms.ComboBox();
            this.cbBaudRate = new System.Windows.Forms.ComboBox();
            this.cbDataBits = new System.Windows.Forms.ComboBox();
            this.rbEthernet = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbCOM = new System.Windows.Forms.RadioButton();
            this.gbPrinter2 = new System.Windows.Forms.GroupBox();
            this.nudPrinterWidth2 = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.chkBold2 = new System.Windows.Forms.CheckBox();
            this.nudMargin2 = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.chkConfigureOffline = new System.Windows.Forms.CheckBox();
            this.gbOffline = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.nudDBtimeout = new System.Windows.Forms.NumericUpDown();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.btnTestDBConn = new System.Windows.Forms.Button();
            this.lblUsername2 = new System.Windows.Forms.Label();
            this.lblDatabase2 = new System.Windows.Forms.Label();
            this.lblServerName2 = new System.Windows.Forms.Label();
            this.tbDB = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.lblPassword2 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.gbPreAuth = new System.Windows.Forms.GroupBox();
            this.cbCategory = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.chkEnableLogging = new System.Windows.Forms.CheckBox();
            this.chkExtraAdministrative = new System.Windows.Forms.CheckBox();
            this.gbPrinter1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrinterWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMargin)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudReceiptWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSessionVar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSessionVar1)).BeginInit();
            this.gbEth.SuspendLayout();
            this.gbCOM.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.gbPrinter2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrinterWidth2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMargin2)).BeginInit();
            this.gbOffline.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDBtimeout)).BeginInit();
            this.gbPreAuth.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbIPAddress
            // 
            this.tbIPAddress.Location = new System.Drawing.Point(78, 19);
            this.tbIPAddress.Name = "tbIPAddress";
            this.tbIPAddress.Size = new System.Drawing.Size(90, 20);
            this.tbIPAddress.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "IP Address:";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnOK.Location = new System.Drawing.Point(372, 308);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 18;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(470, 308);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gbPrinter1
            // 
            this.gbPrinter1.Controls.Add(this.nudPrinterWidth);
            this.gbPrinter1.Controls.Add(this.label10);
            this.gbPrinter1.Controls.Add(this.chkBold);
            this.gbPrinter1.Controls.Add(this.nudMargin);
            this.gbPrinter1.Controls.Add(this.label2);
            this.gbPrinter1.Location = new System.Drawing.Point(197, 138);
            this.gbPrinter1.Name = "gbPrinter1";
            this.gbPrinter1.Size = new System.Drawing.Size(259, 79);
            this.gbPrinter1.TabIndex = 23;
            this.gbPrinter1.TabStop = false;
            this.gbPrinter1.Text = "RMS Printer 1 Additional Settings";
            // 
            // nudPrinterWidth
            // 
            this.nudPrinterWidth.Location = new System.Drawing.Point(135, 50);
            this.nudPrinterWidth.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudPrinterWidth.Name = "nudPrinterWidth";
            this.nudPrinterWidth.Size = new System.Drawing.Size(43, 20);
            this.nudPrinterWidth.TabIndex = 29;
            this.nudPrinterWidth.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(7, 52);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(123, 13);
            this.label10.TabIndex = 28;
            this.label10.Text = "Receipt width (columns):";
            // 
            // chkBold
            // 
            this.chkBold.AutoSize = true;
            this.chkBold.Checked = true;
            this.chkBold.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBold.Location = new System.Drawing.Point(186, 23);
            this.chkBold.Name = "chkBold";
            this.chkBold.Size = new System.Drawing.Size(67, 17);
            this.chkBold.TabIndex = 25;
            this.chkBold.Text = "Bold text";
            this.chkBold.UseVisualStyleBackColor = true;
            // 
            // nudMargin
            // 
            this.nudMargin.Location = new System.Drawing.Point(135, 21);
            this.nudMargin.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudMargin.Name = "nudMargin";
            this.nudMargin.Size = new System.Drawing.Size(43, 20);
            this.nudMargin.TabIndex = 24;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 13);
            this.label2.TabIndex = 22;
            this.label2.Text = "Left margin (columns):";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.nudReceiptWidth);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.chkSuppressFooter);
            this.groupBox4.Controls.Add(this.chkSuppressHeader);
            this.groupBox4.Controls.Add(this.nudSessionVar2);
            this.groupBox4.Controls.Add(this.nudSessionVar1);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Location = new System.Drawing.Point(197, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(259, 120);
            this.groupBox4.TabIndex = 22;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "RMS Receipt Options";
            // 
            // nudReceiptWidth
            // 
            this.nudReceiptWidth.Location = new System.Drawing.Point(144, 46);
            this.nudReceiptWidth.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudReceiptWidth.Name = "nudReceiptWidth";
            this.nudReceiptWidth.Size = new System.Drawing.Size(43, 20);
            this.nudReceiptWidth.TabIndex = 27;
            this.nudReceiptWidth.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 49);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(123, 13);
            this.label9.TabIndex = 26;
            this.label9.Text = "Receipt width (columns):";
            // 
            // chkSuppressFooter
            // 
            this.chkSuppressFooter.AutoSize = true;
            this.chkSuppressFooter.Checked = true;
            this.chkSuppressFooter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSuppressFooter.Location = new System.Drawing.Point(13, 96);
            this.chkSuppressFooter.Name = "chkSuppressFooter";
            this.chkSuppressFooter.Size = new System.Drawing.Size(157, 17);
            this.chkSuppressFooter.TabIndex = 24;
            this.chkSuppressFooter.Text = "Suppress credit/debit footer";
            this.chkSuppressFooter.UseVisualStyleBackColor = true;
            // 
            // chkSuppressHeader
            // 
            this.chkSuppressHeader.AutoSize = true;
            this.chkSuppressHeader.Checked = true;
            this.chkSuppressHeader.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSuppressHeader.Location = new System.Drawing.Point(13, 72);
            this.chkSuppressHeader.Name = "chkSuppressHeader";
            this.chkSuppressHeader.Size = new System.Drawing.Size(163, 17);
            this.chkSuppressHeader.TabIndex = 23;
            this.chkSuppressHeader.Text = "Suppress credit/debit header";
            this.chkSuppressHeader.UseVisualStyleBackColor = true;
            // 
            // nudSessionVar2
            // 
            this.nudSessionVar2.Location = new System.Drawing.Point(201, 17);
            this.nudSessionVar2.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudSessionVar2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSessionVar2.Name = "nudSessionVar2";
            this.nudSessionVar2.Size = new System.Drawing.Size(43, 20);
            this.nudSessionVar2.TabIndex = 22;
            this.nudSessionVar2.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // nudSessionVar1
            // 
            this.nudSessionVar1.Location = new System.Drawing.Point(144, 17);
            this.nudSessionVar1.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudSessionVar1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSessionVar1.Name = "nudSessionVar1";
            this.nudSessionVar1.Size = new System.Drawing.Size(43, 20);
            this.nudSessionVar1.TabIndex = 21;
            this.nudSessionVar1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 22);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(124, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Session variables to use:";
            // 
            // gbEth
            // 
            this.gbEth.Controls.Add(this.label3);
            this.gbEth.Controls.Add(this.tbPort);
            this.gbEth.Controls.Add(this.label1);
            this.gbEth.Controls.Add(this.tbIPAddress);
            this.gbEth.Location = new System.Drawing.Point(12, 76);
            this.gbEth.Name = "gbEth";
            this.gbEth.Size = new System.Drawing.Size(179, 76);
            this.gbEth.TabIndex = 24;
            this.gbEth.TabStop = false;
            this.gbEth.Text = "PIN Pad Settings";
            this.gbEth.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Port:";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(78, 45);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(47, 20);
            this.tbPort.TabIndex = 2;
            // 
            // gbCOM
            // 
            this.gbCOM.Controls.Add(this.chkAutoDetect);
            this.gbCOM.Controls.Add(this.btnDetect);
            this.gbCOM.Controls.Add(this.label4);
            this.gbCOM.Controls.Add(this.tbCOMPort);
            this.gbCOM.Controls.Add(this.label5);
            this.gbCOM.Controls.Add(this.label6);
            this.gbCOM.Controls.Add(this.label7);
            this.gbCOM.Controls.Add(this.cbStopBits);
            this.gbCOM.Controls.Add(this.label8);
            this.gbCOM.Controls.Add(this.cbParity);
            this.gbCOM.Controls.Add(this.cbBaudRate);
            this.gbCOM.Controls.Add(this.cbDataBits);
            this.gbCOM.Location = new System.Drawing.Point(12, 67);
            this.gbCOM.Name = "gbCOM";
            this.gbCOM.Size = new System.Drawing.Size(179, 205);
            this.gbCOM.TabIndex = 25;
            this.gbCOM.TabStop = false;
            this.gbCOM.Text = "PIN Pad Settings";
            this.gbCOM.Visible = false;
            // 
            // chkAutoDetect
            // 
            this.chkAutoDetect.AutoSize = true;
            this.chkAutoDetect.Checked = true;
            this.chkAutoDetect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoDetect.Location = new System.Drawing.Point(15, 18);
            this.chkAutoDetect.Name = "chkAutoDetect";
            this.chkAutoDetect.Size = new System.Drawing.Size(129, 17);
            this.chkAutoDetect.TabIndex = 19;
            this.chkAutoDetect.Text = "Auto-detect COM port";
            this.chkAutoDetect.UseVisualStyleBackColor = true;
            this.chkAutoDetect.CheckedChanged += new System.EventHandler(this.chkAutoDetect_CheckedChanged);
            // 
            // btnDetect
            // 
            this.btnDetect.Enabled = false;
            this.btnDetect.Location = new System.Drawing.Point(114, 38);
            this.btnDetect.Name = "btnDetect";
            this.btnDetect.Size = new System.Drawing.Size(53, 34);
            this.btnDetect.TabIndex = 18;
            this.btnDetect.Text = "Detect USB";
            this.btnDetect.UseVisualStyleBackColor = true;
            this.btnDetect.Click += new System.EventHandler(this.btnDetect_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 49);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "COM Port:";
            // 
            // tbCOMPort
            // 
            this.tbCOMPort.Location = new System.Drawing.Point(70, 45);
            this.tbCOMPort.Name = "tbCOMPort";
            this.tbCOMPort.ReadOnly = true;
            this.tbCOMPort.Size = new System.Drawing.Size(38, 20);
            this.tbCOMPort.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 177);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(52, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Stop Bits:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(30, 115);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Parity:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 146);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Data Bits:";
            // 
            // cbStopBits
            // 
            this.cbStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStopBits.FormattingEnabled = true;
            this.cbStopBits.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
            this.cbStopBits.Location = new System.Drawing.Point(70, 173);
            this.cbStopBits.Name = "cbStopBits";
            this.cbStopBits.Size = new System.Drawing.Size(97, 21);
            this.cbStopBits.TabIndex = 17;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 84);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(61, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Baud Rate:";
            // 
            // cbParity
            // 
            this.cbParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbParity.FormattingEnabled = true;
            this.cbParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Odd",
            "Space"});
            this.cbParity.Location = new System.Drawing.Point(70, 111);
            this.cbParity.Name = "cbParity";
            this.cbParity.Size = new System.Drawing.Size(97, 21);
            this.cbParity.TabIndex = 16;
            // 
            // cbBaudRate
            // 
            this.cbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBaudRate.FormattingEnabled = true;
            this.cbBaudRate.Items.AddRange(new object[] {
            "75",
            "110",
            "134",
            "150",
            "300",
            "600",
            "1200",
            "1800",
            "2400",
            "4800",
            "7200",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200",
            "128000"});
            this.cbBaudRate.Location = new System.Drawing.Point(70, 80);
            this.cbBaudRate.Name = "cbBaudRate";
            this.cbBaudRate.Size = new System.Drawing.Size(97, 21);
            this.cbBaudRate.TabIndex = 14;
            // 
            // cbDataBits
            // 
            this.cbDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDataBits.FormattingEnabled = true;
            this.cbDataBits.Items.AddRange(new object[] {
            "4",
            "5",
            "6",
            "7",
            "8"});
            this.cbDataBits.Location = new System.Drawing.Point(70, 142);
            this.cbDataBits.Name = "cbDataBits";
            this.cbDataBits.Size = new System.Drawing.Size(97, 21);
            this.cbDataBits.TabIndex = 15;
            // 
            // rbEthernet
            // 
            this.rbEthernet.AutoSize = true;
            this.rbEthernet.Location = new System.Drawing.Point(12, 19);
            this.rbEthernet.Name = "rbEthernet";
            this.rbEthernet.Size = new System.Drawing.Size(65, 17);
            this.rbEthernet.TabIndex = 26;
            this.rbEthernet.TabStop = true;
            this.rbEthernet.Text = "Ethernet";
            this.rbEthernet.UseVisualStyleBackColor = true;
            this.rbEthernet.CheckedChanged += new System.EventHandler(this.rbEthernet_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbCOM);
            this.groupBox3.Controls.Add(this.rbEthernet);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(179, 49);
            this.groupBox3.TabIndex = 27;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "PIN Pad Connection";
            // 
            // rbCOM
            // 
            this.rbCOM.AutoSize = true;
            this.rbCOM.Location = new System.Drawing.Point(91, 19);
            this.rbCOM.Name = "rbCOM";
            this.rbCOM.Size = new System.Drawing.Size(78, 17);
            this.rbCOM.TabIndex = 27;
            this.rbCOM.TabStop = true;
            this.rbCOM.Text = "USB/Serial";
            this.rbCOM.UseVisualStyleBackColor = true;
            this.rbCOM.CheckedChanged += new System.EventHandler(this.rbCOM_CheckedChanged);
            // 
            // gbPrinter2
            // 
            this.gbPrinter2.Controls.Add(this.nudPrinterWidth2);
            this.gbPrinter2.Controls.Add(this.label12);
            this.gbPrinter2.Controls.Add(this.chkBold2);
            this.gbPrinter2.Controls.Add(this.nudMargin2);
            this.gbPrinter2.Controls.Add(this.label13);
            this.gbPrinter2.Location = new System.Drawing.Point(197, 223);
            this.gbPrinter2.Name = "gbPrinter2";
            this.gbPrinter2.Size = new System.Drawing.Size(259, 79);
            this.gbPrinter2.TabIndex = 30;
            this.gbPrinter2.TabStop = false;
            this.gbPrinter2.Text = "RMS Printer 2 Additional Settings";
            // 
            // nudPrinterWidth2
            // 
            this.nudPrinterWidth2.Location = new System.Drawing.Point(135, 50);
            this.nudPrinterWidth2.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudPrinterWidth2.Name = "nudPrinterWidth2";
            this.nudPrinterWidth2.Size = new System.Drawing.Size(43, 20);
            this.nudPrinterWidth2.TabIndex = 29;
            this.nudPrinterWidth2.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 52);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(123, 13);
            this.label12.TabIndex = 28;
            this.label12.Text = "Receipt width (columns):";
            // 
            // chkBold2
            // 
            this.chkBold2.AutoSize = true;
            this.chkBold2.Checked = true;
            this.chkBold2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBold2.Location = new System.Drawing.Point(186, 23);
            this.chkBold2.Name = "chkBold2";
            this.chkBold2.Size = new System.Drawing.Size(67, 17);
            this.chkBold2.TabIndex = 25;
            this.chkBold2.Text = "Bold text";
            this.chkBold2.UseVisualStyleBackColor = true;
            // 
            // nudMargin2
            // 
            this.nudMargin2.Location = new System.Drawing.Point(135, 21);
            this.nudMargin2.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudMargin2.Name = "nudMargin2";
            this.nudMargin2.Size = new System.Drawing.Size(43, 20);
            this.nudMargin2.TabIndex = 24;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(7, 25);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(110, 13);
            this.label13.TabIndex = 22;
            this.label13.Text = "Left margin (columns):";
            // 
            // chkConfigureOffline
            // 
            this.chkConfigureOffline.AutoSize = true;
            this.chkConfigureOffline.Location = new System.Drawing.Point(467, 15);
            this.chkConfigureOffline.Name = "chkConfigureOffline";
            this.chkConfigureOffline.Size = new System.Drawing.Size(153, 17);
            this.chkConfigureOffline.TabIndex = 167;
            this.chkConfigureOffline.Text = "Configure Offline Database";
            this.chkConfigureOffline.UseVisualStyleBackColor = true;
            this.chkConfigureOffline.CheckedChanged += new System.EventHandler(this.chkConfigureOffline_CheckedChanged);
            // 
            // gbOffline
            // 
            this.gbOffline.Controls.Add(this.label14);
            this.gbOffline.Controls.Add(this.label15);
            this.gbOffline.Controls.Add(this.nudDBtimeout);
            this.gbOffline.Controls.Add(this.tbServer);
            this.gbOffline.Controls.Add(this.btnTestDBConn);
            this.gbOffline.Controls.Add(this.lblUsername2);
            this.gbOffline.Controls.Add(this.lblDatabase2);
            this.gbOffline.Controls.Add(this.lblServerName2);
            this.gbOffline.Controls.Add(this.tbDB);
            this.gbOffline.Controls.Add(this.tbUsername);
            this.gbOffline.Controls.Add(this.lblPassword2);
            this.gbOffline.Controls.Add(this.tbPassword);
            this.gbOffline.Enabled = false;
            this.gbOffline.Location = new System.Drawing.Point(462, 38);
            this.gbOffline.Name = "gbOffline";
            this.gbOffline.Size = new System.Drawing.Size(263, 192);
            this.gbOffline.TabIndex = 166;
            this.gbOffline.TabStop = false;
            this.gbOffline.Text = "Offline Database Connection";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(164, 135);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(47, 13);
            this.label14.TabIndex = 162;
            this.label14.Text = "seconds";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(35, 135);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(48, 13);
            this.label15.TabIndex = 161;
            this.label15.Text = "Timeout:";
            // 
            // nudDBtimeout
            // 
            this.nudDBtimeout.Location = new System.Drawing.Point(92, 131);
            this.nudDBtimeout.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nudDBtimeout.Name = "nudDBtimeout";
            this.nudDBtimeout.Size = new System.Drawing.Size(55, 20);
            this.nudDBtimeout.TabIndex = 160;
            this.nudDBtimeout.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(92, 19);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(162, 20);
            this.tbServer.TabIndex = 149;
            // 
            // btnTestDBConn
            // 
            this.btnTestDBConn.Location = new System.Drawing.Point(92, 160);
            this.btnTestDBConn.Name = "btnTestDBConn";
            this.btnTestDBConn.Size = new System.Drawing.Size(161, 23);
            this.btnTestDBConn.TabIndex = 153;
            this.btnTestDBConn.Text = "Test Database Connection";
            this.btnTestDBConn.UseVisualStyleBackColor = true;
            this.btnTestDBConn.Click += new System.EventHandler(this.btnTestDBConn_Click);
            // 
            // lblUsername2
            // 
            this.lblUsername2.AutoSize = true;
            this.lblUsername2.Location = new System.Drawing.Point(22, 79);
            this.lblUsername2.Name = "lblUsername2";
            this.lblUsername2.Size = new System.Drawing.Size(61, 13);
            this.lblUsername2.TabIndex = 159;
            this.lblUsername2.Text = "User name:";
            // 
            // lblDatabase2
            // 
            this.lblDatabase2.AutoSize = true;
            this.lblDatabase2.Location = new System.Drawing.Point(27, 50);
            this.lblDatabase2.Name = "lblDatabase2";
            this.lblDatabase2.Size = new System.Drawing.Size(56, 13);
            this.lblDatabase2.TabIndex = 157;
            this.lblDatabase2.Text = "Database:";
            this.lblDatabase2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblServerName2
            // 
            this.lblServerName2.AutoSize = true;
            this.lblServerName2.Location = new System.Drawing.Point(11, 23);
            this.lblServerName2.Name = "lblServerName2";
            this.lblServerName2.Size = new System.Drawing.Size(72, 13);
            this.lblServerName2.TabIndex = 156;
            this.lblServerName2.Text = "Server Name:";
            // 
            // tbDB
            // 
            this.tbDB.Location = new System.Drawing.Point(92, 46);
            this.tbDB.Name = "tbDB";
            this.tbDB.Size = new System.Drawing.Size(162, 20);
            this.tbDB.TabIndex = 150;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(92, 75);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(122, 20);
            this.tbUsername.TabIndex = 151;
            // 
            // lblPassword2
            // 
            this.lblPassword2.AutoSize = true;
            this.lblPassword2.Location = new System.Drawing.Point(27, 107);
            this.lblPassword2.Name = "lblPassword2";
            this.lblPassword2.Size = new System.Drawing.Size(56, 13);
            this.lblPassword2.TabIndex = 158;
            this.lblPassword2.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(92, 103);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(122, 20);
            this.tbPassword.TabIndex = 152;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // gbPreAuth
            // 
            this.gbPreAuth.Controls.Add(this.cbCategory);
            this.gbPreAuth.Controls.Add(this.label16);
            this.gbPreAuth.Location = new System.Drawing.Point(462, 234);
            this.gbPreAuth.Name = "gbPreAuth";
            this.gbPreAuth.Size = new System.Drawing.Size(254, 68);
            this.gbPreAuth.TabIndex = 168;
            this.gbPreAuth.TabStop = false;
            this.gbPreAuth.Text = "Pre-Auth Settings";
            this.gbPreAuth.Visible = false;
            // 
            // cbCategory
            // 
            this.cbCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCategory.FormattingEnabled = true;
            this.cbCategory.Location = new System.Drawing.Point(12, 38);
            this.cbCategory.Name = "cbCategory";
            this.cbCategory.Size = new System.Drawing.Size(234, 21);
            this.cbCategory.TabIndex = 1;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 18);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(141, 13);
            this.label16.TabIndex = 0;
            this.label16.Text = "Category for Pre-Auth items :";
            // 
            // chkEnableLogging
            // 
            this.chkEnableLogging.AutoSize = true;
            this.chkEnableLogging.Location = new System.Drawing.Point(14, 281);
            this.chkEnableLogging.Name = "chkEnableLogging";
            this.chkEnableLogging.Size = new System.Drawing.Size(116, 17);
            this.chkEnableLogging.TabIndex = 169;
            this.chkEnableLogging.Text = "Advanced Logging";
            this.chkEnableLogging.UseVisualStyleBackColor = true;
            // 
            // chkExtraAdministrative
            // 
            this.chkExtraAdministrative.AutoSize = true;
            this.chkExtraAdministrative.Location = new System.Drawing.Point(14, 310);
            this.chkExtraAdministrative.Name = "chkExtraAdministrative";
            this.chkExtraAdministrative.Size = new System.Drawing.Size(335, 17);
            this.chkExtraAdministrative.TabIndex = 170;
            this.chkExtraAdministrative.Text = "Administrative rights required for Force Post and Software License";
            this.chkExtraAdministrative.UseVisualStyleBackColor = true;
            // 
            // ConfigFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(734, 337);
            this.Controls.Add(this.gbEth);
            this.Controls.Add(this.chkExtraAdministrative);
            this.Controls.Add(this.chkEnableLogging);
            this.Controls.Add(this.gbPreAuth);
            this.Controls.Add(this.chkConfigureOffline);
            this.Controls.Add(this.gbOffline);
            this.Controls.Add(this.gbPrinter2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.gbCOM);
            this.Controls.Add(this.gbPrinter1);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Payment Bridge Configuration";
            this.Load += new System.EventHandler(this.ConfigFrm_Load);
            this.gbPrinter1.ResumeLayout(false);
            this.gbPrinter1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrinterWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMargin)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudReceiptWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSessionVar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSessionVar1)).EndInit();
            this.gbEth.ResumeLayout(false);
            this.gbEth.PerformLayout();
            this.gbCOM.ResumeLayout(false);
            this.gbCOM.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.gbPrinter2.ResumeLayout(false);
            this.gbPrinter2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrinterWidth2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMargin2)).EndInit();
            this.gbOffline.ResumeLayout(false);
            this.gbOffline.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDBtimeout)).EndInit();
            this.gbPreAuth.ResumeLayout(false);
            this.gbPreAuth.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
