/*
 * Treats any non-empty response as success and keeps the raw text in MpJson; an empty one leaves
 * ResultCode unchanged.
 */
using NorbeviaUnityPay;


namespace Norbevia.NetWork
{
	class MMPNetResult : MNetResult
	{
		public const string TAG = "MCommNetResult";

		public string MpJson{ set; get; }

		public override void ParseResponse (string response)
		{
			ULog.Log (TAG, "MP NetResponseData: " + response);
			if (response != null && response.Length > 0) {
				ResultCode = NetRetCode.OK;
			}
			MpJson = response;
		}
	}
}
