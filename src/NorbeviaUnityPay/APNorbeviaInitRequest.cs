/*
 * Request carrying the account fields that Initialize needs, with nothing added.
 */
namespace NorbeviaUnityPay
{
	public class APNorbeviaInitRequest:APNorbeviaBaseRequest
    {
		public APNorbeviaInitRequest() : base()
        {
        }
	}
}
