using Norbevia.Model;
using NorbeviaUnityPay;

namespace Norbevia.Channel {
	/// <summary>
	/// One pay of one channel: Init, then the order at the backend when NeedOrder says so, then the
	/// channel's Pay; once the platform says paid, CallbackSuccess delivers at the backend. The
	/// result reaches the game through the order that NorbeviaPayManager keeps under the key.
	/// </summary>
	public abstract class MBasePayChannel {
		/// <summary>
		/// Told by the channel when its (maybe asynchronous) init is done.
		/// </summary>
		public class InitCallback {
			MBasePayChannel channel;

			internal InitCallback(MBasePayChannel channel) {
				this.channel = channel;
			}

			public void OnInitFinish() {
				if(channel.NeedOrder()) {
					MPayChannelModel model = new MPayChannelModel();
					model.Request = channel.request;
					model.Order(channel.OrderParam, new OrderNetObserver(channel));
				} else {
					channel.Pay();
				}
			}
		}

		int orderKey;

		public APNorbeviaBasePayRequest request;

		public OrderParams OrderParam { get; set; }
		public OrderResult OrderRes { get; set; }
		public ProvideResult ProvideRes { get; set; }

		protected readonly InitCallback AsyncCallback;

		protected MBasePayChannel() {
			AsyncCallback = new InitCallback(this);
		}

		public void SetOrderKey(int key) {
			orderKey = key;
			NorbeviaOrder order = NorbeviaPayManager.Instance.GetOrder(key);
			request = order != null ? order.req : null;
		}

		public void StartPayFlow() {
			Init();
		}

		protected virtual void Init() {
			AsyncCallback.OnInitFinish();
		}

		protected abstract void Pay();

		protected virtual bool NeedOrder() {
			return false;
		}

		public void Callback(APNorbeviaResponse response) {
			NorbeviaPayManager.Instance.CallbackOuter(orderKey, response);
		}

		/// <summary>
		/// The platform says paid: deliver the ordered bill at the backend.
		/// </summary>
		public void CallbackSuccess() {
			ProvideParams provideParams = new ProvideParams();
			provideParams.BillNo = OrderRes.BillNo;
			provideParams.Currency = OrderRes.Currency;
			provideParams.Num = OrderRes.Num;
			MPayChannelModel model = new MPayChannelModel();
			model.Request = request;
			model.Provide(provideParams, new ProvideNetObserver(this));
		}

		public void NotifyOrderSucc() {
			Pay();
		}

		public void NotifyOrderErr(string code, string msg) {
			Callback(new APNorbeviaResponse(code, msg));
		}

		public void NotifyProvideSucc() {
			APNorbeviaResponse response = new APNorbeviaResponse(APNorbeviaResultCode.RET_OK, "");
			response.billno = OrderRes.BillNo;
			response.payChannel = request.payChannel;
			Callback(response);
		}

		public void NotifyProvideErr(string code, string msg) {
			Callback(new APNorbeviaResponse(code, msg));
		}

		public void NotifyCancel() {
			Callback(new APNorbeviaResponse(APNorbeviaResultCode.RET_CANCEL, ""));
		}

		public void NotifyLogInvalid() {
			NorbeviaPayManager.Instance.CallbackLoginExpire(orderKey);
		}
	}
}
