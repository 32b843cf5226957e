/*
 * Result handed back to callers. The constructor sets the code and message, and the other fields
 * default to empty strings. ToJsonString writes all seven fields as one JSON object, which
 * ToString also returns.
 */
using System;
using Norbevia.Comm;

namespace NorbeviaUnityPay
{
    public class APNorbeviaResponse
    {
		public APNorbeviaResponse(string resultCode,string resultMsg)
        {
			this.resultCode = resultCode;
			this.resultMsg = resultMsg;
        }

		public String resultCode = "";
		public String resultInerCode = "";
		public String billno = "";
		public String payChannel = "";
		public String resultMsg = "";
		public String extra = "";
		public String appExtends = "";


		/// <summary>
		/// The keys match the field names exactly, so any reader of this JSON depends on them
		/// staying unchanged.
		/// </summary>
		public String ToJsonString() {
			JSONObject json = new JSONObject();
			json.Add("resultCode", new JSONString(resultCode));
            json.Add("resultInerCode", new JSONString(resultInerCode));
            json.Add("billno", new JSONString(billno));
            json.Add("payChannel", new JSONString(payChannel));
            json.Add("resultMsg", new JSONString(resultMsg));
            json.Add("extra", new JSONString(extra));
            json.Add("appExtends", new JSONString(appExtends));
			return json.ToString();
		}
		
		public override String ToString() {
			return this.ToJsonString();
		}
    }
}
