namespace Norbevia.Channel
{
    using Norbevia.NetWork;

    /// <summary>
    /// Receives the outcome of the order request and forwards it to the owning pay channel; every
    /// callback does nothing when the channel is null.
    /// </summary>
    internal class OrderNetObserver : IMNetObserver
    {
        private MBasePayChannel channel;

        public OrderNetObserver(MBasePayChannel _channel)
        {
            this.channel = _channel;
        }

        public void OnError(MNetResult result)
        {
            if (this.channel != null)
            {
                this.channel.NotifyOrderErr("-1", result.ResultMsg);
            }
        }

        public void OnFinish(MNetResult result)
        {
            if (this.channel == null)
            {
                return;
            }
            switch (result.ResultCode)
            {
                case 0:
                    // The order result is stored before success is reported, so the channel's
                    // OrderRes is in place when NotifyOrderSucc runs.
                    this.SaveOrderResult(result);
                    this.channel.NotifyOrderSucc();
                    break;

                // A result code of 0x3fa is reported as an expired login rather than as an order
                // error.
                case 0x3fa:
                    this.channel.NotifyLogInvalid();
                    break;

                default:
                    this.channel.NotifyOrderErr("-1", result.ResultMsg);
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
            // Only an MCommNetResult carries order fields; any other result type leaves OrderRes
            // unchanged.
            if (result is MCommNetResult)
            {
                Norbevia.Comm.JSONObject aJSON;
                MCommNetResult result2 = (MCommNetResult) result;
                OrderResult result3 = new OrderResult {
                    BillNo = result2.BillNo,
                    MInfo = result2.Info,
                    CurrencyAmt = result2.CurrencyAmt,
                    Currency = result2.CurrencyType,
                    OfferName = result2.OfferName,
                    ProductName = result2.ProductName,
                    Num = result2.Num
                };
                // Without a request, PayInfo is left unset while OrderRes is still replaced.
                if (this.channel.request != null)
                {
                    aJSON = new Norbevia.Comm.JSONObject();
                    aJSON.Add("offerid", new Norbevia.Comm.JSONString(this.channel.request.offerId));
                    aJSON.Add("productid", new Norbevia.Comm.JSONString(this.channel.request.productId));
                    aJSON.Add("productname", new Norbevia.Comm.JSONString(result3.ProductName));
                    aJSON.Add("paychannel", new Norbevia.Comm.JSONString(this.channel.request.payChannel));
                    // Price and currency come from OrderParam, not from the server reply; without
                    // it both are written as empty strings so the keys are always present.
                    if (this.channel.OrderParam != null)
                    {
                        aJSON.Add("price", new Norbevia.Comm.JSONString(this.channel.OrderParam.PayAmt));
                        aJSON.Add("currency", new Norbevia.Comm.JSONString(this.channel.OrderParam.PayCurrency));
                    }
                    else
                    {
                        aJSON.Add("price", new Norbevia.Comm.JSONString(""));
                        aJSON.Add("currency", new Norbevia.Comm.JSONString(""));
                    }
                    result3.PayInfo = aJSON.ToString();
                }
                this.channel.OrderRes = result3;
            }
        }
    }
}
