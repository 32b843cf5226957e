using System.Collections.Generic;
using NorbeviaUnityPay;

namespace Norbevia.Channel {
	/// <summary>
	/// A channel's query of product details.
	/// </summary>
	public abstract class MBaseProductInfoChannel {
		public NorbeviaGetProductCallback Callback { get; set; }
		public List<string> QueryProductList { get; set; }

		public abstract void StartQuery();
	}
}
