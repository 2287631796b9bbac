/*
 * Thin wrappers over objects reached through QSSession. Each class fetches its underlying object
 * once, in its constructor, from a parent: the session, a register, a transaction or a tender
 * list. After that, every property read or write goes through QSSession.Get, Set or Exec on that
 * object, so nothing is cached and each read returns the object's current value. Navigation runs
 * from the session to the cashier and register, from the register to its printers and batch, and
 * from a transaction to its tenders, taxes and customer.
 */
using System;

namespace QSRulesInterface
{
    /// <summary>
    /// OPOS station numbers, so the values are passed to the printer as they are.
    /// </summary>
    public enum PrinterStation : int
    {
        Journal = 1,
        Receipt = 2,
        Slip = 4,
    }

    public class QSCashier
    {
        private object cashier;
        private QSSession thisQS;

        /// <summary>
        /// The casts require the underlying value to be exactly the type written here (a boxed int
        /// does not unbox as long, for instance); a mismatch throws InvalidCastException.
        /// </summary>
        public bool IsAdmin { get { return (bool)QSSession.Get(cashier, "IsAdmin"); } }
        public int CashierID { get { return (int)QSSession.Get(cashier, "ID"); } }
        public string Number { get { return (string)QSSession.Get(cashier, "Number"); } }

        public QSCashier(QSSession qs)
        {
            thisQS = qs;
            cashier = QSSession.Get(qs.Session, "Cashier");
        }
    }

    public class QSRegister
    {
        private object register;
        private QSSession thisQS;

        public int RegisterID { get { return (int)QSSession.Get(register, "ID"); } }
        public int Number { get { return (int)QSSession.Get(register, "Number"); } }
        /// <summary>
        /// Printer1, Printer2 and Batch build a fresh wrapper on every read, each over whatever
        /// object Get returns at that moment.
        /// </summary>
        public QSPrinter Printer1 { get { return new QSPrinter(QSSession.Get(register, "Printer1")); } }
        public QSPrinter Printer2 { get { return new QSPrinter(QSSession.Get(register, "Printer2")); } }
        public QSBatch Batch { get { return new QSBatch(QSSession.Get(register, "Batch")); } }

        public QSRegister(QSSession qs)
        {
            thisQS = qs;
            register = QSSession.Get(qs.Session, "Register");
        }
    }

    public class QSPrinter
    {
        private object printer;

        public string PrinterName { get { return (string)QSSession.Get(printer, "PrinterName"); } }
        public bool IsEnabled { get { return (bool)QSSession.Get(printer, "Enabled"); } }
        public bool IsOPOS { get { return (bool)QSSession.Get(printer, "IsOPOS"); } }

        public QSPrinter(object prn)
        {
            printer = prn;
        }

        public void Claim()
        {
            QSSession.Exec(printer, "Claim");
        }

        public void Print(PrinterStation station, string sText)
        {
            // The station is sent as its int value, so Receipt goes as 2 and Journal as 1, and the
            // text is passed to PrintNormal unchanged.
            QSSession.Exec(printer, "PrintNormal", new object[] { (int)station, sText });
        }

        public void Release()
        {
            QSSession.Exec(printer, "Release");
        }
    }

    public class QSBatch
    {
        private object batch;

        public int BatchNumber { get { return (int)QSSession.Get(batch, "BatchNumber"); } }

        public QSBatch(object bat)
        {
            batch = bat;
        }
    }

    public class QSTenders
    {
        public object tenders;
        public QSTransaction thisTrans;

        public QSTenders(QSTransaction qst)
        {
            thisTrans = qst;
            // Requires qst.transaction to be set; the list object is read once here, while Count
            // is read from it on every access.
            tenders = QSSession.Get(qst.transaction, "Tenders");
        }

        public int Count { get { return (int)QSSession.Get(tenders, "Count"); } }

        /// <summary>
        /// Each call builds a new QSTender, which fetches its element through the list's Element
        /// property when it is constructed.
        /// </summary>
        public QSTender GetEntry(int index)
        {
            return new QSTender(this, index);
        }
    }

    public class QSTender
    {
        private QSTenders thisTenders;
        public object tender;

        public QSTender(QSTenders qsts, int i)
        {
            thisTenders = qsts;
            tender = QSSession.Get(qsts.tenders, "Element", new object[] { i });
        }

        public string Code { get { return (string)QSSession.Get(tender, "Code"); } }
        public string Description { get { return (string)QSSession.Get(tender, "Description"); } }
        public bool Used { get { return (bool)QSSession.Get(tender, "Used"); } }
        /// <summary>
        /// Setters hand the value to QSSession.Set as a one-element argument array, the same shape
        /// Get and Exec take for their arguments; AmountOut has no setter.
        /// </summary>
        public decimal AmountIn { get { return (decimal)QSSession.Get(tender, "AmountIn"); } set { QSSession.Set(tender, "AmountIn", new object[] { value }); } }
        public decimal AmountOut { get { return (decimal)QSSession.Get(tender, "AmountOut"); } }
        public string AccountHolder { get { return (string)QSSession.Get(tender, "AccountHolder"); } set { QSSession.Set(tender, "AccountHolder", new object[] { value }); } }
    }

    public class QSItemTaxes
    {
        public object itemTaxes;
        public QSTransaction thisTrans;

        public QSItemTaxes(QSTransaction qst)
        {
            thisTrans = qst;
            itemTaxes = QSSession.Get(qst.transaction, "ItemTaxes");
        }
    }

    public class QSItemTax
    {
        public object ItemTax;

        public QSItemTax(object itemTax)
        {
            ItemTax = itemTax;
        }
    }

    public class QSCustomer
    {
        public object customer;
        public QSTransaction thisTrans;

        public QSCustomer(QSTransaction qst)
        {
            thisTrans = qst;
            customer = QSSession.Get(qst.transaction, "Customer");
        }

        public int CustomerID { get { return (int)QSSession.Get(customer, "ID"); } }
    }

    public class QSTaxChangeReasonCode
    {
        public object oTCRC;

        public QSTaxChangeReasonCode(QSSession qs, string sReasonCode)
        {
            // Holds whatever Exec returns for the reason code; nothing here reads it back.
            oTCRC = QSSession.Exec(qs.Session, "TaxChangeReasonCode", new object[] { sReasonCode });
        }
    }

    /// <summary>
    /// One gift card of a transaction line.
    /// </summary>
    public struct GivexStruct
    {
        public string CardNumber;
    }
}
