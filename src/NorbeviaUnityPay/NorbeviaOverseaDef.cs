using System.Collections.Generic;

namespace NorbeviaUnityPay {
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
