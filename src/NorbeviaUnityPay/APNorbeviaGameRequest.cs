/*
 * Purchase request that keeps the default type "save".
 */
namespace NorbeviaUnityPay
{
    public class APNorbeviaGameRequest:APNorbeviaBasePayRequest
    {
        public APNorbeviaGameRequest() : base()
        {
            this.mType = "save";
        }
    }
}
