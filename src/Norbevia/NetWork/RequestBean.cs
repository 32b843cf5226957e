/*
 * Defines the result base type and the common encrypted POST used for ordering, delivery and info
 * lookups. Callers set the write-only properties, then call StartRequest. ConstructParam writes
 * plain fields into postParam and packs the account, order and receipt data from EncodeParams and
 * WfInfo into one AES-encrypted field. The response is parsed into NetResult and passed to
 * NetObserver; transport failures reach OnError instead.
 */
using System;
using System.Text;
using NorbeviaUnityPay;
using Norbevia.UnityPay;
using Norbevia.Comm;
using System.Collections.Generic;

namespace Norbevia.NetWork
{
    /// <summary>
    /// Results start as ERROR with an empty message, so a result that is never filled in reads as a
    /// failure.
    /// </summary>
    public abstract class MNetResult
    {
        public abstract void ParseResponse(String response);

        public MNetResult()
        {
            ResultCode = NetRetCode.ERROR;
            ResultMsg = "";
        }

        public int ResultCode { get; set; }

        public String ResultMsg { get; set; }
    }


	class MCommHttpsPost:MBaseHttpReq
    {
		public const string _TAG = "MCommHttpsPost";
		
		public const string COMM_FCG = "/v1/r/{0}/mobile_overseas_common";

		public string CMD{get;set;}

		public APNorbeviaBaseRequest NorbeviaRequest{get;set;}
		
		/// <summary>
		/// Empty strings mean "not set", and EncodeParams leaves most empty values out.
		/// </summary>
		private string buy_quantity = "";
		private string currency_type = "";
		private string service_code = "";
		private string pay_method = "";
		private string amt = "";

		private string payAmount = "";
		private string payCurrencyType = "";

		private string billno = "";
		private string receipt = "";
		private string receipt_openid = "";
		private string num = "";
		private string receipt_sign = "";
		private string infoType = "";
		private bool isReProvide = false;
		
		public bool IsReProvide
		{
			set
			{
				this.isReProvide = value;
			}
		}
		
		public string InfoType
		{
			set
			{
				this.infoType = value;
			}
		}
		
		public string ReceiptSign
		{
			set
			{
				this.receipt_sign = value;
			}
		}
		
		public string Num
		{
			set
			{
				this.num = value;
			}
		}
		
		public string ReceiptOpenid
		{
			set
			{
				this.receipt_openid = value;
			}
		}
		
		public string Receipt
		{
			set
			{
				this.receipt = value;
			}
		}
		
		public string Billno
		{
			set
			{
				this.billno = value;
			}
		}
		
		public string PayCurrencyType
		{
			set
			{
				this.payCurrencyType = value;
			}
		}
		
		public string PayAmount
		{
			set
			{
				this.payAmount = value;
			}
		}
		
		public string AMT{
			set{
				this.amt = value;
			}
		}
		
		public string PayMethod{
			set{
				this.pay_method = value;
			}
		}
		
		public string ServiceCode{
			set{
				this.service_code = value;
			}
		}
		
		public string CurrencyType{
			set{
				this.currency_type = value;
			}
		}
		
		public string BuyQuantity{
			set{
				this.buy_quantity = value;
			}
		}

		public override string GetURL ()
		{
			// For example, offerId "123" gives "/v1/r/123/mobile_overseas_common", prefixed by the
			// scheme and the configured domain.
			string serviceStr = string.Format(COMM_FCG,this.NorbeviaRequest.offerId);
            string url = this.HttpReqType + DC.NetCfg.GetDomain() + serviceStr;
            ULog.Log(_TAG,"RequestURL: "+url);
            return url;
		}
		
		public override void OnNetFinish (string response)
		{
			if(this.NetResult==null || this.NetObserver==null)
			{
                ULog.LogError(_TAG, "NetResult or NetObserver is null!");
			}
			else
			{
				// Only an MCommNetResult receives the command, and it gets it before ParseResponse
				// runs.
				if(this.NetResult is MCommNetResult)
				{
					((MCommNetResult)this.NetResult).CMD = this.CMD;
				}
				this.NetResult.ParseResponse(response);
				this.NetObserver.OnFinish(this.NetResult);
			}
		}
		
		
		public override void OnNetError (string errInfo)
		{
			if(this.NetResult==null || this.NetObserver==null)
			{
                ULog.LogError(_TAG, "NetResult or NetObserver is null!");
			}
			else
			{
				// The code is forced to ERROR and the error text replaces any earlier message
				// before OnError is called.
				this.NetResult.ResultCode = NetRetCode.ERROR;
				this.NetResult.ResultMsg = errInfo;
				this.NetObserver.OnError(this.NetResult);
			}
		}


		public override void ConstructParam ()
		{
			// Returns with postParam unchanged, and Post still sends whatever it holds.
			if(this.NorbeviaRequest==null)
			{
                ULog.LogError(_TAG, "Didn't set NorbeviaRequest !");
                return;
			}

            this.postParam["offer_id"] = this.NorbeviaRequest.offerId;
            this.postParam["openid"] = this.NorbeviaRequest.openId;
            this.postParam["pf"] = this.NorbeviaRequest.pf;
            this.postParam["pfkey"] = this.NorbeviaRequest.pfKey;
            this.postParam["zoneid"] = this.NorbeviaRequest.zoneId;
            this.postParam["format"] = "json";
            this.postParam["extend"] = this.NorbeviaRequest.appExtends;
            this.postParam["goods_zoneid"] = this.NorbeviaRequest.goodsZoneId;
            this.postParam["key_len"] = "newkey";

			// The get-key command is appended once. An empty CMD becomes CMD_GET_KEY, and
			// CMD_ORDER becomes CMD_ORDER|CMD_GET_KEY. The Contains check stops retries, which
			// rerun this method, from appending it again.
			if(string.IsNullOrEmpty(this.CMD))
			{
				this.CMD+=MConstant.CMD_GET_KEY;
        	}
			else if(!this.CMD.Contains(MConstant.CMD_GET_KEY))
			{
				this.CMD+="|"+MConstant.CMD_GET_KEY;
			}
			
            this.postParam["get_key_type"] = "secret";
            this.postParam["vid"] = "cpay_4.1.1";
            this.postParam["overseas_cmd"] = this.CMD;

			string encodeParamsString = this.EncodeParams();
			ULog.Log(_TAG,"encodeParamsString length: "+encodeParamsString.Length);

			this.postParam["overseas_cmd"] = this.CMD;
            // The encoded string is encrypted with DC.BaseKey, which EncodeParams also places
            // inside the payload. msg_len is its length in characters before encryption.
            this.postParam["encrypt_msg"] = CommTools.AESEncrypt(encodeParamsString,DC.BaseKey);
            this.postParam["msg_len"] = System.Convert.ToString(encodeParamsString.Length);
		}
		
		
		private String EncodeParams()
		{
			// Later assignments win for type: infoType comes first, else the request's Type, and a
			// cart request overwrites either with "cart".
			Dictionary<string, String> map = new Dictionary<string, string>();
			map["key"]=DC.BaseKey;
			map["openid"]=this.NorbeviaRequest.openId;
			map["openkey"]=this.NorbeviaRequest.openKey;
			map["session_id"]=this.NorbeviaRequest.sessionId;
			map["session_type"]=this.NorbeviaRequest.sessionType;
			map["sdkversion"]="unityoversea_v3.1";
			
			if(!String.IsNullOrEmpty(this.infoType))
			{
				map["type"]=this.infoType;
			}
			else if(!String.IsNullOrEmpty(this.NorbeviaRequest.Type))
			{
				map["type"]=this.NorbeviaRequest.Type;
			}
			
			
			if(!string.IsNullOrEmpty(this.buy_quantity))
			{
				map["buy_quantity"]=this.buy_quantity;
			}
			
			if(!string.IsNullOrEmpty(this.currency_type))
			{
				map["currency_type"]=this.currency_type;
			}
			
			if(!string.IsNullOrEmpty(this.service_code))
			{
				map["service_code"]=this.service_code;
			}
			
			if(!string.IsNullOrEmpty(this.amt))
			{
				map["amt"]=this.amt;
			}
			
			if(!string.IsNullOrEmpty(this.pay_method))
			{
				map["pay_method"]=this.pay_method;
			}
			
			// wf_info is URL-encoded before it joins the map, so its own & separators are escaped.
			map["wf_info"]=CommTools.URLEncode(this.WfInfo());
			
			// producttype is set only for an order made with a subscription request: "2" when
			// autoPay is on, "0" otherwise.
			if(this.CMD.Contains(MConstant.CMD_ORDER) && this.NorbeviaRequest is APNorbeviaSubscribeRequest)
			{
				APNorbeviaSubscribeRequest subReq = (APNorbeviaSubscribeRequest)this.NorbeviaRequest;
				map["producttype"] = subReq.autoPay ? "2":"0";
			}
			
			if(this.CMD.Contains(MConstant.CMD_PROVIDE))
			{
				if(!String.IsNullOrEmpty(this.billno))
				{
					map["billno"] = this.billno;
				}

				if(!String.IsNullOrEmpty(this.receipt))
				{
					map["receipt"] = this.receipt;
				}

				if(!String.IsNullOrEmpty(this.receipt_openid))
				{
					map["receipt_openid"] = this.receipt_openid;
				}
				if(!String.IsNullOrEmpty(this.receipt_sign))
				{
					map["receipt_sign"] = this.receipt_sign;
					// sig is the MD5 sum of the receipt and is sent only together with
					// receipt_sign.
					map["sig"] = CommTools.MD5Sum(this.receipt);
				}
				
				if(this.isReProvide)
				{
					map["action"]="reprovide";
				}
				else
				{
					map["action"]="provide";
				}

				// For delivery, buy_quantity is overwritten with num, even when num is empty.
				map["buy_quantity"] = this.num;
				map["receipt_offer_id"] = this.NorbeviaRequest.offerId;
			}
			
			
			if(this.NorbeviaRequest is APNorbeviaBasePayRequest)
			{
				APNorbeviaBasePayRequest payReq = (APNorbeviaBasePayRequest)this.NorbeviaRequest;
				
				string drmInfo = payReq.drmInfo;
				// drm_info always ends with version=3.0: an empty value gives "version=3.0", and
				// "a=1" gives "a=1&version=3.0".
				if(String.IsNullOrEmpty(drmInfo))
				{
					drmInfo = "version=3.0";
				}
				else
				{
					drmInfo = payReq.drmInfo + "&version=3.0";
				}
				
				map["drm_info"] = CommTools.URLEncode(drmInfo);
				map["country"] = payReq.country;
				
				
				
				// A cart request sends comma-joined ids and counts instead of a single productid.
				if(this.NorbeviaRequest is APNorbeviaCartBuyRequest)
				{
					APNorbeviaCartBuyRequest cartReq = (APNorbeviaCartBuyRequest)this.NorbeviaRequest;
					map["provide_type"]="uni_pdt";
					map["type"]="cart";
					map["productid"] = cartReq.getProductIds();
					map["product_num"]=cartReq.getProductNums();
                    ULog.Log("product", cartReq.getProductIds() + " : " + cartReq.getProductNums());
				}
				else
				{
					map["productid"] = payReq.productId;
				}
			}
			return CommTools.Map2String(map);
		}


		
		  private String WfInfo() {
          	// Each present part is followed by &, and channelExtras is appended last as it is. For
          	// example, amount "100" and currency "USD" outside release give
          	// "gw_amt=100&gw_currency=USD&sandbox=True&" plus the extras, because a bool formats
          	// as True.
          	StringBuilder builder = new StringBuilder();
			
			if(!String.IsNullOrEmpty(this.payAmount))
			{
				builder.Append("gw_amt="+this.payAmount);
				builder.Append("&");
			}
			
			if(!String.IsNullOrEmpty(this.payCurrencyType))
			{
				builder.Append("gw_currency="+this.payCurrencyType);
				builder.Append("&");
			}
			
			if(!DC.NetCfg.IsRelease())
			{
				builder.Append("sandbox="+true);
				builder.Append("&");
			}

			if(!String.IsNullOrEmpty(this.pay_method)&&"os_doku".Equals(this.pay_method))
			{
				builder.Append("from=doku_sdk");
				builder.Append("&");
			}
			
			builder.Append(this.NorbeviaRequest.channelExtras);
			return builder.ToString();
          }
    }
}
