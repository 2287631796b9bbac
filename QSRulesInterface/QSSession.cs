/*
 * Wraps a late-bound point-of-sale session object so callers can reach its transaction, entries,
 * items and store configuration through typed properties. It also keeps a key/value settings table
 * in the same database. Every host call goes through the static Get, Set and Exec helpers, which
 * invoke members by name with reflection. Each wrapper keeps the host object it fetched from its
 * parent, so QSSession leads to QSTransaction, then QSTransactionEntries, then QSTransactionEntry
 * and QSItem. Settings methods build SQL text and run it through the session's OpenRecordset,
 * after InitSettings has shaped the table. Register-scoped settings and the license check sit on
 * top of these, and they switch to the registry when floating cashier mode is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ADODB;
using System.Data.SqlClient;

namespace QSRulesInterface
{
    /// <summary>
    /// Holds the host session and the name of the settings table. Most operations come in a static
    /// form and an instance form, and the instance form passes session and sSettingsTableName to
    /// the static one.
    /// </summary>
    public class QSSession
    {        
        /// <summary>
        /// Every member lookup on this object is made by name at run time, so a misspelled member
        /// name only fails when it is called.
        /// </summary>
        private object session;

        public object Session { get { return session; } }

        /// <summary>
        /// Pending SQL text for the parameterless ExecSQLRead and ExecSQLQuery. Both clear it after
        /// running, so it must be assigned again before each call.
        /// </summary>
        public string SQLCommand = "";

        /// <summary>
        /// Empty means there is no settings table: every settings method then returns an empty
        /// result or does nothing, without touching the database.
        /// </summary>
        public string sSettingsTableName = "";

        /// <summary>
        /// Runs InitSettings during construction, so giving a table name issues the create and
        /// alter statements at once. With the default empty name nothing is run.
        /// </summary>
        public QSSession(object sess, string sTableName = "")
        {
            session = sess;
            sSettingsTableName = sTableName;
            InitSettings(session, sTableName);
        }

        /// <summary>
        /// Stored as the text "true" or "false" and compared case-insensitively, so a missing row
        /// or an empty table name reads as false. Each read queries the database, and GetRSetting
        /// and SetRSetting read it on every call.
        /// </summary>
        public bool FloatingCashierEnabled
        {
            get
            {
                return (GetSetting("FloatingCashierEnabled").ToLower() == "true");
            }
            set
            {
                SetSetting("FloatingCashierEnabled", value.ToString().ToLower());
            }
        }

        /// <summary>
        /// Each of these properties builds a new wrapper on every access. Transaction also re-reads
        /// every entry each time, so keep the returned object when it is used more than once.
        /// </summary>
        public QSCashier Cashier { get { return new QSCashier(this); } }

        public QSRegister Register { get { return new QSRegister(this); } }

        public QSTransaction Transaction { get { return new QSTransaction(this); } }

        public QSConfiguration Configuration { get { return new QSConfiguration(this); } }

        /// <summary>
        /// The recall type is sent as a plain int, the same form in which QSTransaction.RecallType
        /// reads it back.
        /// </summary>
        public void RecallTransaction(RecallTypeEnum recallType, int ID)
        {
            Exec(session, "RecallTransaction", new object[] { (int)recallType, ID });
        }

        public void LogOut(bool bPunchOut = true)
        {
            Exec(session, "LogOut", new object[] { bPunchOut });
        }

        /// <summary>
        /// The cast expects the host's LogIn to return a boolean and throws on anything else.
        /// </summary>
        public bool LogIn(string sCashierNum, string sCashierPass, bool bPunchIn = true)
        {
            return (bool)Exec(session, "LogIn", new object[] { sCashierNum, sCashierPass, bPunchIn });
        }

        /// <summary>
        /// Hands the open recordset to the caller; this method does not close it. SQLCommand is
        /// cleared only after the call returns, so a query that throws leaves it set. An empty
        /// command returns null instead of a recordset.
        /// </summary>
        public Recordset ExecSQLRead()
        {
            if (SQLCommand == "")
                return null;

            Recordset rs = (Recordset)Exec(session, "OpenRecordset", new object[] { SQLCommand, true });
            SQLCommand = "";
            return rs;
        }

        /// <summary>
        /// Runs the given text without touching any instance's SQLCommand. Empty text returns null.
        /// </summary>
        public static Recordset ExecSQLRead(object sess, string SQLCmd)
        {
            if (SQLCmd == "")
                return null;

            return (Recordset)Exec(sess, "OpenRecordset", new object[] { SQLCmd, true });
        }

        /// <summary>
        /// Works like ExecSQLRead for statements whose result is not needed: the returned recordset
        /// is discarded, and SQLCommand is cleared afterwards.
        /// </summary>
        public void ExecSQLQuery()
        {
            if (SQLCommand == "")
                return;

            Exec(session, "OpenRecordset", new object[] { SQLCommand, true });
            SQLCommand = "";
        }

        public static void ExecSQLQuery(object sess, string SQLCmd)
        {
            if(SQLCmd == "")
                return;

            Exec(sess, "OpenRecordset", new object[] { SQLCmd, true });
        }

        /// <summary>
        /// Index 0 is ignored without error. Any other index goes to the session's indexed Variable
        /// property, with the index placed ahead of the value in the argument array.
        /// </summary>
        public void SetVariable(int iNumber, object value)
        {
            if (iNumber == 0)
                return;

            Set(session, "Variable", new object[] { iNumber, value });
        }

        /// <summary>
        /// Unlike SetVariable, this does not filter out index 0 and passes it to the host as is.
        /// </summary>
        public object GetVariable(int iNumber)
        {
            return Get(session, "Variable", new object[] { iNumber });
        }

        /// <summary>
        /// Switches this session to another settings table, then makes sure that table exists with
        /// the expected columns.
        /// </summary>
        public void InitSettings(string sTableName)
        {
            sSettingsTableName = sTableName;
            InitSettings(session, sTableName);
        }

        /// <summary>
        /// Brings the settings table up to the expected shape. First it creates the table if no
        /// user table of that name exists, then it adds StoreID and DBTimeStamp if an older table
        /// lacks them, then it fills StoreID where it is still NULL. Each step is guarded by IF NOT
        /// EXISTS or IS NULL, so repeated calls change nothing. The order matters because the final
        /// UPDATE needs the StoreID column that the earlier steps guarantee.
        /// </summary>
        public static void InitSettings(object sess, string settingsTableName)
        {
            if (settingsTableName == "")
                return;

            string sSQL = "IF NOT EXISTS (SELECT top 1 id FROM sysobjects " +
                                          "WHERE id = object_id(N'[dbo].[" + settingsTableName + "]') " +
                                          "AND OBJECTPROPERTY(id, N'IsUserTable') = 1) " +
                                          "CREATE TABLE " + settingsTableName + " (ID INT IDENTITY, StoreID INT DEFAULT 0, Field NVARCHAR(512), Setting NVARCHAR(512), DBTimeStamp TIMESTAMP)";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });

            sSQL = "IF NOT EXISTS (SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.Columns where TABLE_NAME = '" + settingsTableName + "' AND COLUMN_NAME='StoreID')\r\n" +
                    "                    ALTER TABLE " + settingsTableName + " ADD StoreID INT DEFAULT 0";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });

            sSQL = "IF NOT EXISTS (SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.Columns where TABLE_NAME = '" + settingsTableName + "' AND COLUMN_NAME='DBTimeStamp')\r\n" +
                    "                    ALTER TABLE " + settingsTableName + " ADD DBTimeStamp TIMESTAMP";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });

            // StoreID comes from the Configuration table. Only NULL rows are touched, so rows that
            // already have a store keep it.
            sSQL = "UPDATE " + settingsTableName + " SET StoreID = (SELECT StoreID FROM Configuration) WHERE StoreID IS NULL";
            Exec(sess, "OpenRecordset", new object[] { sSQL, true });
        }

        public string GetSetting(string sFieldName)
        {
            return GetSetting(session, sSettingsTableName, sFieldName);
        }

        /// <summary>
        /// Reads a setting scoped to this register. With floating cashier mode on, the value comes
        /// from the add-in's key under HKEY_LOCAL_MACHINE\SOFTWARE, so it follows the machine.
        /// Otherwise the field name gets a register prefix and the value comes from the settings
        /// table.
        /// </summary>
        public string GetRSetting(string sFieldName)
        {
            if (FloatingCashierEnabled)
            {
                try
                {
                    // A missing key anywhere on this path, including the two opened before the
                    // null checks, ends in the catch below. The catch rethrows a plain Exception
                    // that carries only the original message.
                    var regSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Retail Management System");
                    if (regSubKey == null)
                        throw new Exception("There was an error accessing the registry (RMS)");

                    var regSubSubKey = regSubKey.OpenSubKey("Add Ins");
                    if (regSubSubKey == null)
                        throw new Exception("There was an error accessing the registry (Add Ins)");

                    Microsoft.Win32.RegistryKey regKey = regSubSubKey.OpenSubKey("RMS Payment Addin");
                    if (regKey == null)
                        throw new Exception("There was an error accessing the registry (RMS Payment Addin)");
                    
                    // A missing value reads as empty text, and the cast expects the value to be
                    // stored as a string.
                    object sValue = regKey.GetValue(sFieldName);
                    string rValue;
                    if (sValue != null)
                        rValue = (string)sValue;
                    else
                        rValue = "";
                    return rValue;
                }
                catch(Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                // Builds the per-register field name: register 7 with "LicenseCode" gives
                // "R007_LicenseCode". PadLeft never truncates, so register 1234 gives
                // "R1234_LicenseCode".
                return QSSession.GetSetting(session, sSettingsTableName, "R" + Register.RegisterID.ToString().PadLeft(3, '0') + "_" + sFieldName);
            }
        }

        /// <summary>
        /// Returns the Setting of the first row whose Field matches. It returns empty text when
        /// there is no such row or no table is set. When AddSetting has stored several rows for one
        /// field, the database decides which comes first, so such fields are read with GetSettings.
        /// </summary>
        public static string GetSetting(object sess, string settingsTableName, string sFieldName)
        {
            if (settingsTableName == "")
                return "";

            // SqlQuote doubles any single quotes so the field name stays inside its string
            // literal.
            string sSelect = "SELECT Setting FROM " + settingsTableName + " WHERE Field = '" + SqlQuote(sFieldName) + "'";

            Recordset rs = (Recordset)Exec(sess, "OpenRecordset", new object[] { sSelect, true });

            string sSetting = "";

            if (!rs.EOF)
                sSetting = (string)rs.Fields[0].Value;

            rs.Close();

            return sSetting;
        }

        public List<string> GetSettings(string sFieldName)
        {
            return GetSettings(session, sSettingsTableName, sFieldName);
        }

        /// <summary>
        /// Checks the stored license code against one regenerated from MerchantID plus TerminalID.
        /// A non-empty ID is padded to 24 characters with a repeating 0-9 run, so "12345" becomes
        /// "123450123456789012345678". A longer ID is cut to its first 24 characters. An empty ID
        /// stays empty. Returns false when no code is stored.
        /// </summary>
        public bool Licensed()
        {
            string licCode = GetRSetting("LicenseCode");
            string storeNum = GetRSetting("MerchantID") + GetRSetting("TerminalID");
            if (storeNum.Length > 0)
            {
                int j = 0;
                while (storeNum.Length < 24)
                {
                    storeNum += (j % 10);
                    j++;
                }
            }
            if (storeNum.Length > 24)
            {
                storeNum = storeNum.Substring(0, 24);
            }           
            
            bool isAuthorized = true;
            if (licCode == "")
                return false; // no code, not authorized

            // Only positions not divisible by 3 are compared. GenerateLicenseCode puts random
            // digits at positions 0, 3, 6 up to 21, so those differ between runs and carry no
            // check. The stored code must have at least 24 characters, because the loop indexes it
            // up to position 23.
            string genLic = GenerateLicenseCode(storeNum);
            for (int i = 0; i < 24; i++)
            {
                if ((i % 3) != 0)
                {
                    if ( licCode[i] != genLic[i] )
                    {
                        isAuthorized = false;
                    }
                }
            }

            return isAuthorized;
        }

        /// <summary>
        /// Turns a license ID into a 24-character code whose 16 checked digits depend only on the
        /// ID. A numeric ID is used as is. Any other ID, including empty text, is rewritten as each
        /// character's code modulo 100: "A1" gives 65 and 49, so "6549". The result is then cut to
        /// 24 digits. Next the digits are padded on the right with '7' to 24, multiplied by 1234,
        /// and only the last 16 digits of the product are kept.
        /// </summary>
        public string GenerateLicenseCode(string sLID)
        {
            string sRC = "";

            string sLicID = sLID;

            try
            {
                decimal dLicID = Convert.ToDecimal(sLID);     // if this works, dont change the LID           
            }
            catch
            {
                sLicID = "";
                foreach (char c in sLID)
                {
                    int i = (int)c;
                    // A character whose code modulo 100 is below 10 adds a single digit, so the
                    // rewritten ID is not always twice as long as the input.
                    i = i % 100;
                    sLicID += i.ToString();
                }

                if (sLicID.Length > 24)
                    sLicID = sLicID.Substring(0, 24);
            }

            if (sLicID.Length < 24)
                sLicID = sLicID.PadRight(24, '7');

            decimal dA = Convert.ToDecimal(sLicID) * 1234;
            // Keeps the last 16 digits. A 24-digit number times 1234 has at most 28 digits, which
            // stays within the range of decimal.
            decimal dB = dA % 10000000000000000;
            string sWA = dB.ToString();

            // ToString drops leading zeros, so a shorter remainder is extended to 16 characters
            // with a repeating 0-9 run; a 14-digit remainder gains "01".
            int k = 0;
            for (int i = sWA.Length; i < 16; i++)
            {
                sWA += k.ToString();
                k++;
                if (k == 10)
                    k = 0;
            }

            // The eight random digits fill positions 0, 3, 6 up to 21 (sC[i / 3] reads indexes 0
            // to 7), and the 16 characters of sWA fill the other positions in order. Two calls
            // with the same ID therefore differ only where Licensed does not compare.
            decimal dC = new Random().Next(10000000, 99999999);
            string sC = dC.ToString();
            int j = 0;
            for (int i = 0; i < 24; i++)
            {
                if ((i % 3) == 0)
                {
                    sRC += sC[i / 3];
                }
                else
                {
                    sRC += sWA[j];
                    j++;
                }
            }
            return sRC;
        }

        /// <summary>
        /// Returns every Setting stored under the field, in the order the database returns them.
        /// The list is empty when no table is set or nothing matches.
        /// </summary>
        public static List<string> GetSettings(object sess, string settingsTableName, string sFieldName)
        {
            List<string> sSettings = new List<string>();

            if (settingsTableName == "")
                return sSettings;

            string sSelect = "SELECT Setting FROM " + settingsTableName + " WHERE Field = '" + SqlQuote(sFieldName) + "'";

            Recordset rs = (Recordset)Exec(sess, "OpenRecordset", new object[] { sSelect, true });

            while (!rs.EOF)
            {
                string sSetting = (string)rs.Fields[0].Value;
                sSettings.Add(sSetting);
                rs.MoveNext();
            }
            rs.Close();

            return sSettings;
        }

        public void SetSetting(string sFieldName, string sSetting)
        {
            SetSetting(session, sSettingsTableName, sFieldName, sSetting);
        }

        /// <summary>
        /// Counterpart of GetRSetting. With floating cashier mode on, it writes to the add-in's
        /// registry key, which needs write access under HKEY_LOCAL_MACHINE. Otherwise it writes to
        /// the register-prefixed field in the settings table.
        /// </summary>
        public void SetRSetting(string sFieldName, string sSetting)
        {
            if (FloatingCashierEnabled)
            {
                try
                {
                    // Only the last key is opened for writing. A missing key anywhere on the path
                    // throws, and the catch below rethrows it with a permissions hint.
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Retail Management System").OpenSubKey("Add Ins").OpenSubKey("RMS Payment Addin",true).SetValue(sFieldName, sSetting);
                }
                catch(Exception ex)
                {
                    throw new Exception("There was an error writing to the registry. Please ensure permissions are properly set. " + ex.Message);
                }
            }
            else
            {
                SetSetting(session, sSettingsTableName, "R" + Register.RegisterID.ToString().PadLeft(3, '0') + "_" + sFieldName, sSetting);
            }
        }

        public static void SetSetting(object sess, string settingsTableName, string sFieldName, string sSetting)
        {
            // Only 1 entry per setting should exist.
            if (settingsTableName == "")
                return;

            // Declares the quoted field and value once as T-SQL variables. It inserts a row if the
            // field is new, or else updates every row with that field. In both cases StoreID is
            // refreshed from Configuration.
            string sSQL =   "DECLARE @FLD NVARCHAR(512) SET @FLD = '" + SqlQuote(sFieldName) + "' DECLARE @VAL NVARCHAR(512) SET @VAL = '" + SqlQuote(sSetting) + "' " +
                            "IF NOT EXISTS (SELECT ID FROM " + settingsTableName + " WHERE Field = @FLD) " +
                            "INSERT INTO " + settingsTableName + " (Field, Setting, StoreID) VALUES (@FLD, @VAL, (SELECT StoreID FROM Configuration)) " +
                            "ELSE " +
                            "UPDATE " + settingsTableName + " SET Setting = @VAL, StoreID = (SELECT StoreID FROM Configuration) WHERE Field = @FLD";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });
        }

        public void AddSetting(string sFieldName, string sSetting)
        {
            AddSetting(session, sSettingsTableName, sFieldName, sSetting);
        }

        /// <summary>
        /// Inserts without checking for existing rows, which is how the multi-valued fields read by
        /// GetSettings are built. StoreID is not listed, so new rows take the column default of 0
        /// instead of the store from Configuration.
        /// </summary>
        public static void AddSetting(object sess, string settingsTableName, string sFieldName, string sSetting)
        {
            if (settingsTableName == "")
                return;

            string sSQL = "DECLARE @FLD NVARCHAR(512) SET @FLD = '" + SqlQuote(sFieldName) + "' DECLARE @VAL NVARCHAR(512) SET @VAL = '" + SqlQuote(sSetting) + "' " +
                          "INSERT INTO " + settingsTableName + " (Field, Setting) VALUES (@FLD, @VAL) ";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });
        }

        public void DeleteSettings(string sFieldName)
        {
            DeleteSettings(session, sSettingsTableName, sFieldName);
        }

        /// <summary>
        /// Removes every row for the field, whatever its value.
        /// </summary>
        public static void DeleteSettings(object sess, string settingsTableName, string sFieldName)
        {
            if (settingsTableName == "")
                return;

            string sSQL = "DELETE FROM " + settingsTableName + " WHERE Field = '" + SqlQuote(sFieldName) + "' ";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });
        }

        public void DeleteSetting(string sFieldName, string sSetting)
        {
            DeleteSetting(session, sSettingsTableName, sFieldName, sSetting);
        }

        /// <summary>
        /// Removes only rows where both the field and the value match, so other values of a
        /// multi-valued field stay in place.
        /// </summary>
        public static void DeleteSetting(object sess, string settingsTableName, string sFieldName, string sSetting)
        {
            if (settingsTableName == "")
                return;

            string sSQL = "DELETE FROM " + settingsTableName + " WHERE Field = '" + SqlQuote(sFieldName) + "' AND Setting = '" + SqlQuote(sSetting) + "' ";

            Exec(sess, "OpenRecordset", new object[] { sSQL, true });
        }

        /// <summary>
        /// Doubles single quotes so the text stays inside a T-SQL string literal, and turns null
        /// into empty text. Only values pass through here; table names go into the SQL as given.
        /// </summary>
        private static string SqlQuote(string sValue)
        {
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Reads a property by name on a late-bound object. args carry index arguments, as for
        /// Variable and Element, and can be null for a plain property.
        /// </summary>
        public static object Get(object ob, string member, object[] args = null)
        {
            return ob.GetType().InvokeMember(member, BindingFlags.GetProperty, null, ob, args);
        }

        /// <summary>
        /// For a property write, args hold any indexes followed by the value to assign.
        /// </summary>
        public static object Set(object ob, string member, object[] args = null)
        {
            return ob.GetType().InvokeMember(member, BindingFlags.SetProperty, null, ob, args);
        }

        /// <summary>
        /// Calls a method by name. The argument array must match the host member's parameters in
        /// count and order, because nothing checks them before the call.
        /// </summary>
        public static object Exec(object ob, string member, object[] args = null)
        {
            return ob.GetType().InvokeMember(member, BindingFlags.InvokeMethod, null, ob, args);
        }

    }

    /// <summary>
    /// Reads store details from the session's Configuration object. That object is fetched once in
    /// the constructor, and each property reads the current value from it on every access.
    /// </summary>
    public class QSConfiguration
    {
        private object config;

        private QSSession thisQS;
        public string storeName { get { return (string)QSSession.Get(config, "StoreName"); } }
        public string storeAddress { get { return (string)QSSession.Get(config, "StoreAddress1"); } }
        public string storeAddress2 { get { return (string)QSSession.Get(config, "StoreAddress2"); } }
        public string storeCity { get { return (string)QSSession.Get(config, "StoreCity"); } }
        public string storeState { get { return (string)QSSession.Get(config, "StoreState"); } }
        public string storeCountry { get { return (string)QSSession.Get(config, "StoreCountry"); } }
        public string storeFax { get { return (string)QSSession.Get(config, "StoreFax"); } }
        public string storeZip { get { return (string)QSSession.Get(config, "StoreZip"); } }
        public string storePhone { get { return (string)QSSession.Get(config, "StorePhone"); } }
        public int storeID { get { return (int)QSSession.Get(config, "StoreID"); } }
        public string storeEmail {get { return (string)QSSession.Get(config, "StoreEmail"); }}

        public QSConfiguration(QSSession qs)
        {
            thisQS = qs;
            config = QSSession.Get(qs.Session, "Configuration");
        }
    }

    /// <summary>
    /// Wraps the session's current transaction. The constructor copies every entry into
    /// TransEntries, so that list is a snapshot from construction time. Entries and
    /// RecentlyAddedEntries read the host's list again on each access.
    /// </summary>
    public class QSTransaction
    {
        public object transaction;
        public QSSession thisQS;
        public List<QSTransactionEntry> TransEntries;

        /// <summary>
        /// Step counter shared by RecentlyAddedEntries and the recursive GetTagBehinds. It must be
        /// reset to 0 before each walk.
        /// </summary>
        private int TagAlongCount;

        public QSTransaction(QSSession qs)
        {
            thisQS = qs;
            transaction = QSSession.Get(qs.Session, "Transaction");
            QSTransactionEntries qsTEs = new QSTransactionEntries(this);
            TransEntries = new List<QSTransactionEntry>();
            // Entries are fetched by 1-based position, so i + 1 runs from 1 to Count. An empty
            // transaction leaves TransEntries empty.
            for (int i = 0; i < qsTEs.Count; i++)
            {
                QSTransactionEntry qsTE = qsTEs.GetEntry(i + 1);
                TransEntries.Add(qsTE);
            }
        }

        /// <summary>
        /// The host value is unboxed as a double before it is converted. Any failure, such as null
        /// or a value of another type, yields 0.
        /// </summary>
        public int TransactionNumber
        {
            get
            {
                try
                {
                    return Convert.ToInt32((double)QSSession.Get(transaction, "TransactionNumber"));
                }
                catch
                {
                }
                return 0;
            }
        }

        public decimal TotalPurchased { get { return (decimal)QSSession.Get(transaction, "TotalPurchased"); } }
        public bool ReturnMode { get { return (bool)QSSession.Get(transaction, "ReturnMode"); } }
        public RecallTypeEnum RecallType { get { return (RecallTypeEnum)(int)QSSession.Get(transaction, "RecallType"); } }
        /// <summary>
        /// Tenders, ItemTaxes, Entries and Customer each return a new wrapper on every read.
        /// </summary>
        public QSTenders Tenders { get { return new QSTenders(this); } }
        public decimal SalesTax { get { return (decimal)QSSession.Get(transaction, "SalesTax"); } }
        public decimal SubTotal { get { return (decimal)QSSession.Get(transaction, "Subtotal"); } }
        public decimal Total { get { return (decimal)QSSession.Get(transaction, "Total"); } }
        public decimal TotalDue { get { return (decimal)QSSession.Get(transaction, "TotalDue"); } }
        public QSItemTaxes ItemTaxes { get { return new QSItemTaxes(this); } }
        public int RecallID { get { return (int)QSSession.Get(transaction, "RecallID"); } }
        public int OrderID { get { return (int)QSSession.Get(transaction, "OrderID"); } }
        public QSTransactionEntries Entries { get { return new QSTransactionEntries(this); } }
        public QSCustomer Customer
        {
            get
            {
                return new QSCustomer(this);
            }
            // Only the CustomerID of the given wrapper is passed, through the host's SetCustomer
            // method.
            set
            {
                QSSession.Exec(transaction, "SetCustomer", new object[] { value.CustomerID });
            }
        }

        /// <summary>
        /// The getter casts the host's integer to the enum, and the setter calls SetTransactionType
        /// instead of assigning the property. AddEntry and the Quantity setter read this value to
        /// choose which quantity they set.
        /// </summary>
        public TransactionTypeEnum TransactionType
        {
            get { return (TransactionTypeEnum)(int)QSSession.Get(transaction, "TransactionType"); }
            set { QSSession.Exec(transaction, "SetTransactionType", new object[] { (int)value }); }
        }
        public string Comment
        {
            get { return (string)QSSession.Get(transaction, "Comment"); }
            set { QSSession.Set(transaction, "Comment", new object[] { value }); }
        }
        public string ReferenceNumber
        {
            get { return (string)QSSession.Get(transaction, "ReferenceNumber"); }
            set { QSSession.Set(transaction, "ReferenceNumber", new object[] { value }); }
        }
        public int SetPayout(decimal dValue, string sComment, string sRecipient)
        {
            return (int)QSSession.Exec(transaction, "SetPayout", new object[] { dValue, sComment, sRecipient });
        }
        /// <summary>
        /// Falls back to the current local time when the host reports no time.
        /// </summary>
        public DateTime TransactionTime
        {
            get
            {
                object dt = QSSession.Get(transaction, "TransactionTime");
                if (dt != null)
                    return (DateTime)dt;
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Takes the first item of RecentlyAddedEntries. That is the start of the chain ending at
        /// the last entry, which is not always the last entry itself.
        /// </summary>
        public QSTransactionEntry JustAddedEntry { get { return RecentlyAddedEntries[0]; } }

        /// <summary>
        /// Starts at the last entry (position Count) and walks backwards while entries have a
        /// TagBehindEntry. Example: with 5 entries, where entry 5 has a tag-behind and entry 4 has
        /// none, the result is entries 4 and 5 in that order.
        /// </summary>
        public List<QSTransactionEntry> RecentlyAddedEntries
        {
            get
            {
                QSTransactionEntry TransEntry = Entries.GetEntry(Entries.Count);
                TagAlongCount = 0;
                return GetTagBehinds(TransEntry);
            }
        }

        /// <summary>
        /// Recursive step. It counts this entry, and if the entry has a TagBehindEntry and an
        /// earlier position remains, it first collects the chain from position Count -
        /// TagAlongCount. It then appends this entry, so the list comes out oldest first. The Count
        /// &gt; TagAlongCount test stops the walk at position 1.
        /// </summary>
        private List<QSTransactionEntry> GetTagBehinds(QSTransactionEntry entry)
        {
            List<QSTransactionEntry> RecentEntries = new List<QSTransactionEntry>();
            QSTransactionEntry TagBehindEntry = entry.TagBehindEntry;
            TagAlongCount++;
            if (TagBehindEntry != null)
            {
                if (Entries.Count > TagAlongCount)
                {
                    QSTransactionEntry RecentEntry = Entries.GetEntry(Entries.Count - TagAlongCount);
                    RecentEntries = GetTagBehinds(RecentEntry);
                }
            }
            RecentEntries.Add(entry);
            return RecentEntries;
        }

    }

    /// <summary>
    /// Wraps the transaction's entry collection, fetched once from the host, while Count reads the
    /// current value. The AddEntry overloads read the transaction type at call time.
    /// </summary>
    public class QSTransactionEntries
    {
        public object transactionEntries;
        public QSTransaction thisTrans;
        public QSSession thisQS;

        public QSTransactionEntries(QSTransaction qst)
        {
            thisTrans = qst;
            thisQS = qst.thisQS;
            transactionEntries = QSSession.Get(qst.transaction, "Entries");
        }

        public int Count { get { return (int)QSSession.Get(transactionEntries, "Count"); } }

        public QSTransactionEntry GetEntry(int index)
        {
            return new QSTransactionEntry(this, index);
        }

        /// <summary>
        /// For work orders, layaways, quotes and back orders, the quantity goes in the fourth Add
        /// argument with 0 in the third; the Quantity setter matches this with SetQuantityOnOrder.
        /// For other types it goes in the third argument. The price given to Add is then applied
        /// again through SetPrice, with the same flags the Price setter uses.
        /// </summary>
        public QSTransactionEntry AddEntry(int iID, decimal dPrice, double dQty = 1)
        {
            object transEntry;

            switch (thisTrans.TransactionType)
            {
                case TransactionTypeEnum.WorkOrder:
                case TransactionTypeEnum.Layaway:
                case TransactionTypeEnum.Quote:
                case TransactionTypeEnum.BackOrder:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { iID, "", 0, dQty, false, dPrice, "", "", false });
                    break;
                default:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { iID, "", dQty, 0, false, dPrice, "", "", false });
                    break;
            }

            QSSession.Exec(transEntry, "SetPrice", new object[] { dPrice, false, true });
            return new QSTransactionEntry(this, transEntry);
        }

        /// <summary>
        /// Same as the ID overload, but finds the item by its lookup code and passes 0 as the ID.
        /// </summary>
        public QSTransactionEntry AddEntry(string sILC, decimal dPrice, double dQty = 1)
        {
            object transEntry;

            switch (thisTrans.TransactionType)
            {
                case TransactionTypeEnum.WorkOrder:
                case TransactionTypeEnum.Layaway:
                case TransactionTypeEnum.Quote:
                case TransactionTypeEnum.BackOrder:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { 0, sILC, 0, dQty, false, dPrice, "", "", false });
                    break;
                default:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { 0, sILC, dQty, 0, false, dPrice, "", "", false });
                    break;
            }

            QSSession.Exec(transEntry, "SetPrice", new object[] { dPrice, false, true });
            return new QSTransactionEntry(this, transEntry);
        }

        /// <summary>
        /// Without a price, 0 goes to Add and no SetPrice call follows.
        /// </summary>
        public QSTransactionEntry AddEntry(int iID, double dQty = 1)
        {
            object transEntry;

            switch (thisTrans.TransactionType)
            {
                case TransactionTypeEnum.WorkOrder:
                case TransactionTypeEnum.Layaway:
                case TransactionTypeEnum.Quote:
                case TransactionTypeEnum.BackOrder:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { iID, "", 0, dQty, false, 0, "", "", false });
                    break;
                default:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { iID, "", dQty, 0, false, 0, "", "", false });
                    break;
            }

            return new QSTransactionEntry(this, transEntry);
        }

        public QSTransactionEntry AddEntry(string sILC, double dQty = 1)
        {
            object transEntry;

            switch (thisTrans.TransactionType)
            {
                case TransactionTypeEnum.WorkOrder:
                case TransactionTypeEnum.Layaway:
                case TransactionTypeEnum.Quote:
                case TransactionTypeEnum.BackOrder:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { 0, sILC, 0, dQty, false, 0, "", "", false });
                    break;
                default:
                    transEntry = QSSession.Exec(transactionEntries, "Add", new object[] { 0, sILC, dQty, 0, false, 0, "", "", false });
                    break;
            }

            return new QSTransactionEntry(this, transEntry);
        }
    }

    /// <summary>
    /// Wraps one host entry object. It is either the object just returned by Add or one fetched by
    /// 1-based position through the collection's Element property.
    /// </summary>
    public class QSTransactionEntry
    {
        private QSTransactionEntries thisTEs;
        public QSSession thisQS;
        public object transactionEntry;
        public List<GivexStruct> GivexInfo = new List<GivexStruct>();


        public QSTransactionEntry(QSTransactionEntries qstes, object transEntry)
        {
            thisTEs = qstes;
            thisQS = qstes.thisQS;
            transactionEntry = transEntry;
        }

        public QSTransactionEntry(QSTransactionEntries qstes, int i)
        {
            thisTEs = qstes;
            thisQS = qstes.thisQS;
            transactionEntry = QSSession.Get(qstes.transactionEntries, "Element", new object[] { i });            
        }

        /// <summary>
        /// The setter calls SetPrice with the same trailing flags as AddEntry, so setting Price
        /// here matches adding an entry with that price.
        /// </summary>
        public decimal Price { get { return (decimal)QSSession.Get(transactionEntry, "Price"); } set { QSSession.Exec(transactionEntry, "SetPrice", new object[] { value, false, true }); } }
        public int PostID { get { return (int)QSSession.Get(transactionEntry, "PostID"); } }
        public double QuantityRTD { get { return (double)QSSession.Get(transactionEntry, "QuantityRTD"); } }
        public double QuantityOnOrder { get { return (double)QSSession.Get(transactionEntry, "QuantityOnOrder"); } set { QSSession.Exec(transactionEntry, "SetQuantityOnOrder", new object[] { value }); } }
        public double QuantityPurchased { get { return (double)QSSession.Get(transactionEntry, "QuantityPurchased"); } set { QSSession.Exec(transactionEntry, "SetQuantityPurchased", new object[] { value }); } }
        /// <summary>
        /// Reads the host's Quantity. Writes go through SetQuantityOnOrder or SetQuantityPurchased
        /// depending on the transaction type, the same split that AddEntry uses.
        /// </summary>
        public double Quantity
        {
            get
            {
                return (double)QSSession.Get(transactionEntry, "Quantity");
            }

            set
            {
                switch (thisTEs.thisTrans.TransactionType)
                {
                    case TransactionTypeEnum.WorkOrder:
                    case TransactionTypeEnum.Layaway:
                    case TransactionTypeEnum.Quote:
                    case TransactionTypeEnum.BackOrder:
                        QSSession.Exec(transactionEntry, "SetQuantityOnOrder", new object[] { value });
                        break;
                    default:
                        QSSession.Exec(transactionEntry, "SetQuantityPurchased", new object[] { value });
                        break;
                }
            }
        }

        public QSItem Item { get { return new QSItem(this); } }
        public string Comment { get { return (string)QSSession.Get(transactionEntry, "Comment"); } set { QSSession.Set(transactionEntry, "Comment", new object[] { value }); } }

        public void SetItemTax(QSItemTax qItemTax)
        {
            QSSession.Exec(transactionEntry, "SetItemTax", new object[] { qItemTax.ItemTax });
        }

        public void SetTaxChangeReasonCode(QSTaxChangeReasonCode qtCRC)
        {
            QSSession.Set(transactionEntry, "TaxChangeReasonCode", new object[] { qtCRC.oTCRC });
        }

        /// <summary>
        /// Builds the reason-code wrapper from this entry's session and assigns its object, just as
        /// the other overload does.
        /// </summary>
        public void SetTaxChangeReasonCode(string sReasonCode)
        {
            QSTaxChangeReasonCode qtCRC = new QSTaxChangeReasonCode(thisQS, sReasonCode);
            QSSession.Set(transactionEntry, "TaxChangeReasonCode", new object[] { qtCRC.oTCRC });
        }

        /// <summary>
        /// The getter reads through Item, while the setter calls SetItemTax on the entry itself.
        /// </summary>
        public QSItemTax Taxes { get { return Item.Taxes; } set { QSSession.Exec(transactionEntry, "SetItemTax", new object[] { value.ItemTax }); } }
        /// <summary>
        /// Returns null when the host reports no tag-behind entry; GetTagBehinds relies on this to
        /// stop its walk.
        /// </summary>
        public QSTransactionEntry TagBehindEntry
        {
            get
            {
                object tbE = QSSession.Get(transactionEntry, "TagBehindEntry");
                if (tbE != null)
                {
                    return new QSTransactionEntry(thisTEs, tbE);
                }
                return null;
            }
        }

    }

    /// <summary>
    /// Wraps the item attached to an entry. The item is fetched once when the wrapper is built, and
    /// each getter reads the host item's current value.
    /// </summary>
    public class QSItem
    {
        public object item;
        private QSTransactionEntry thisTE;
        private QSSession thisQS;

        public QSItem(QSTransactionEntry qste)
        {
            thisTE = qste;
            thisQS = qste.thisQS;
            item = QSSession.Get(qste.transactionEntry, "Item");
        }

        public string SubDescription1 { get { return (string)QSSession.Get(item, "SubDescription1"); } }
        public string SubDescription2 { get { return (string)QSSession.Get(item, "SubDescription2"); } }
        public string SubDescription3 { get { return (string)QSSession.Get(item, "SubDescription3"); } }
        public string ExtendedDescription { get { return (string)QSSession.Get(item, "ExtendedDescription"); } }
        public string Description { get { return (string)QSSession.Get(item, "Description"); } }
        public decimal MSRP { get { return (decimal)QSSession.Get(item, "MSRP"); } }
        public decimal Price { get { return (decimal)QSSession.Get(item, "Price"); } }
        /// <summary>
        /// The host member is named TaxId here; ItemID below reads the member named ID.
        /// </summary>
        public int TaxID { get { return (int)QSSession.Get(item, "TaxId"); } }
        public int CategoryID { get { return (int)QSSession.Get(item, "CategoryID"); } }
        public string ItemLookupCode { get { return (string)QSSession.Get(item, "ItemLookupCode"); } }
        /// <summary>
        /// Returns a new tax wrapper around the host's Taxes object on every read.
        /// </summary>
        public QSItemTax Taxes { get { return new QSItemTax(QSSession.Get(item, "Taxes")); } }
        public bool FoodStampable { get { return (bool)QSSession.Get(item, "FoodStampable"); } }
        public double Weight { get { return (double)QSSession.Get(item, "Weight"); } }
        public int ItemID { get { return (int)QSSession.Get(item, "ID"); } }
    }

}
