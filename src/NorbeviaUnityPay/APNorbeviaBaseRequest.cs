/*
 * Holds the account and routing fields common to every request, with placeholder defaults for
 * openKey, sessionId, sessionType and pfKey.
 */
using System;

namespace NorbeviaUnityPay
{
    public abstract class APNorbeviaBaseRequest
    {
        //业务方应用唯一标识
        public string offerId;

        //用户身份账号
        public string openId;

        //游戏服ID
        public string zoneId;

        //货币分区ID
        public string goodsZoneId;

        //支付渠道
        public string pf;

        //支付渠道扩展信息
        public string appExtends;

        //扩展字段
        public string channelExtras;

        //计费币种
        public string currencyType;

        //国家代码
        public string country;

        //openKey,赋"openKey"即可
        public string openKey = "openKey";

        //米大师账号体系id,赋"hy_gameid"
        public string sessionId = "hy_gameid";

        //米大师账号体系赋"st_dummy"
        public string sessionType = "st_dummy";

        //支付渠道对应的字段 由业务方提供
        public string pfKey = "pfKey";
        
        /// <summary>
        /// Subclass constructors overwrite this. It is sent as the type parameter unless an info
        /// type is set or the request is a cart purchase.
        /// </summary>
        protected string mType = "save";

        //支付类型
		public string Type {
			get {
				return this.mType;
			}
		}
        
    }
}
