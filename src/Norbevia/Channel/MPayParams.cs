namespace Norbevia.Channel {
	/// <summary>
	/// What a channel sends with its order.
	/// </summary>
	public class OrderParams {
		public string PayCurrency { get; set; } = "";
		public string PayAmt { get; set; } = "";
		public bool HasGoodsList { get; set; }
		public string Amt { get; set; } = "";
	}

	/// <summary>
	/// What a channel sends with its delivery.
	/// </summary>
	public class ProvideParams {
		public string Currency { get; set; }
		public string Num { get; set; }
		public string BillNo { get; set; }
		public string Receipt { get; set; }
		public string ReceiptSig { get; set; }
	}

	/// <summary>
	/// The backend's answer to an order.
	/// </summary>
	public class OrderResult {
		public string BillNo { get; set; }
		public string MInfo { get; set; }
		public string CurrencyAmt { get; set; }
		public string Currency { get; set; }
		public string OfferName { get; set; }
		public string ProductName { get; set; }
		public string Num { get; set; }
		public string PayInfo { get; set; }
	}

	/// <summary>
	/// The backend's answer to a delivery.
	/// </summary>
	public class ProvideResult {
		public string ProvideMes { get; set; }
		public string VerifyRes { get; set; }
		public bool IsErrorConsume { get; set; }
	}
}
