/*
 * Public entry points for payment, plus the cart request type. Each API call except SetLogEnable
 * first records itself with DC.Reporter. It then checks that Initialize has run and that the
 * request carries a callback, offerId and openId; on failure it logs and returns without calling
 * back. Initialize loads configuration in a fixed order and immediately starts a reprovide pass
 * for the user. Later calls hand off to NorbeviaPayManager or MNetManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Norbevia.Comm;
using Norbevia.Model;
using Norbevia.NetWork;
using NorbeviaUnityPay;

namespace Norbevia.UnityPay
{
    /// <summary>
    /// Cart purchase request that sends several product ids together with their quantities.
    /// </summary>
    public class APNorbeviaCartBuyRequest : APNorbeviaBasePayRequest
    {
        public APNorbeviaCartBuyRequest() : base()
        {
            this.mType = "cart";
        }

        public string getProductIds()
        {
            string result = "";
            // Dictionary Keys and Values enumerate in matching order, so these ids line up with
            // getProductNums. For example, {"a":2,"b":1} gives "a,b". An empty or null cart falls
            // back to productId alone.
            if (this.productsInCart != null && this.productsInCart.Count > 0)
            {
                foreach (string id in this.productsInCart.Keys)
                {
                    result += (id + ",");
                }
            }
            if (result.Length == 0)
            {
                result = productId + ",";
            }
            // Drops the trailing comma, so a null productId gives "," and then an empty string.
            return result.Substring(0, result.Length > 0 ? result.Length - 1 : 0);
        }

        public string getProductNums()
        {
            string result = "";
            if (this.productsInCart != null && this.productsInCart.Count > 0)
            {
                foreach (int num in this.productsInCart.Values)
                {
                    result += (num + ",");
                }
            }
            else if (result.Length == 0 && !String.IsNullOrEmpty(productId))
            {
                // With no cart, a single productId counts as quantity 1; with neither, the result
                // is empty.
                result = "1,";
            }
            return result.Substring(0, result.Length > 0 ? result.Length - 1 : 0);
        }

        //商品ID
        public Dictionary<string, int> productsInCart;

    }

    /// <summary>
    /// Singleton facade. It validates input, then hands work to NorbeviaPayManager or MNetManager.
    /// </summary>
    public class NorbeviaPayService : Singleton<NorbeviaPayService>, INorbeviaPayService
    {
        #region Parameters
        public const string TAG = "NorbeviaPayService";

        /// <summary>
        /// Set by Initialize once its checks pass; CheckInit gates Pay, GetProductInfo, GetInfo and
        /// Reprovide on it.
        /// </summary>
        bool hasInit = false;
        #endregion

        #region Public Method
        public void SetLogEnable(bool enable)
        {
            // true lets every level through; false keeps only errors, which is also ULog's
            // default.
            ULog.setLevel(enable ? ULog.Level.Log : ULog.Level.Error);
        }

        public void Initialize(string idc, string env, APNorbeviaInitRequest req, NorbeviaReprovideCallback callback)
        {
            // Behaves like the full overload with an empty idcInfo.
            this.Initialize(idc, env, "", req, callback);
        }

        public void Initialize(string idc, string env, string idcInfo, APNorbeviaInitRequest req, NorbeviaReprovideCallback callback)
        {
            DC.Reporter.Insert(MConstant.UNITY_API_CALL, "Initialize");

            if (String.IsNullOrEmpty(idc) || String.IsNullOrEmpty(env))
            {
                ULog.LogError(TAG, "idc or env is empty !!!");
                return;
            }

            if (!CheckParams(req, callback))
            {
                return;
            }

            this.hasInit = true;

            // LoadInitData must come before NetCfg.Init, which reads DC.IDC, DC.ENV and
            // DC.IDCInfo. The reprovide pass then runs before GlobalLoad.
            DC.LoadInitData(idc, env, idcInfo, req);
            DC.NetCfg.Init();

            NorbeviaPayManager.Instance.Init();
            this.InitReprovide(req, callback);
            NorbeviaPayManager.Instance.GlobalLoad();
        }

        public void Pay(APNorbeviaBasePayRequest req, NorbeviaPayCallback callback)
        {
            UnityEngine.Debug.Log("Pay start");
            DC.Reporter.Insert(MConstant.UNITY_API_CALL, "Pay");

            if (!this.CheckInit() || !this.CheckParams(req, callback))
            {
                return;
            }

            NorbeviaPayManager.Instance.Pay(req, callback);
        }

        public void GetProductInfo(string channel, List<string> productList, NorbeviaGetProductCallback callback)
        {
            DC.Reporter.Insert(MConstant.UNITY_API_CALL, "GetProductInfo");

            if (!this.CheckInit())
            {
                return;
            }

            // This API skips CheckParams. A null or empty list is only logged, and the callback is
            // never called.
            if (productList != null && productList.Count > 0)
            {
                NorbeviaPayManager.Instance.GetProductInfo(channel, productList, callback);
            }
            else
            {
                ULog.LogError(TAG, "Query Product List is NullOrEmepty !!!");
            }
        }

        public void GetInfo(string type, APNorbeviaBasePayRequest req, NorbeviaGetInfoCallback callback)
        {
            DC.Reporter.Insert(MConstant.UNITY_API_CALL, "GetInfo_" + type);

            if (!this.CheckInit() || !this.CheckParams(req, callback))
            {
                return;
            }

            // Only the short-openid constant takes the first route; any other type, null included,
            // asks for MpInfo.
            if (MConstant.MP_SHORT_OPENID.Equals(type))
            {
                MNetManager.Instance.GetShortOpenId(req, callback);
            }
            else
            {
                MNetManager.Instance.GetMpInfo(req, callback);
            }
        }

        public void Reprovide(APNorbeviaReprovideRequest req, NorbeviaReprovideCallback callback)
        {
            DC.Reporter.Insert(MConstant.UNITY_API_CALL, "Reprovide");

            if (!this.CheckInit() || !this.CheckParams(req, callback))
            {
                return;
            }

            NorbeviaPayManager.Instance.ReProvide(req, callback);
        }
        #endregion

        #region Private Method
        private void InitReprovide(APNorbeviaInitRequest req, NorbeviaReprovideCallback callback)
        {
            // Copies the account and routing fields of the init request; product fields such as
            // productId and drmInfo keep their defaults.
            APNorbeviaReprovideRequest reprovideRequest = new APNorbeviaReprovideRequest();
            reprovideRequest.offerId = req.offerId;
            reprovideRequest.openId = req.openId;
            reprovideRequest.zoneId = req.zoneId;
            reprovideRequest.goodsZoneId = req.goodsZoneId;
            reprovideRequest.pf = req.pf;
            reprovideRequest.pfKey = req.pfKey;
            reprovideRequest.openKey = req.openKey;
            reprovideRequest.sessionId = req.sessionId;
            reprovideRequest.sessionType = req.sessionType;
            reprovideRequest.country = req.country;
            reprovideRequest.currencyType = req.currencyType;
            reprovideRequest.appExtends = req.appExtends;
            reprovideRequest.channelExtras = req.channelExtras;
            NorbeviaPayManager.Instance.ReProvide(reprovideRequest, callback);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so each call logs one problem at
        /// most.
        /// </summary>
        private bool CheckParams(APNorbeviaBaseRequest req, object callback)
        {
            bool result = true;
            if (req == null)
            {
                result = false;
                ULog.LogError(TAG, "Req is null !!!");
            }
            else if (callback == null)
            {
                result = false;
                ULog.LogError(TAG, "Callback is null !!!");
            }
            else if (String.IsNullOrEmpty(req.offerId))
            {
                result = false;
                ULog.LogError(TAG, "OfferId is empty !!!");
            }
            else if (String.IsNullOrEmpty(req.openId))
            {
                result = false;
                ULog.LogError(TAG, "OpenId is empty !!!");
            }
            return result;
        }

        private bool CheckInit()
        {
            if (!hasInit)
            {
                ULog.LogError(TAG, "You didn't call Initialize API !!!");
            }
            return hasInit;
        }
        #endregion
    }
}
