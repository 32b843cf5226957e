/*
 * A payment channel that hands the purchase to SuperSDK's platform pay function and turns its
 * asynchronous JSON reply into a channel result. Init registers a QuarenoPayCallBack bound to this
 * channel and then reports that init is finished. NeedOrder asks for an order first. Pay then
 * sends product data from the request together with the order's bill number.
 */
using System;
using System.Collections.Generic;
using NorbeviaUnityPay;
using SuperSDKV4;
using Norbevia.Comm;
using LitJson;

namespace Norbevia.Channel.quareno {
	public class PayChannel : MBasePayChannel{
		public const string _TAG = "PS4PayChannel";

		public const int SCE_OK = 0;
		//用户选择关闭支付界面
		public const string RET_CLOSE_PAY_DIALOG = "2001";
		
		protected override void Init() {
			SuperSDK.getInstance().InitPayCallBack(new QuarenoPayCallBack(this));			
			AsyncCallback.OnInitFinish();
		}

        protected override void Pay() 
        {	
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("productId", request.productId);
			// Each of the six keys read below must be in appExtends; a missing one makes the
			// dictionary indexer throw KeyNotFoundException, and then no pay call is made.
			Dictionary<string, string> kvs = CommTools.KV2Map(request.appExtends);
			args.Add("price", kvs["price"]);
			args.Add("productName", kvs["productName"]);
			args.Add("productDesc", kvs["productDesc"]);
			args.Add("pointRate", kvs["pointRate"]);
			args.Add("pointName", kvs["pointName"]);
			args.Add("orderTitle", kvs["orderTitle"]);
			// Reads the bill number from OrderRes, so an order result must already be present;
			// "billno=" and the number are URL-encoded as one value.
			args.Add("payExtra", CommTools.URLEncode("billno=" + OrderRes.BillNo));
			ULog.Log("PayChannel", CommTools.URLEncode("billno="+OrderRes.BillNo));
			ULog.Log("PayChannel", CommTools.URLEncode("price="+args["price"]));
			SuperSDK.getInstance().Invoke("platform", "pay", args);
    	} 

		private void CallbackError(string errMsg) { 
			APNorbeviaResponse response = new APNorbeviaResponse(APNorbeviaResultCode.RET_ERROR, errMsg);
			Callback(response);
		}

		protected override bool NeedOrder() {
			// Always asks for an order, starting from a fresh empty OrderParams.
			OrderParam = new OrderParams();
			return true;
		}

		public class QuarenoPayCallBack : ICallBackManager {
			MBasePayChannel payChannel = null;
			
			/// <summary>
			/// With this constructor payChannel stays null, so replies are only logged.
			/// </summary>
			public QuarenoPayCallBack() {

			}
			public QuarenoPayCallBack(MBasePayChannel payChannel) {
				this.payChannel = payChannel;
			}
			
			public void OnCallBack(string moduleName, string funcName,
				string result) {
					ULog.LogWarning("Quareno", "PayCallback"+result);
					JsonData payResult = JsonMapper.ToObject(result);
					// Code 1 means success; any other code becomes a RET_ERROR response that
					// carries the reply's msg text.
					if((int)payResult["code"] == 1) {	
						ULog.LogWarning("Quareno", "Pay Success");
						if(payChannel != null) {
							payChannel.CallbackSuccess();
						}
					}else  {
						ULog.LogWarning("Quareno", "Pay Failed");
						APNorbeviaResponse response = new APNorbeviaResponse(APNorbeviaResultCode.RET_ERROR, (string) payResult["msg"]);
						if(payChannel != null) {
							payChannel.Callback(response);
						}
					}
			}

			public void OnException(int code, string msg) {
				
			}
		}
	}
}
