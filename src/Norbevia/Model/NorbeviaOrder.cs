/*
 * Pairs a pay request with the callback that receives its result while NorbeviaPayManager keeps
 * the order pending.
 */
using NorbeviaUnityPay;

namespace Norbevia.Model
{
	class NorbeviaOrder
	{
		public readonly APNorbeviaBasePayRequest req;
		public readonly NorbeviaPayCallback callback;

		public NorbeviaOrder(APNorbeviaBasePayRequest req, NorbeviaPayCallback callback)
		{
			this.req = req;
			this.callback = callback;
		}

	}
}
