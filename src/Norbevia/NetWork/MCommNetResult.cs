/*
 * Parses a JSON payment server response into a result code, a message and decrypted fields. The
 * CMD property is matched by substring to pick the sections to read: get_key, order, provide and
 * info. Section payloads in rsp_msg are AES-decrypted with cryptKey. cryptKey starts as DC.BaseKey
 * and is replaced by the key a get_key section delivers. get_key is handled first, so a key in the
 * same response applies to the sections after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Norbevia.Comm;
using Norbevia.Comm.Debug;
using Norbevia.NetWork;

using NorbeviaUnityPay;

namespace Norbevia.NetWork
{
	class MCommNetResult : MNetResult
	{
		public const string TAG = "MCommNetResult";
		private string cryptKey = DC.BaseKey;

		public string CMD { get; set; }

		/***************** LOADER ****************/
		public string OrderInfo { get; set; }
		public string BillNo { get; set; }

		public string Info { get; set; }
		public string CurrencyAmt { get; set; }
		public string CurrencyType { get; set; }
		public string Num { get; set; }
		public string ProductName { get; set; }
		public string OfferName { get; set; }
		/***************** LOADER ****************/

		/***************** INFO ****************/
		public string MallMpInfo { get; set; }
		public string InfoMsg { get; set; }
		/***************** INFO ****************/
	
		/***************** PROVIDE ****************/
		public string VerifyRes { get; set; }
		/***************** PROVIDE ****************/



		public override void ParseResponse (string response)
		{
			ULog.Log (TAG, "NetResponseData: " + response);
			JSONNode node = JSON.Parse (response);
			// A null parse result or an unset CMD skips every section.
			if (node != null && !string.IsNullOrEmpty(CMD)) {
				if (CMD.Contains(MConstant.CMD_GET_KEY)) {
					ParseGetKey (node [MConstant.CMD_GET_KEY].AsObject);
				}
				if (CMD.Contains(MConstant.CMD_ORDER)) {
					ParseOrder (node [MConstant.CMD_ORDER].AsObject);
				}
				if (CMD.Contains(MConstant.CMD_PROVIDE)) {
					ParseProvide (node [MConstant.CMD_PROVIDE].AsObject);
				}
				if (CMD.Contains(MConstant.CMD_INFO)) {
					ParseInfo (node [MConstant.CMD_INFO].AsObject);
				}
			}

			// Leaves ResultMsg as "" rather than null or empty after parsing.
			if(string.IsNullOrEmpty(ResultMsg)) {
				ResultMsg = "";
			}
		}

		void ParseGetKey (JSONObject keyInfo)
		{
			// This section's ret is only logged on failure and does not set ResultCode.
			int retCode = (int)keyInfo ["ret"];
			if (retCode == NetRetCode.OK) {
				string keyData = keyInfo ["key_info"].Value;
				int keyDataLen = keyInfo ["key_info_len"].AsInt;
				string plainKeyData = CommTools.AESDecrypt (keyData, DC.BaseKey);

				// The length check keeps Substring in range. With key_info_len 20 and 32 decrypted
				// characters, the first 20 are kept and read as key=value pairs.
				if (!string.IsNullOrEmpty (plainKeyData) && keyDataLen <= plainKeyData.Length) {
          //去除解密后无效的字符
					plainKeyData = plainKeyData.Substring (0, keyDataLen);
					Dictionary<string, string> keyMap = CommTools.KV2Map (plainKeyData);
					keyMap.TryGetValue ("cryptkey", out cryptKey);
				}
			} else {
				ULog.LogError (TAG, "get_key error,retCode = " + retCode);
			}
		}

		void ParseOrder (JSONObject orderInfo)
		{
			ResultCode = (int)orderInfo ["ret"];
			if (ResultCode == NetRetCode.OK) {
				string encodeData = orderInfo ["rsp_msg"];
				HandleOrderData (DecryptResponseStr (encodeData));
			} else {
				ResultMsg = orderInfo ["msg"];
			}
		}

		void ParseProvide (JSONObject provideInfo)
		{
			ResultCode = (int)provideInfo ["ret"];
			if (ResultCode == NetRetCode.OK) {
				HandleProvideData (provideInfo);
			} else {
				// These two codes still have rsp_msg decrypted into VerifyRes, and they also take
				// the server message.
				if (ResultCode == NetRetCode.ERROR_1138 || ResultCode == NetRetCode.ERROR_5017) { // 支付结果未知或成功
					HandleProvideData (provideInfo);
				}
				ResultMsg = provideInfo ["msg"];
			}
		}

		void ParseInfo (JSONObject info)
		{
			ResultCode = (int)info ["ret"];
			if (ResultCode == NetRetCode.OK) {
				JSONObject mpInfo = info ["mp_info"].AsObject;
				// MallMpInfo keeps the whole mp_info JSON, but only when its buycurrency is
				// non-empty.
				if (!string.IsNullOrEmpty (mpInfo ["buycurrency"])) {
					MallMpInfo = mpInfo.ToString ();
				}

				InfoMsg = DecryptResponseStr (info ["rsp_msg"]);
			} else {
				ResultMsg = info ["msg"];
			}
		}

		void HandleOrderData (string jOrderInfo)
		{
			if (!string.IsNullOrEmpty (jOrderInfo)) {
				JSONNode rspJson = JSON.Parse (jOrderInfo);
				ULog.Log ("Order", jOrderInfo);
				if (rspJson != null) {

					OrderInfo = rspJson ["order_info"];
					BillNo = rspJson ["billno"];
					// Info holds the nested info object serialized back to JSON text rather than a
					// single value.
					Info = rspJson ["info"].AsObject.ToString ();
					CurrencyAmt = rspJson ["currency_amt"];
					CurrencyType = rspJson ["currency_type"];
					Num = rspJson ["num"];
					ProductName = rspJson ["product_name"];
					OfferName = rspJson ["offer_name"];
				}
			}
		}

		void HandleProvideData (JSONObject jProvideInfo)
		{
			string resultInfo = DecryptResponseStr (jProvideInfo ["rsp_msg"]);
			JSONNode resultJson = JSON.Parse (resultInfo);
			if (resultJson != null) {
				VerifyRes = resultJson ["verify_res"];
			}
		}


		/// <summary>
		/// Decrypts only the text before the first '_', e.g. "AB12_x" decrypts "AB12". Empty input
		/// or input without '_' yields "".
		/// </summary>
		string DecryptResponseStr (string encodeData)
		{
			string plainData = "";
			if (!string.IsNullOrEmpty (encodeData)) {
				int keyIndex = encodeData.IndexOf ("_");
				if (keyIndex != -1) {
					string data = encodeData.Substring (0, keyIndex);
					plainData = CommTools.AESDecrypt (data, cryptKey);
				}
			}
			ULog.Log (TAG, "DecryptMsg: " + plainData);
			return plainData;
		}
	}
}
