/*
 * Uploads collected report data to a fixed logging endpoint keyed by DC.OfferId; responses and
 * errors are only logged.
 */
using Norbevia.Comm;

using NorbeviaUnityPay;

namespace Norbevia.NetWork
{
	class MDataReportReq : MBaseHttpReq
	{
		public const string _TAG = "MDataReportReq";
		public const string DOMAIN = "report.example";
		public const string CGI = "/cgi-bin/log_data.fcg?offer_id={0}";

		public string ReportData { get; set; }

		public override string GetURL ()
		{
			string cgi = string.Format(CGI, DC.OfferId);
			string url = "http://" + DOMAIN + cgi;
			ULog.Log (_TAG, "RequestURL: " + url);
			return url;
		}

		public override void OnNetFinish (string response)
		{
			ULog.Log (TAG, "DataReport response: " + response);
		}

		public override void OnNetError (string errInfo)
		{
			ULog.Log (TAG, "DataReport response: " + errInfo);
		}

		/// <summary>
		/// The data is GZip-compressed, Base64-encoded and URL-escaped, and that form is sent as
		/// t=g with c only when it is shorter than the raw text. Otherwise the raw text itself is
		/// posted as a parameter name with an empty value.
		/// </summary>
		public override void ConstructParam ()
		{
			if (!string.IsNullOrEmpty (ReportData)) {
				string compressed = CommTools.GZipCompress (ReportData);
				string encoded = CommTools.URLEncode (compressed);
				if (!string.IsNullOrEmpty (encoded) && encoded.Length < ReportData.Length) {
					postParam ["t"] = "g";
					postParam ["c"] = encoded;
				} else {
					postParam [ReportData] = "";
				}
			}
		}
	}
}
