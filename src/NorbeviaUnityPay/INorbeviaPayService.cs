/*
 * Public API of the payment service, implemented by NorbeviaPayService. Initialize must run first.
 * The other calls, except SetLogEnable, check that it did and return without invoking their
 * callback if it has not.
 */
using System.Collections.Generic;

namespace NorbeviaUnityPay
{
    public interface INorbeviaPayService
    {
        //初始化
        void Initialize(string idc,string env,APNorbeviaInitRequest req,NorbeviaReprovideCallback callback);

        //idcInfo：IdcDMappings信息
        void Initialize(string idc,string env,string idcInfo,APNorbeviaInitRequest req,NorbeviaReprovideCallback callback);

        //发起支付
        void Pay(APNorbeviaBasePayRequest req,NorbeviaPayCallback callback);

        //补单查询，补单发货
        void Reprovide(APNorbeviaReprovideRequest req,NorbeviaReprovideCallback callback);

        //获取商品信息
        void GetProductInfo(string channel,List<string> productList,NorbeviaGetProductCallback callback);

        //获取其他信息
        void GetInfo(string type,APNorbeviaBasePayRequest req,NorbeviaGetInfoCallback callback);

        /// <summary>
        /// Switches between logging every level and logging errors only.
        /// </summary>
        void SetLogEnable(bool enable);
    }
}
