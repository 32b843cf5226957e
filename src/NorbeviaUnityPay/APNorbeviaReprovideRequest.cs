/*
 * Purchase-shaped request used for reprovide; it keeps the default type "save".
 */
namespace NorbeviaUnityPay
{
    public class APNorbeviaReprovideRequest:APNorbeviaBasePayRequest
    {
		public APNorbeviaReprovideRequest() : base()
        {
        }
    }
}
