/*
 * Holds the SDK version sent with requests and the command names that MCommNetResult matches by
 * substring against its CMD to choose which response sections to parse. Also holds the event names
 * passed to the data reporter when pay, reprovide or product info flows start.
 */
using NorbeviaUnityPay;

namespace Norbevia.Comm
{
	class MConstant
	{

		/*********** NETWORK ************/
		public const string SDK_VERSION = "3.1";

		//  GetKey
		public const string CMD_GET_KEY = "get_key";

		//	GetIP
		public const string CMD_GET_IP_LIST = "get_ip";

		// <info receiver>
		public const string CMD_INFO = "info";

		// <order>
		public const string CMD_ORDER = "order";

		// <provide>
		public const string CMD_PROVIDE = "provide";

		//  GetOpenId
		public const string MP_SHORT_OPENID = "get_short_openid";

		//  mp
		public const string MP_INFO = "mp";
		/*********** NETWORK ************/

		public const string UNITY_API_CALL = "unity.api.call";
		public const string UNITY_ENTER_PAY = "unity.enter.pay";
		public const string UNITY_ENTER_REPROVIDE = "unity.enter_reprovide";
		public const string UNITY_ENTER_PRODUCTINFO = "unity.enter_productinfo";
		public const string UNITY_CHANNEL_PAYRESULT = "unity.channel.payresult";
		public const string UNITY_PS4_PAY = "unity.ps4.pay";
		public const string UNITY_PS4_REPROVIDE = "unity.ps4.reprovide";
		public const string UNITY_PS4_PRODUCTINFO = "unity.ps4.productinfo";
		
	}
}
