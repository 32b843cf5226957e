using Norbevia.NetWork;
using NorbeviaUnityPay;

namespace Norbevia.Channel {
	/// <summary>
	/// Re-delivery of a channel's unfinished bills; ReprovideNetObserver drives it through the
	/// steps that the channel fills.
	/// </summary>
	public abstract class MBaseReprovideChannel {
		public string ChannelName { get; set; }
		public NorbeviaReprovideCallback Callback { get; set; }
		public APNorbeviaReprovideRequest Request { get; set; }

		public abstract void StartReprovide();
		public abstract void LoginInvalid();
		public abstract void ParseResult(MNetResult result);
		public abstract void Next();
		public abstract void Retry();
	}
}
