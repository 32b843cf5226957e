/*
 * HTTP request for mobile mp info. The URL embeds the request's offer id, and the post parameters
 * copy identity and session fields from NorbeviaRequest. The outcome goes to NetResult and
 * NetObserver; both must be set beforehand, or the outcome is only logged as an error.
 */
using UnityEngine;

using NorbeviaUnityPay;

using Norbevia.Comm;
using Norbevia.Model;
using Norbevia.NetWork;
using Norbevia.UnityPay;

namespace Norbevia.NetWork
{
	class MMPReq : MBaseHttpReq
	{
		public const string _TAG = "MMPReq";

		public const string CGI = "/v1/r/{0}/mobile_mp_info";

		public string ReqType{ set; get; }

		public APNorbeviaBaseRequest NorbeviaRequest{ set; get; }

		public override string GetURL ()
		{
			// Unlike ConstructParam, this does not check NorbeviaRequest, so it must be set before
			// the URL is built.
			string cgi = string.Format (CGI, NorbeviaRequest.offerId);
			string url = HttpReqType + DC.NetCfg.GetDomain () + cgi;
			ULog.Log (_TAG, "RequestURL: " + url);

			return url;
		}

		public override void OnNetFinish (string response)
		{
			if (NetResult == null || NetObserver == null) {
				ULog.LogError (_TAG, "NetResult or NetObserver is null!");
			} else {
				NetResult.ParseResponse (response);
				NetObserver.OnFinish (NetResult);
			}
		}

		public override void OnNetError (string errInfo)
		{
			if (NetResult == null || NetObserver == null) {
				ULog.LogError (_TAG, "NetResult or NetObserver is null!");
			} else {
				// A network failure is reported with NetRetCode.ERROR and the error text as the
				// message.
				NetResult.ResultCode = NetRetCode.ERROR;
				NetResult.ResultMsg = errInfo;

				NetObserver.OnError (NetResult);
			}
		}

		public override void ConstructParam ()
		{
			if (NorbeviaRequest == null) {
				return;
			}
			postParam ["offer_id"] = NorbeviaRequest.offerId;
			postParam ["openid"] = NorbeviaRequest.openId;
			postParam ["pf"] = NorbeviaRequest.pf;
			postParam ["pfkey"] = NorbeviaRequest.pfKey;
			postParam ["format"] = "json";

			postParam ["openkey"] = NorbeviaRequest.openKey;
			postParam ["session_id"] = NorbeviaRequest.sessionId;

			postParam ["zoneid"] = NorbeviaRequest.zoneId;
			postParam ["session_type"] = NorbeviaRequest.sessionType;

			postParam ["sdkversion"] = MConstant.SDK_VERSION;
			postParam ["key_len"] = "newkey";
			postParam ["extend"] = NorbeviaRequest.appExtends;
			postParam ["type"] = NorbeviaRequest.Type;

			// Pay requests also add currency, country and the pay channel as pay_method. They add
			// drm_info, URL-escaped, only when it is present.
			if (NorbeviaRequest is APNorbeviaBasePayRequest) {
				APNorbeviaBasePayRequest request = (APNorbeviaBasePayRequest)NorbeviaRequest;

				if (!string.IsNullOrEmpty(request.drmInfo)) {
					string drmInfo = WWW.EscapeURL(request.drmInfo);
					postParam ["drm_info"] = drmInfo;
				}

				postParam ["currency_type"] = request.currencyType;
				postParam ["country"] = request.country;
				postParam ["pay_method"] = request.payChannel;
			}

		}
	}
}
