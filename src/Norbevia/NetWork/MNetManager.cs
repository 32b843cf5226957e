/*
 * Builds payment-backend requests. Each call creates a fresh GameObject, attaches a request
 * component, copies its arguments onto it, sets a result object and an observer, and starts it;
 * the component destroys its own GameObject when done. Order and Provide share MCommHttpsPost and
 * differ only in the fields set and the command. Info lookups route their outcome through
 * MPObserver, which flattens it into a two-key map for NorbeviaGetInfoCallback. ReportData sends
 * buffered log groups and then clears the reporter.
 */
using System;
using Norbevia.Comm;
using UnityEngine;
using System.Collections.Generic;
using NorbeviaUnityPay;


namespace Norbevia.NetWork
{
	//网络处理
	class MNetManager : Singleton<MNetManager>
	{
		public MNetManager ()
		{
		}

		public const string TAG = "MNetManager";

		/***************米大师请求start**********************/
		
		//下单
		public void Order(String pay_method,
		                  String currency_type,
		                  String payCurrencyType,
		                  string payAmt,
		                  string service_code,
		                  string buy_quantity,string amt,
		                  APNorbeviaBaseRequest request,IMNetObserver observer){
			
			// The new GameObject hosts the coroutine. Set every field before StartRequest, because
			// ConstructParam reads them when the coroutine begins.
			GameObject gameObject = new GameObject();
			MCommHttpsPost commHttpsPost = gameObject.AddComponent<MCommHttpsPost>();
			commHttpsPost.PayMethod = pay_method;
			commHttpsPost.CurrencyType = currency_type;
			commHttpsPost.PayCurrencyType= payCurrencyType;
			commHttpsPost.PayAmount = payAmt;
			commHttpsPost.ServiceCode = service_code;
			commHttpsPost.BuyQuantity = buy_quantity;
			commHttpsPost.AMT = amt;
			
			commHttpsPost.NorbeviaRequest = request;
			commHttpsPost.NetObserver = observer;
			commHttpsPost.NetResult = new MCommNetResult();
			commHttpsPost.CMD = MConstant.CMD_ORDER;
			commHttpsPost.StartRequest();
		}
		
		
		//发货
		//补单
		public void Provide(bool isReProvide,
		                    String currency_type,
		                    string pay_method,
		                    string num,
		                    string billno,
		                    string receipt,
		                    string receipt_openid,
		                    string receipt_sign,
		                    APNorbeviaBaseRequest request,IMNetObserver observer){
			
			GameObject gameObject = new GameObject();
			MCommHttpsPost commHttpsPost = gameObject.AddComponent<MCommHttpsPost>();
			// isReProvide decides whether the action "reprovide" or "provide" is sent when the
			// parameters are encoded.
			commHttpsPost.IsReProvide = isReProvide;
			commHttpsPost.CurrencyType = currency_type;
			commHttpsPost.PayMethod = pay_method;
			commHttpsPost.Num = num;
			commHttpsPost.Billno = billno;
			commHttpsPost.Receipt = receipt;
			commHttpsPost.ReceiptOpenid = receipt_openid;
			commHttpsPost.ReceiptSign = receipt_sign;
			
			commHttpsPost.NorbeviaRequest = request;
			commHttpsPost.NetObserver = observer;
			commHttpsPost.NetResult = new MCommNetResult();
			commHttpsPost.CMD = MConstant.CMD_PROVIDE;
			commHttpsPost.StartRequest();
		}
		
		public void ReportData()
		{
			if (DC.Reporter.NeedReport)
			{
				List<string> result = new List<string> ();
				// GetLogData fills result and returns how many groups to send. Empty groups are
				// skipped but still advance the index used in the log tag.
				int count = DC.Reporter.GetLogData (result);
				for (int i=0;i<count;i++) {
					if (!String.IsNullOrEmpty(result [i])) {
                        ULog.Log(TAG,"DataReport group_"+i+": "+result[i]);
						GameObject obj = new GameObject();
						MDataReportReq req = obj.AddComponent<MDataReportReq>();
						req.ReportData = result [i];
						req.StartRequest ();
					}

				}
                // The reporter is cleared right after the requests start, without waiting for
                // their outcome.
                DC.Reporter.Clear();
			}
		}
		
		/*************米大师请求end************************/
			
		/*************OpenId换取***********************/
		public void GetShortOpenId(APNorbeviaBaseRequest request,NorbeviaGetInfoCallback callback){
			GameObject gameObject = new GameObject();
			MCommHttpsPost commHttpsPost = gameObject.AddComponent<MCommHttpsPost>();
			commHttpsPost.CMD = MConstant.CMD_INFO;
			commHttpsPost.InfoType = MConstant.MP_SHORT_OPENID;
			commHttpsPost.NorbeviaRequest = request;
			// The observer's request type only changes the wording of its error messages.
			commHttpsPost.NetObserver = new MPObserver(MConstant.MP_SHORT_OPENID,callback);
			commHttpsPost.NetResult = new MCommNetResult();
			commHttpsPost.StartRequest();
		}
		
		//mp
		public void GetMpInfo(APNorbeviaBaseRequest request,NorbeviaGetInfoCallback callback){
			GameObject gameObject  = new GameObject();
			MMPReq mpReq = gameObject.AddComponent<MMPReq>();
			mpReq.ReqType = MConstant.MP_INFO;
			mpReq.NorbeviaRequest = request;
			// Any request type other than the short-openid constant gives the MpInfo wording.
			mpReq.NetObserver = new MPObserver("mp_info",callback);
			mpReq.NetResult = new MMPNetResult();
			mpReq.StartRequest();
		}
	}

	/// <summary>
	/// Turns a network result into the resultCode and resultMsg map passed to NorbeviaGetInfoCallback.
	/// </summary>
	internal class MPObserver:IMNetObserver
	{
		private String reqType;
		private NorbeviaGetInfoCallback callback;
		
		public MPObserver(String _reqType,NorbeviaGetInfoCallback _callback){
			this.reqType = _reqType;
			this.callback = _callback;
		}
		
		public void OnFinish (MNetResult result)
		{
			// A null result, a non-OK code and an OK code each map to a different message. An OK
			// result that is neither MCommNetResult nor MMPNetResult triggers no callback.
			if(result!=null)
			{
				if(result.ResultCode == NetRetCode.OK)
				{
					if(result is MCommNetResult)
					{
                        CallbackOut(APNorbeviaResultCode.RET_OK, ((MCommNetResult)result).InfoMsg);
					}
					else if(result is MMPNetResult)
					{
                        CallbackOut(APNorbeviaResultCode.RET_OK, ((MMPNetResult)result).MpJson);
					}
				}
				else
				{
					// For example, ResultCode -1 with ResultMsg "timeout" gives the message
					// "-1|timeout".
					CallbackOut(APNorbeviaResultCode.RET_ERROR,result.ResultCode+"|"+result.ResultMsg);
				}
			}
			else
			{
				CallbackOut(APNorbeviaResultCode.RET_ERROR,"Get "+ErrorMidInfo()+" Exception !");
			}
		}
		
		public void OnError (MNetResult result)
		{
			CallbackOut(APNorbeviaResultCode.RET_ERROR,"Get "+ErrorMidInfo()+" Error !");
		}
		
		public void OnStop (MNetResult result)
		{
			CallbackOut(APNorbeviaResultCode.RET_ERROR,"Get "+ErrorMidInfo()+" Stop !");
		}


        /// <summary>
        /// Every path hands the caller a new map holding exactly the keys resultCode and resultMsg.
        /// </summary>
        private void CallbackOut(string retCode, string retMsg)
		{
			Dictionary<string,string> resultMap = new Dictionary<string, string>();
			resultMap["resultCode"] = retCode;
			resultMap["resultMsg"] = retMsg;
			callback.OnNorbeviaGetInfoFinished(resultMap);
		}
		
		private string ErrorMidInfo()
		{
			if(MConstant.MP_SHORT_OPENID.Equals(reqType))
			{
				return "Short OpenId";
			}
			else
				return "MpInfo";
		}
	}
}
