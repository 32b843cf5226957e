/*
 * Singleton that routes pay, reprovide, product info and global load calls to channel objects from
 * ChannelHelper; Init must run first because every entry point uses the helper it creates. Pay
 * stores each request and callback under a fresh integer key and hands that key to the channel.
 * The channel later completes the order through CallbackOuter or CallbackLoginExpire with that
 * key. Either one calls the stored callback, drops the order and triggers a data report upload.
 */
using System.Collections.Generic;
using NorbeviaUnityPay;

using Norbevia.Channel;

using Norbevia.Comm;

using Norbevia.NetWork;
using UnityEngine;

namespace Norbevia.Model
{
	class NorbeviaPayManager : Singleton<NorbeviaPayManager>
	{
		public const string TAG = "NorbeviaPayManager";

		ChannelHelper channelHelper = null;

		/// <summary>
		/// Pending orders by key; an entry lives from Pay until a completion callback runs for its
		/// key.
		/// </summary>
		Dictionary <int,NorbeviaOrder> orders = new Dictionary<int, NorbeviaOrder> ();

		int lastOrderKey = 0;

		public void Init ()
		{
			channelHelper = new ChannelHelper ();
			channelHelper.Init ();
		}

		public void Pay (APNorbeviaBasePayRequest req, NorbeviaPayCallback callback)
		{				
			MBasePayChannel channel = channelHelper.GetPayChannel (req.payChannel);
			if (channel != null) 
			{
				Debug.Log("channel create success");
				// The order is stored and its key given to the channel before StartPayFlow, so the
				// order is already registered when the channel reports back.
				int orderKey = GenerateOrderKey ();
				ULog.LogWarning (TAG, "Create Order on Pay");
				orders [orderKey] = new NorbeviaOrder(req, callback);
				channel.SetOrderKey (orderKey);
				channel.StartPayFlow ();
				DC.Reporter.Insert (MConstant.UNITY_ENTER_PAY, req.payChannel);
			} 
			else 
			{
				// An unsupported or unregistered channel gets an immediate error, and no order is
				// created.
				callback.OnNorbeviaPayFinished (new APNorbeviaResponse(APNorbeviaResultCode.RET_ERROR, "channel not support!"));
			}
		}


		public void ReProvide (APNorbeviaReprovideRequest req, NorbeviaReprovideCallback callback)
		{
			List<MBaseReprovideChannel> reprovideChannels = channelHelper.GetReprovideChannel ();

			if (reprovideChannels != null && reprovideChannels.Count > 0) 
			{
				// Every flagged channel is given the same request and callback objects.
				foreach (MBaseReprovideChannel channel in reprovideChannels)
				{
					channel.Callback = callback;
					channel.Request = req;
					channel.StartReprovide ();
					DC.Reporter.Insert (MConstant.UNITY_ENTER_REPROVIDE, channel.ChannelName);
				}
			} 
			else 
			{
				Dictionary<string,string> res = new Dictionary<string,string>();
				res["resultCode"] = APNorbeviaResultCode.RET_ERROR;
				res["resultMsg"] = "ReProvide Channel Is Empty.";
				callback.OnNorbeviaReprovideFinished (res);
			}
		}

		public void GetProductInfo (string channel, List<string> productList, NorbeviaGetProductCallback callback) 
		{
			MBaseProductInfoChannel productInfoChannel = channelHelper.GetProductInfoChannel (channel);

			if (productInfoChannel != null) {
				productInfoChannel.Callback = callback;
				productInfoChannel.QueryProductList = productList;
				productInfoChannel.StartQuery ();
				DC.Reporter.Insert (MConstant.UNITY_ENTER_PRODUCTINFO, channel);
			} else {
				Dictionary<string,string> res = new Dictionary<string,string>();
				res["resultCode"] = APNorbeviaResultCode.RET_ERROR;
				res["resultMsg"] = "GetProductInfo Channel Is Empty.";
				callback.OnNorbeviaGetProdcut(res);
			}
		}
			
		public void GlobalLoad ()
		{
			List<MBaseGlobalLoad> loadChannel = channelHelper.GetGlobalLoadChannel ();
			if (loadChannel != null && loadChannel.Count > 0) {
				foreach (MBaseGlobalLoad channel in loadChannel) {
					channel.Load ();
				}
			}
		}

		public NorbeviaOrder GetOrder (int key)
		{
			if (orders != null && orders.ContainsKey (key)) {
				return orders [key];
			}
			return null;
		}

		public void CallbackOuter (int key, APNorbeviaResponse response)
		{
			NorbeviaOrder norbeviaOrder = GetOrder (key);
			if (norbeviaOrder != null) {
				// The stored request's appExtends is copied onto the response before the caller's
				// callback sees it.
				response.appExtends = norbeviaOrder.req.appExtends;
				norbeviaOrder.callback.OnNorbeviaPayFinished (response);
				ULog.LogWarning (TAG, "RemoveOrder : OnNorbeviaPayFinished callback finished ");
				RemoveOrder (key);
			} else {
				ULog.LogError (TAG,  "CallbackOuter : order is null ");
			}
			// The report upload runs whether or not the key matched an order.
			Report ();
		}

		public void CallbackLoginExpire (int key)
		{
			NorbeviaOrder norbeviaOrder = GetOrder (key);
			if (norbeviaOrder != null) {
				norbeviaOrder.callback.OnNorbeviaLoginExpired();
				ULog.LogWarning (TAG, "RemoveOrder : OnNorbeviaLoginExpired callback finished ");
				RemoveOrder (key);
			} 
			Report ();
		}

		/// <summary>
		/// Pre-increment, so keys start at 1 and this instance does not reuse them.
		/// </summary>
		int GenerateOrderKey ()
		{
			return ++lastOrderKey;
		}

		void RemoveOrder (int key)
		{
			if (orders != null && orders.ContainsKey (key)) {
				orders.Remove (key);
			}
		}

		void Report ()
		{
			MNetManager.Instance.ReportData ();
		}
	}
	
}
