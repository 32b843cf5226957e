// Stand-in for the platform's pay SDK (SuperSDKV4), a billing service that can't be had here: only
// the members that the SDK under src/ calls. It answers every pay as unpaid; only a test's own call
// to SetPaid makes it answer paid.
using System.Collections.Generic;
using LitJson;

namespace SuperSDKV4
{
	public interface ICallBackManager
	{
		void OnCallBack(string moduleName, string funcName, string result);
		void OnException(int code, string msg);
	}

	public class SuperSDK
	{
		public const int CODE_PAID = 1;
		public const int CODE_NOT_PAID = 2001;

		static readonly SuperSDK instance = new SuperSDK();

		ICallBackManager payCallBack;
		bool paid = false;

		public static SuperSDK getInstance()
		{
			return instance;
		}

		public void InitPayCallBack(ICallBackManager callBack)
		{
			payCallBack = callBack;
		}

		internal void SetPaid(bool isPaid)
		{
			paid = isPaid;
		}

		/// <summary>
		/// "platform"/"pay" answers the pay callback with {"code": ..., "msg": ...}.
		/// </summary>
		public void Invoke(string module, string func, Dictionary<string, object> args)
		{
			if (payCallBack == null)
			{
				return;
			}
			if (module != "platform" || func != "pay")
			{
				payCallBack.OnException(-1, "not supported: " + module + "." + func);
				return;
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (paid)
			{
				result["code"] = CODE_PAID;
				result["msg"] = "paid " + args["price"] + " for " + args["productName"];
			}
			else
			{
				result["code"] = CODE_NOT_PAID;
				result["msg"] = "not paid: " + args["productName"] + " (" + args["price"] + ")";
			}
			payCallBack.OnCallBack(module, func, JsonMapper.ToJson(result));
		}
	}
}
