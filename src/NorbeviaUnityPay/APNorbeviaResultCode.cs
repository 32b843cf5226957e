/*
 * String result codes returned to callers. RET_OK is "0" and RET_ERROR is "-1"; MPObserver uses
 * only these two.
 */
namespace NorbeviaUnityPay
{
	public class APNorbeviaResultCode
	{
		public const string RET_ERROR = "-1";
		public const string RET_OK = "0";
		public const string RET_CANCEL = "1";
		public const string RET_PARAM_ERROR = "2";
		public const string RET_NET_ERROR = "3";
		public const string RET_PROVIDE_ERROR = "4";
		public const string RET_IN_PROCESSING = "5";
		public const string RET_NO_REPROVIDE_PRODUCT = "6";
		public const string RET_LOGIN_INVALID = "7";
	}
}
