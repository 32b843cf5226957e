/*
 * Gives every test one running pay backend and one game object that records each SDK callback.
 * BackendFixture starts the server on a port that the system picks, makes that server the default
 * HTTP proxy, and stops it when the collection ends. SdkCollection shares that one fixture with
 * every class marked [Collection("sdk")]. The assembly attribute runs tests one at a time, because
 * they share NorbeviaPayService.Instance, SuperSDK's paid switch, the proxy setting and the
 * console writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Norbevia.UnityPay;
using NorbeviaUnityPay;
using PayBackend;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norbevia.Tests
{
	/// <summary>
	/// Starts the pay backend stand-in on a free loopback port; the report domain reaches it as
	/// the proxy, the way the README's http_proxy does.
	/// </summary>
	public class BackendFixture : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system choose a free port. Once the app has started, App.Urls holds the
		/// bound address that Domain and the proxy read.
		/// </summary>
		public Backend Backend { get; } = Backend.Start(new[] { "--urls", "http://127.0.0.1:0" });

		public BackendFixture()
		{
			// This is process-wide, so HttpClient requests that use the default proxy, the data
			// report posts among them, are sent to this backend.
			HttpClient.DefaultProxy = new WebProxy(Backend.App.Urls.First(), true);
		}

		public string Domain
		{
			get { return DomainOf(Backend); }
		}

		public static string DomainOf(Backend backend)
		{
			return new Uri(backend.App.Urls.First()).Authority;
		}

		public void Dispose()
		{
			Backend.App.StopAsync().Wait();
		}
	}

	[CollectionDefinition("sdk")]
	public class SdkCollection : ICollectionFixture<BackendFixture>
	{
	}

	/// <summary>
	/// The game's part: records every callback.
	/// </summary>
	public class Game : NorbeviaReprovideCallback, NorbeviaPayCallback, NorbeviaGetProductCallback, NorbeviaGetInfoCallback
	{
		/// <summary>
		/// One list per callback, so tests can assert both how many results arrived and what they
		/// held.
		/// </summary>
		public List<Dictionary<string, string>> Reprovides = new List<Dictionary<string, string>>();
		public List<Dictionary<string, string>> Products = new List<Dictionary<string, string>>();
		public List<Dictionary<string, string>> Infos = new List<Dictionary<string, string>>();
		public List<APNorbeviaResponse> Pays = new List<APNorbeviaResponse>();
		public int LoginExpired;
		/// <summary>
		/// Runs after each pay result has been recorded.
		/// </summary>
		public System.Action AfterPay;

		/// <summary>
		/// SuperSDK builds its pay message from price and productName, so the unpaid test expects
		/// "Gem Pack" and "0.99" to appear in its message.
		/// </summary>
		public const string AppExtends = "price=0.99&productName=Gem Pack&productDesc=100 gems&pointRate=100&pointName=Gems&orderTitle=Gems";

		/// <summary>
		/// Initializes the SDK against the backend at domain, as the example does.
		/// </summary>
		public INorbeviaPayService Start(string domain)
		{
			// Each test initializes the same shared service again, with this Game as its callback.
			NorbeviaPayService service = NorbeviaPayService.Instance;
			string idcInfo = "{\"sandbox_http\":{\"local\":{\"k_domain\":\"" + domain + "\"}}}";
			service.Initialize("local", "sandbox_http", idcInfo, Fill(new APNorbeviaInitRequest()), this);
			return service;
		}

		/// <summary>
		/// Returns the same object so a request can be built and filled in one expression. Only pay
		/// requests also get channel, product and extends.
		/// </summary>
		public static T Fill<T>(T req) where T : APNorbeviaBaseRequest
		{
			req.offerId = "1450000001";
			req.openId = "player-0001";
			req.currencyType = "USD";
			req.country = "US";
			APNorbeviaBasePayRequest pay = req as APNorbeviaBasePayRequest;
			if (pay != null)
			{
				pay.payChannel = "os_quareno";
				pay.productId = "gem_01";
				pay.appExtends = AppExtends;
			}
			return req;
		}

		public void OnNorbeviaReprovideFinished(Dictionary<string, string> result) { Reprovides.Add(result); }
		public void OnNorbeviaPayFinished(APNorbeviaResponse result) { Pays.Add(result); AfterPay?.Invoke(); }
		public void OnNorbeviaLoginExpired() { LoginExpired++; }
		public void OnNorbeviaGetProdcut(Dictionary<string, string> result) { Products.Add(result); }
		public void OnNorbeviaGetInfoFinished(Dictionary<string, string> result) { Infos.Add(result); }
	}
}
