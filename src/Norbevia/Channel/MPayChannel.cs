/*
 * Connects payment channels to the network layer. MPayChannelModel sends order and provide
 * requests through the MNetManager singleton. It takes the channel, the currency and the request
 * object from the Request it holds, and it passes an observer to each call. ProvideNetObserver
 * first stores a ProvideResult on a MBasePayChannel and then turns the provide result into a
 * notify call on that channel. ReprovideNetObserver has a MBaseReprovideChannel parse each result
 * and then move on, retry or report an invalid login.
 */
using Norbevia.Comm;
using Norbevia.NetWork;
using NorbeviaUnityPay;

namespace Norbevia.Channel {
	class ProvideNetObserver : IMNetObserver {
		/// <summary>
		/// May be null; in that case every callback returns without doing anything.
		/// </summary>
		private MBasePayChannel channel;

		public ProvideNetObserver(MBasePayChannel _channel) {
			channel = _channel;
		}

		public void OnFinish(MNetResult result) {
			if(channel == null) {
				return;
			}
			// Runs before the switch, so the channel's ProvideRes is already replaced when any
			// notify call below is made.
			SaveProvideResult(result);
			switch (result.ResultCode) {
			case NetRetCode.OK:
				channel.NotifyProvideSucc();
				break;
			case NetRetCode.LOG_INVALID:
				channel.NotifyLogInvalid();
				break;
			// Any code other than OK and LOG_INVALID is reported as RET_ERROR with the result's
			// message.
			default:
				channel.NotifyProvideErr(APNorbeviaResultCode.RET_ERROR, result.ResultMsg);
				break;
			}
		}

		public void OnError(MNetResult result) {
			if(channel != null) {
				channel.NotifyProvideErr(APNorbeviaResultCode.RET_ERROR, result.ResultMsg);
			}
		}

		public void OnStop(MNetResult result) {
			if(channel != null) {
				channel.NotifyCancel();
			}
		}

		private void SaveProvideResult(MNetResult result) {
			// Only an MCommNetResult carries VerifyRes; for any other result type ProvideRes is
			// left as it was.
			if(result is MCommNetResult) {
				MCommNetResult commRst = (MCommNetResult)result;
				ProvideResult rst = new ProvideResult();
				rst.ProvideMes = commRst.ResultMsg;
				rst.VerifyRes = commRst.VerifyRes;
				// IsErrorConsume stays false unless the code is one of these two.
				if (commRst.ResultCode == NetRetCode.ERROR_5017
					|| commRst.ResultCode == NetRetCode.ERROR_1138) {
					rst.IsErrorConsume = true;
				}
				channel.ProvideRes = rst;
			}
		}
	}

	class ReprovideNetObserver : IMNetObserver {
		private MBaseReprovideChannel channel;

		public ReprovideNetObserver(MBaseReprovideChannel _channel) {
			channel = _channel;
		}

		public void OnFinish(MNetResult result) {
			if(channel == null) {
				return;
			}
			// An invalid login skips ParseResult; every other code parses the result and advances
			// with Next, the same path OnError takes.
			switch(result.ResultCode) {
			case NetRetCode.LOG_INVALID:
				channel.LoginInvalid();
				break;
			default:
				channel.ParseResult(result);
				channel.Next();
				break;
			}
		}

		public void OnError(MNetResult result) {
			if(channel != null) {
				channel.ParseResult(result);
				channel.Next();
			}
		}

		/// <summary>
		/// A stopped request also parses the result, but it calls Retry instead of Next.
		/// </summary>
		public void OnStop(MNetResult result) {
			if(channel != null) {
				channel.ParseResult(result);
				channel.Retry();
			}
		}
	}

    public class MPayChannelModel {
		public const string TAG = "MPayChannelModel";

        /// <summary>
        /// 请求参数(指定当前通道)
        /// </summary>
        public APNorbeviaBasePayRequest Request { get; set; }

		/// <summary>
		/// 请求下单
		/// </summary>
		/// <param name="orderParams">下单数据</param>
		/// <param name="observer">下单网络请求观察者</param>
		public void Order(OrderParams orderParams, IMNetObserver observer) {
			// With no params or no Request the call only logs; the observer is never called, so
			// the caller gets no completion.
			if(orderParams == null || Request == null) {
				ULog.LogError(TAG, "OrderParams is Null or Request is Null !!!");
				return;
			}
			// serviceCode is sent only for a subscribe request and is empty otherwise; the next
			// argument is "" when a goods list exists and "1" when not.
			Singleton<MNetManager>.Instance.Order(
				Request.payChannel,
				Request.currencyType,
				orderParams.PayCurrency,
				orderParams.PayAmt,
				Request is APNorbeviaSubscribeRequest? ((APNorbeviaSubscribeRequest)Request).serviceCode : "",
				orderParams.HasGoodsList? "" : "1",
				orderParams.Amt,
				Request,
				observer);
		}

		/// <summary>
		/// 请求发货
		/// </summary>
		/// <param name="provideParams">发货数据</param>
		/// <param name="observer">发货网络请求观察者</param>
		public void Provide(ProvideParams provideParams, IMNetObserver observer) {
			// Same guard as Order: nothing is sent and the observer is not notified.
			if(provideParams == null || Request == null) {
				ULog.LogError(TAG, "ProvideParams is Null or Request is Null !!!");
				return;
			}
			// The leading false and the empty playId are fixed; every other argument comes from
			// provideParams and the stored Request.
			Singleton<MNetManager>.Instance.Provide(
				false,
				provideParams.Currency,
				Request.payChannel,
				provideParams.Num,
				provideParams.BillNo,
				provideParams.Receipt,
				"",	// playId
				provideParams.ReceiptSig,
				Request,
				observer);
		}
	}
}
