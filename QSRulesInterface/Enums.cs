/*
 * Defines integer-backed enumerations for recall kinds, receipt printing choices, status
 * categories, tender types, transaction types and barcode formats.
 */
namespace QSRulesInterface
{
	/// <summary>
	/// Every member here has an explicit value, so reordering or inserting members leaves the
	/// existing numbers unchanged.
	/// </summary>
	public enum RecallTypeEnum : int
	{
		recallNone = 0,
		recallTransactionForReturn = 1,
		recallTransactionForRepost = 2,
		recallTransactionForVoid = 3,
		recallOrder = 4,
		recallTransactionOnHold = 5,
	}

	public enum ReceiptPrintMode : int
	{
		DoNotPrint = 0,
		AutoPrint = 1,
		AskCashier = 2,
	}

	/// <summary>
	/// Values step by hundreds from 100 to 900, so the enum's default of zero matches no named
	/// category.
	/// </summary>
	public enum StatusCategoryEnum : int
	{
		ServerFail = 100,
		NotFound = 200,
		Validation = 300,
		InvalidOperation = 400,
		InsufficientPrivilege = 500,
		FileIOFail = 600,
		HardwareFail = 700,
		General = 800,
		Warning = 900,
	}

	public enum TenderTypeEnum : int
	{
		Other = 0,
		Cash = 1,
		Check = 2,
		CreditCard = 3,
		Account = 4,
		tenderFive = 5,
		FoodStamp = 6,
		ECCashCard = 7,
		Voucher = 8,
		DebitCard = 9,
	}

	/// <summary>
	/// Values run without gaps from 0 to 21.
	/// </summary>
	public enum TransactionTypeEnum : int
	{
		Zero = 0,
		Sales = 1,
		WorkOrder = 2,
		Quote = 3,
		BackOrder = 4,
		Layaway = 5,
		Six = 6,
		Seven = 7,
		Eight = 8,
		Nine = 9,
		Ten = 10,
		Drop = 11,
		PayOut = 12,
		NoSale = 13,
		AbortedTransaction = 14,
		AccountPayment = 15,
		XReport = 16,
		ZReport = 17,
		ZZReport = 18,
		BlindCloseout = 19,
		AccountAdjustment = 20,
		FinanceCharge = 21,
	}

	/// <summary>
	/// Backed by short rather than int, so this enum's values fit in 16 bits.
	/// </summary>
	public enum barcodeFormatEnum : short
	{
		None = 0,
		_2of5 = 1,
		Interleaved2of5 = 2,
		_3of9 = 3,
		CodabarRationalized = 4,
		_3of9extended = 5,
		Code128A = 6,
		Code128B = 7,
		Code128C = 8,
		UPCA = 9,
		MSIPlessey = 10,
		Code93 = 11,
		ExtendedCode93 = 12,
		EAN13 = 13,
		EAN8 = 14,
		PostNet = 15,
	}
}
