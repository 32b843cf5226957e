/*
 * Subscription purchase request typed "unimonth". When ordering, autoPay sets the producttype
 * parameter to "2", otherwise "0".
 */
namespace NorbeviaUnityPay {
    public class APNorbeviaSubscribeRequest : APNorbeviaBasePayRequest {
        public APNorbeviaSubscribeRequest() : base() {
            this.mType = "unimonth"; // 包月类型
        }

        //传会员类型给支付中心，让支付中心拉取该会员类型图片显示
        public string serviceCode;

        //传会员类型给支付中心，让支付中心拉取该会员类型名称显示
        public string serviceName;

        //是否自动续费
        public bool autoPay;
    }
}
