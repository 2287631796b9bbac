/*
 * Groups one transaction result as text fields plus one print flag; as a struct, assignment copies
 * every field.
 */
using System.Windows.Forms;
using QSRulesInterface;

namespace RMSPaymentAddin
{
	public struct IPPResult
	{
		public string HostResponseText;
		public string TransactionStatus;
		public string TransactionAmount;
		public string AuthNum;
		public string ReferenceNum;
		public string AccountNumber;
		public string TransactionType;
		public string TransactionCardType;
		public string CardEntryMode;
		public string BatchTotals;
		public string CVM;
		public string MerchantID;
		public string TerminalID;
		public string TipAmount;
		public string TotalAmount;
		public string CardBalance;
		/// <summary>
		/// The only non-string field here, so it defaults to false when left unset.
		/// </summary>
		public bool ECRPrintReceipt;
    }
}
