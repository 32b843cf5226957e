/*
 * Static store for session identifiers and environment settings, plus a network config and data
 * reporter, each created on first access. LoadInitData fills the store before requests and results
 * read these values.
 */
using NorbeviaUnityPay;

using Norbevia.Comm.Debug;
using Norbevia.NetWork;
using Norbevia.UnityPay;


namespace Norbevia.Comm
{
	class DC
	{

		/*********** GET KEY ************/
		public static string OfferId = "";

		public static string OpenId = "";

		public static string PF = "";

		public static string SessionId = "";

		public static string SessionType = "";
		/*********** GET KEY ************/


		public static string ENV = "";
		public static string IDC = "";
		public static string IDCInfo = "";
		static NetWork.NetCfg netCfg = null;
		public static NetWork.NetCfg NetCfg {
			get {
				if (netCfg == null) {
					netCfg = new NetWork.NetCfg ();
				}
				return netCfg;
			}
		}

		static MDataReport dataReporter = null;
		public static MDataReport Reporter {
			get {
				if (dataReporter == null) {
					dataReporter = new MDataReport();
				}
				return dataReporter;
			}
		}
		/// <summary>
		/// IDC, ENV and IDCInfo are always overwritten. A null request leaves the offer, user and
		/// session fields at their previous values.
		/// </summary>
		public static void LoadInitData (string idc, string env, string idcInfo, APNorbeviaBaseRequest req)
		{
			IDC = idc;
			ENV = env;
			IDCInfo = idcInfo;

			if (req != null)
			{
				OfferId = req.offerId;
				OpenId = req.openId;
				PF = req.pf;
				SessionId = req.sessionId;
				SessionType = req.sessionType;
			}
		}

		public static string BaseKey {
			get {
				return "PLACEHOLDER_BASE_KEY_32_CHARS_00";
			}
		}
	}
}
