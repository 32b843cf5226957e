/*
 * Purchase request whose type is "bg".
 */
namespace NorbeviaUnityPay
{
	public class APNorbeviaGoodsRequest:APNorbeviaBasePayRequest
	{
		public APNorbeviaGoodsRequest() : base()
		{
			this.mType = "bg";
		}
	}
}
