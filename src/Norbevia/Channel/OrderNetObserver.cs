/*
 * Turns the outcome of a network order request into calls on a pay channel. The network layer
 * reports through OnFinish, OnError or OnStop. On success, the order details are first copied into
 * the channel's OrderRes, along with a JSON summary built from the channel's request and order
 * parameters, and only then is the channel told of success. Every callback does nothing when the
 * channel is null.
 */
namespace Norbevia.Channel
{
    using Norbevia.Comm;
    using Norbevia.NetWork;
    using NorbeviaUnityPay;

    internal class OrderNetObserver : IMNetObserver
    {
        /// <summary>
        /// Receives each outcome; set once by the constructor and never changed here.
        /// </summary>
        private MBasePayChannel channel;

        public OrderNetObserver(MBasePayChannel _channel)
        {
            this.channel = _channel;
        }

        public void OnError(MNetResult result)
        {
            if (this.channel != null)
            {
                this.channel.NotifyOrderErr(APNorbeviaResultCode.RET_ERROR, result.ResultMsg);
            }
        }

        public void OnFinish(MNetResult result)
        {
            if (this.channel == null)
            {
                return;
            }
            // Only OK and LOG_INVALID have their own branch; any other code is reported as an
            // order error with the result's message.
            switch (result.ResultCode)
            {
                case NetRetCode.OK:
                    // Saved first, so OrderRes already holds this order by the time
                    // NotifyOrderSucc runs.
                    this.SaveOrderResult(result);
                    this.channel.NotifyOrderSucc();
                    break;

                // An expired login is reported as such rather than as an order error.
                case NetRetCode.LOG_INVALID:
                    this.channel.NotifyLogInvalid();
                    break;

                default:
                    this.channel.NotifyOrderErr(APNorbeviaResultCode.RET_ERROR, result.ResultMsg);
                    break;
            }
        }

        public void OnStop(MNetResult result)
        {
            if (this.channel != null)
            {
                this.channel.NotifyCancel();
            }
        }

        private void SaveOrderResult(MNetResult result)
        {
            // A result of any other type leaves OrderRes unchanged, yet OnFinish still reports
            // success.
            if (result is MCommNetResult)
            {
                MCommNetResult commResult = (MCommNetResult) result;
                OrderResult orderResult = new OrderResult {
                    BillNo = commResult.BillNo,
                    MInfo = commResult.Info,
                    CurrencyAmt = commResult.CurrencyAmt,
                    Currency = commResult.CurrencyType,
                    OfferName = commResult.OfferName,
                    ProductName = commResult.ProductName,
                    Num = commResult.Num
                };
                // With no request on the channel, PayInfo is left unset.
                if (this.channel.request != null)
                {
                    JSONObject payInfo = new JSONObject();
                    payInfo.Add("offerid", new JSONString(this.channel.request.offerId));
                    payInfo.Add("productid", new JSONString(this.channel.request.productId));
                    payInfo.Add("productname", new JSONString(orderResult.ProductName));
                    payInfo.Add("paychannel", new JSONString(this.channel.request.payChannel));
                    if (this.channel.OrderParam != null)
                    {
                        payInfo.Add("price", new JSONString(this.channel.OrderParam.PayAmt));
                        payInfo.Add("currency", new JSONString(this.channel.OrderParam.PayCurrency));
                    }
                    else
                    {
                        // Empty strings keep the price and currency keys present when no order
                        // parameters exist.
                        payInfo.Add("price", new JSONString(""));
                        payInfo.Add("currency", new JSONString(""));
                    }
                    orderResult.PayInfo = payInfo.ToString();
                }
                this.channel.OrderRes = orderResult;
            }
        }
    }
}
