// Stands in for the POS host program's session object, the one the host hands to each add-in's
// Process. Its database is SQL Server in the host; here it is a SQLite file, and the T-SQL the
// add-in sends is adapted as far as the add-in needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ADODB;
using Mono.Data.Sqlite;

namespace POS
{
    public class Session
    {
        const RegexOptions I = RegexOptions.IgnoreCase;

        // The host's tables in their plainest form, seeded with one store, register and cashier.
        const string Schema = @"
CREATE TABLE Configuration (StoreID INT, StoreName NVARCHAR(50), StoreAddress1 NVARCHAR(50), StoreAddress2 NVARCHAR(50),
  StoreCity NVARCHAR(50), StoreState NVARCHAR(20), StoreZip NVARCHAR(15), StoreCountry NVARCHAR(20), StorePhone NVARCHAR(30),
  StoreFax NVARCHAR(30), StoreEmail NVARCHAR(255));
INSERT INTO Configuration VALUES (1, 'Test Store', '1 Main Street', '', 'Springfield', 'ON', 'A1A 1A1', '', '555-0100', '', '');
CREATE TABLE Register (ID INT PRIMARY KEY, Number INT, BatchNumber INT, Printer1Name NVARCHAR(50), Printer1Enabled BIT,
  Printer1OPOS BIT, Printer2Name NVARCHAR(50), Printer2Enabled BIT, Printer2OPOS BIT);
INSERT INTO Register VALUES (1, 1, 1, 'Receipt Printer', 1, 1, 'Report Printer', 0, 1);
INSERT INTO Register VALUES (2, 2, 1, 'Receipt Printer', 1, 1, 'Report Printer', 0, 1);
CREATE TABLE Cashier (ID INT PRIMARY KEY, Number NVARCHAR(9), Name NVARCHAR(50), IsAdmin BIT);
INSERT INTO Cashier VALUES (1, '1', 'Manager', 1);
INSERT INTO Cashier VALUES (2, '2', 'Clerk', 0);
CREATE TABLE Tender (ID INT PRIMARY KEY, Code NVARCHAR(17), Description NVARCHAR(25));
INSERT INTO Tender VALUES (1, 'CASH', 'Cash'), (2, 'PB-CR', 'Credit Card'), (3, 'PB-DB', 'Debit Card'), (4, 'PB-GC', 'Gift Card');
CREATE TABLE CustomButtons (ID INTEGER PRIMARY KEY AUTOINCREMENT, Number INT, Caption NVARCHAR(50), Description NVARCHAR(255),
  Command NVARCHAR(255), Style INT, UseMask BIT, MaskColor INT, Picture BLOB);
CREATE TABLE TenderEntry (ID INTEGER PRIMARY KEY AUTOINCREMENT, TransactionNumber INT, TenderID INT, Description NVARCHAR(25),
  Amount MONEY, AccountHolder NVARCHAR(50), [State] NVARCHAR(20), CreditCardApprovalCode NVARCHAR(20));";

        private readonly string dbPath;
        private readonly Dictionary<int, object> variables = new Dictionary<int, object>();

        /// <summary>
        /// The database beside POS.exe, register 1 and cashier 1.
        /// </summary>
        public Session() : this(Path.Combine(Path.GetDirectoryName(typeof(Session).Assembly.Location), "POS.db"), 1, 1)
        {
        }

        public Session(string dbPath, int registerID, int cashierID)
        {
            this.dbPath = dbPath;
            if (!File.Exists(dbPath))
                Query(Schema);
            object[] c = Query("SELECT ID, Number, IsAdmin FROM Cashier WHERE ID = @p0", cashierID)[0];
            Cashier = new Cashier { ID = (int)c[0], Number = (string)c[1], IsAdmin = Convert.ToBoolean(c[2]) };
            object[] r = Query("SELECT ID, Number, BatchNumber, Printer1Name, Printer1Enabled, Printer1OPOS, Printer2Name, Printer2Enabled, Printer2OPOS FROM Register WHERE ID = @p0", registerID)[0];
            Register = new Register
            {
                ID = (int)r[0],
                Number = (int)r[1],
                Batch = new Batch { BatchNumber = (int)r[2] },
                Printer1 = new Printer(1, (string)r[3], Convert.ToBoolean(r[4]), Convert.ToBoolean(r[5])),
                Printer2 = new Printer(2, (string)r[6], Convert.ToBoolean(r[7]), Convert.ToBoolean(r[8])),
            };
            object[] s = Query("SELECT StoreID, StoreName, StoreAddress1, StoreAddress2, StoreCity, StoreState, StoreZip, StoreCountry, StorePhone, StoreFax, StoreEmail FROM Configuration")[0];
            Configuration = new Configuration
            {
                StoreID = (int)s[0], StoreName = (string)s[1], StoreAddress1 = (string)s[2], StoreAddress2 = (string)s[3],
                StoreCity = (string)s[4], StoreState = (string)s[5], StoreZip = (string)s[6], StoreCountry = (string)s[7],
                StorePhone = (string)s[8], StoreFax = (string)s[9], StoreEmail = (string)s[10],
            };
            Transaction = NewTransaction(new List<Entry>());
        }

        public Cashier Cashier { get; private set; }
        public Register Register { get; private set; }
        public Configuration Configuration { get; private set; }
        public Transaction Transaction { get; set; }

        [IndexerName("Variable")]
        public object this[int number]
        {
            get { object value; return variables.TryGetValue(number, out value) ? value : ""; }
            set { variables[number] = value; }
        }

        public IEnumerable<object> Variables { get { return variables.Values; } }

        /// <summary>
        /// A sale of these lines, with every tender type at no amount.
        /// </summary>
        public Transaction NewTransaction(List<Entry> entries)
        {
            List<Tender> tenders = new List<Tender>();
            foreach (object[] t in Query("SELECT ID, Code, Description FROM Tender ORDER BY ID"))
                tenders.Add(new Tender { ID = (int)t[0], Code = (string)t[1], Description = (string)t[2] });
            double number = Convert.ToDouble(Query("SELECT IFNULL(MAX(TransactionNumber), 0) + 1 FROM TenderEntry")[0][0]);
            return new Transaction(number, entries, tenders);
        }

        /// <summary>
        /// Saves the sale's used tenders as TenderEntry rows.
        /// </summary>
        public void SaveTransaction()
        {
            foreach (Tender t in Transaction.Tenders.All)
                if (t.Used)
                    Query("INSERT INTO TenderEntry (TransactionNumber, TenderID, Description, Amount, AccountHolder) VALUES (@p0, @p1, @p2, @p3, @p4)",
                        Transaction.TransactionNumber, t.ID, t.Description, t.AmountIn - t.AmountOut, t.AccountHolder);
        }

        public Recordset OpenRecordset(string sql, bool readOnly)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                    return new Recordset(Run(cmd, Adapt(sql)));
            }
        }

        /// <summary>
        /// Runs SQL with its values as parameters @p0, @p1, ...
        /// </summary>
        public List<object[]> Query(string sql, params object[] values)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
                    return Read(cmd, sql);
                }
            }
        }

        /// <summary>
        /// Turns the T-SQL forms the add-in sends into SQLite's, outside string literals only.
        /// </summary>
        static string Adapt(string sql)
        {
            // SQL Server runs this existence check on sysobjects as written. This stub rewrites
            // only this exact form, with the table given as N'[dbo].[Name]', into a lookup in
            // sqlite_master; any other wording of the check reaches SQLite unchanged.
            sql = Regex.Replace(sql, @"SELECT\s+(top\s+1\s+)?\S+\s+FROM\s+sysobjects\s+WHERE\s+id\s*=\s*object_id\(N'\[dbo\]\.\[(\w+)\]'\)\s+AND\s+OBJECTPROPERTY\(id,\s*N'IsUserTable'\)\s*=\s*1",
                "SELECT name FROM sqlite_master WHERE type = 'table' AND name = '$2'", I);
            sql = Regex.Replace(sql, @"SELECT\s+COLUMN_NAME\s+FROM\s+INFORMATION_SCHEMA\.Columns\s+where\s+TABLE_NAME\s*=\s*'(\w+)'\s+AND\s+COLUMN_NAME\s*=\s*'(\w+)'",
                "SELECT name FROM pragma_table_info('$1') WHERE name = '$2'", I);
            // Literals sit at the odd indexes.
            string[] parts = Regex.Split(sql, @"('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i += 2)
            {
                string code = parts[i];
                code = Regex.Replace(code, @"\bINT\s+IDENTITY\b", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
                code = Regex.Replace(code, @"\(MAX\)", "", I);
                code = Regex.Replace(code, @"\bISNULL\s*\(", "IFNULL(", I);
                code = Regex.Replace(code, @"\bLEN\s*\(", "LENGTH(", I);
                // RIGHT is rewritten only when its first argument is a single word and its second
                // is plain digits. With any other arguments it reaches SQLite unchanged, and
                // SQLite has no RIGHT function, while SQL Server would take it.
                code = Regex.Replace(code, @"\bRIGHT\s*\(\s*(\w+)\s*,\s*(\d+)\s*\)", "SUBSTR($1, -$2)", I);
                code = Regex.Replace(code, @"\bGETDATE\s*\(\s*\)", "datetime('now', 'localtime')", I);
                code = Regex.Replace(code, @"\b0x([0-9A-F]+)", "X'$1'", I);
                // Only a + that touches a string literal becomes ||, along with dropping the N
                // before a literal. A + between two columns or expressions stays numeric addition
                // in SQLite, whereas SQL Server joins strings with it.
                if (i + 1 < parts.Length)
                    code = Regex.Replace(Regex.Replace(code, @"(?<!\w)N$", ""), @"\+\s*$", "|| ");
                if (i > 0)
                    code = Regex.Replace(code, @"^\s*\+", " ||");
                parts[i] = code;
            }
            return string.Concat(parts);
        }

        /// <summary>
        /// DECLARE @x type SET @x = value becomes a parameter; IF [NOT] EXISTS (query) a ELSE b
        /// runs the branch that holds; anything else runs as it is.
        /// </summary>
        static List<object[]> Run(SqliteCommand cmd, string sql)
        {
            sql = sql.Trim();
            Match m = Regex.Match(sql, @"^DECLARE\s+(@\w+)\s+\w+(\s*\(\w+\))?\s+SET\s+\1\s*=\s*", I);
            if (m.Success)
            {
                int end = TermEnd(sql, m.Length);
                object value = Read(cmd, "SELECT " + sql.Substring(m.Length, end - m.Length))[0][0];
                cmd.Parameters.Add(new SqliteParameter(m.Groups[1].Value, value));
                return Run(cmd, sql.Substring(end));
            }
            m = Regex.Match(sql, @"^IF\s+(NOT\s+)?EXISTS\s*", I);
            if (m.Success)
            {
                int end = TermEnd(sql, m.Length);
                bool exists = Convert.ToInt32(Read(cmd, "SELECT EXISTS " + sql.Substring(m.Length, end - m.Length))[0][0]) == 1;
                string rest = sql.Substring(end);
                int split = TopLevel(rest, "ELSE");
                // When there is no ELSE and the test fails, nothing after the IF runs. In T-SQL,
                // an IF without BEGIN...END governs only the next statement, and the statements
                // after it still run.
                string then = split < 0 ? rest : rest.Substring(0, split);
                string other = split < 0 ? "" : rest.Substring(split + 4);
                return Run(cmd, exists != m.Groups[1].Success ? then : other);
            }
            return sql == "" ? new List<object[]>() : Read(cmd, sql);
        }

        /// <summary>
        /// ADO's types: INT as Int32, MONEY as Decimal, NVARCHAR as String, DATETIME as DateTime.
        /// </summary>
        static List<object[]> Read(SqliteCommand cmd, string sql)
        {
            cmd.CommandText = sql;
            List<object[]> rows = new List<object[]>();
            using (SqliteDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        object value = reader.GetValue(i);
                        string type = reader.GetDataTypeName(i).ToUpper();
                        if (value is long)
                            value = Convert.ToInt32(value);
                        else if (type == "MONEY" && !(value is DBNull))
                            value = Convert.ToDecimal(value);
                        row[i] = value;
                    }
                    rows.Add(row);
                }
            return rows;
        }

        static int TermEnd(string s, int i)
        {
            int end = TopLevel(s, i, j => char.IsWhiteSpace(s[j]));
            return end < 0 ? s.Length : end;
        }

        static int TopLevel(string s, string word)
        {
            return TopLevel(s, 0, i => string.Compare(s, i, word, 0, word.Length, true) == 0
                && (i == 0 || !char.IsLetterOrDigit(s[i - 1]))
                && (i + word.Length == s.Length || !char.IsLetterOrDigit(s[i + word.Length])));
        }

        // The first index from i where at holds, outside literals and parentheses, or -1.
        static int TopLevel(string s, int i, Func<int, bool> at)
        {
            int depth = 0;
            bool quoted = false;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'')
                    quoted = !quoted;
                else if (quoted)
                    continue;
                else if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (depth == 0 && at(i))
                    return i;
            }
            return -1;
        }
    }
}
