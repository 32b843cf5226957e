using System.Collections.Generic;

namespace NorbeviaUnityPay {
	public interface INorbeviaPayService {
        void SetLogEnable(bool enable);
        /// <summary>
        /// Overload without idcInfo; both take the reprovide callback used for later re-deliveries.
        /// </summary>
        void Initialize(string idc, string env, APNorbeviaInitRequest req, NorbeviaReprovideCallback callback);
        void Initialize(string idc, string env, string idcInfo, APNorbeviaInitRequest req, NorbeviaReprovideCallback callback);
        void Pay(APNorbeviaBasePayRequest req, NorbeviaPayCallback callback);
        void GetProductInfo(string channel, List<string> productList, NorbeviaGetProductCallback callback);
		void GetInfo(string type, APNorbeviaBasePayRequest req, NorbeviaGetInfoCallback callback);
        void Reprovide(APNorbeviaReprovideRequest req, NorbeviaReprovideCallback callback);
    }

    public interface NorbeviaGetProductCallback {
        void OnNorbeviaGetProdcut(Dictionary<string, string> result);
    }

	public interface NorbeviaGetInfoCallback {
		void OnNorbeviaGetInfoFinished(Dictionary<string, string> result);
	}

	/// <summary>
	/// An expired login is reported separately from a finished payment, not as an APNorbeviaResponse.
	/// </summary>
	public interface NorbeviaPayCallback {
		void OnNorbeviaLoginExpired();
		void OnNorbeviaPayFinished(APNorbeviaResponse result);
	}

	/// <summary>
	/// Re-delivery results arrive as a string dictionary, not a typed response.
	/// </summary>
	public interface NorbeviaReprovideCallback {
		void OnNorbeviaReprovideFinished(Dictionary<string, string> result);
	}
}
