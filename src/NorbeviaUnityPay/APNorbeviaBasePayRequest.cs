/*
 * Holds the fields shared by purchase-type requests. drmInfo and productId, together with the
 * inherited country, feed into the encoded parameters of payment-backend calls.
 */
namespace NorbeviaUnityPay
{
    public abstract class APNorbeviaBasePayRequest:APNorbeviaBaseRequest
    {
        protected APNorbeviaBasePayRequest() : base()
        {
        }

        //资源ID
        public string resId;

        //道具信息
        public string drmInfo;

        //支付图标
        public string payChannel;

        public string productId;
    }
}
