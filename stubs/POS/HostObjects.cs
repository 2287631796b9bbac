// Stands in for the POS host program's objects that the session hands out: the cashier, the
// register with its printers and batch, the store's configuration, and the sale with its lines
// and tenders. Collections are one-based, as the host's are.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace POS
{
    /// <summary>
    /// Plain holders for the host's objects. Transaction wraps its line and tender lists in Entries
    /// and Tenders, whose Element indexers count from 1, so index 1 reads All[0] and index 0
    /// throws. A Printer must be claimed before PrintNormal, which otherwise throws; PrintNormal
    /// ignores the station and writes the printer's number as a heading, then the text, to the
    /// console.
    /// </summary>
    public class Cashier
    {
        public int ID { get; set; }
        public string Number { get; set; }
        public bool IsAdmin { get; set; }
    }

    public class Register
    {
        public int ID { get; set; }
        public int Number { get; set; }
        public Printer Printer1 { get; set; }
        public Printer Printer2 { get; set; }
        public Batch Batch { get; set; }
    }

    public class Batch
    {
        public int BatchNumber { get; set; }
    }

    /// <summary>
    /// An OPOS printer prints by writing its text to standard output under its heading.
    /// </summary>
    public class Printer
    {
        private readonly int number;
        private bool claimed;

        public Printer(int number, string name, bool enabled, bool opos)
        {
            this.number = number;
            PrinterName = name;
            Enabled = enabled;
            IsOPOS = opos;
        }

        public string PrinterName { get; private set; }
        public bool Enabled { get; private set; }
        public bool IsOPOS { get; private set; }

        public void Claim()
        {
            claimed = true;
        }

        public void PrintNormal(int station, string data)
        {
            if (!claimed)
                throw new InvalidOperationException("Printer " + number + " is not claimed.");
            Console.WriteLine("Printer " + number);
            Console.WriteLine(data);
        }

        public void Release()
        {
            claimed = false;
        }
    }

    public class Configuration
    {
        public int StoreID { get; set; }
        public string StoreName { get; set; }
        public string StoreAddress1 { get; set; }
        public string StoreAddress2 { get; set; }
        public string StoreCity { get; set; }
        public string StoreState { get; set; }
        public string StoreZip { get; set; }
        public string StoreCountry { get; set; }
        public string StorePhone { get; set; }
        public string StoreFax { get; set; }
        public string StoreEmail { get; set; }
    }

    public class Transaction
    {
        public Transaction(double number, List<Entry> entries, List<Tender> tenders)
        {
            TransactionNumber = number;
            Entries = new Entries(entries);
            Tenders = new Tenders(tenders);
        }

        public double TransactionNumber { get; private set; }
        public Entries Entries { get; private set; }
        public Tenders Tenders { get; private set; }
    }

    public class Entries
    {
        public Entries(List<Entry> entries)
        {
            All = entries;
        }

        public List<Entry> All { get; private set; }
        public int Count { get { return All.Count; } }

        [IndexerName("Element")]
        public Entry this[int index] { get { return All[index - 1]; } }
    }

    public class Entry
    {
        public Entry(string lookupCode, decimal price, double quantity)
        {
            Item = new Item { ItemLookupCode = lookupCode, Description = lookupCode };
            Price = price;
            Quantity = quantity;
            Comment = "";
        }

        public Item Item { get; private set; }
        public decimal Price { get; private set; }
        public double Quantity { get; private set; }
        public string Comment { get; set; }
        public Entry TagBehindEntry { get { return null; } }
    }

    public class Item
    {
        public string ItemLookupCode { get; set; }
        public string Description { get; set; }
    }

    public class Tenders
    {
        public Tenders(List<Tender> tenders)
        {
            All = tenders;
        }

        public List<Tender> All { get; private set; }
        public int Count { get { return All.Count; } }

        [IndexerName("Element")]
        public Tender this[int index] { get { return All[index - 1]; } }
    }

    public class Tender
    {
        public Tender()
        {
            AccountHolder = "";
        }

        public int ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal AmountIn { get; set; }
        public decimal AmountOut { get; set; }
        public string AccountHolder { get; set; }
        public bool Used { get { return AmountIn != 0 || AmountOut != 0; } }
    }
}
