// The game's part, as a console program: it loads the SDK, initializes it against the pay backend
// stand-in on 127.0.0.1 and runs the one job named on its command line, printing every result.
using System;
using System.Collections.Generic;
using Norbevia.UnityPay;
using NorbeviaUnityPay;
using UnityEngine;

class Program : NorbeviaReprovideCallback, NorbeviaPayCallback, NorbeviaGetProductCallback, NorbeviaGetInfoCallback
{
	const string USAGE = @"usage: Example [--port N] [--nolog] JOB [ARGS]
  pay CHANNEL PRODUCT_ID APP_EXTENDS game|goods|subscribe SERVICE_CODE|cart ID:COUNT[,ID:COUNT...]
  reprovide
  productinfo CHANNEL PRODUCT_ID...
  info TYPE";

	/// <summary>
	/// Main strips "--port N" and "--nolog" before reading the job, so words[0] is always the job
	/// word. A "--port" with no value after it stays in words; as the first word it is read as an
	/// unknown job, which prints usage and returns 2. Main returns 0 once a job has run, whatever
	/// result the callbacks print.
	/// </summary>
	static int Main(string[] args)
	{
		List<string> words = new List<string>(args);
		string port = "5080";
		int at = words.IndexOf("--port");
		if (at >= 0 && at + 1 < words.Count)
		{
			port = words[at + 1];
			words.RemoveRange(at, 2);
		}
		// List.Remove returns true only when "--nolog" was found, so logging is on by default.
		// Only the first "--nolog" is removed.
		bool log = !words.Remove("--nolog");
		if (words.Count == 0)
		{
			Console.Error.WriteLine(USAGE);
			return 2;
		}

		Program game = new Program();
		INorbeviaPayService service = NorbeviaPayService.Instance;
		service.SetLogEnable(log);

		APNorbeviaInitRequest init = new APNorbeviaInitRequest();
		Fill(init);
		string idcInfo = "{\"sandbox_http\":{\"local\":{\"k_domain\":\"127.0.0.1:" + port + "\"}}}";
		// The game is the callback here too, so a result raised during Initialize, such as a
		// reprovide answer, is printed before any job runs.
		service.Initialize("local", "sandbox_http", idcInfo, init, game);

		string job = words[0];
		// A pay needs at least five words: job, channel, product id, app extends and kind. The
		// sixth word is optional and becomes "" when absent; only subscribe and cart read it.
		if (job == "pay" && words.Count >= 5)
		{
			APNorbeviaBasePayRequest req = PayRequest(words[4], words.Count > 5 ? words[5] : "");
			req.payChannel = words[1];
			req.productId = words[2];
			req.appExtends = words[3];
			service.Pay(req, game);
		}
		else if (job == "reprovide")
		{
			APNorbeviaReprovideRequest req = new APNorbeviaReprovideRequest();
			Fill(req);
			service.Reprovide(req, game);
		}
		else if (job == "productinfo" && words.Count >= 2)
		{
			// Every word after the channel is a product id. With only the channel given,
			// GetRange(2, 0) passes an empty list.
			service.GetProductInfo(words[1], words.GetRange(2, words.Count - 2), game);
		}
		else if (job == "info" && words.Count >= 2)
		{
			APNorbeviaGameRequest req = new APNorbeviaGameRequest();
			Fill(req);
			// The info job always uses this channel instead of taking one from the command line.
			req.payChannel = "os_quareno";
			service.GetInfo(words[1], req, game);
		}
		else
		{
			Console.Error.WriteLine(USAGE);
			return 2;
		}
		// The engine's frame loop: lets the requests in flight finish.
		MonoBehaviour.RunCoroutines();
		return 0;
	}

	/// <summary>
	/// Any kind other than goods, subscribe or cart, "game" included, gives an
	/// APNorbeviaGameRequest. Fill runs last and does not touch channel, product or extends, so
	/// Main's later assignments are kept.
	/// </summary>
	static APNorbeviaBasePayRequest PayRequest(string kind, string value)
	{
		APNorbeviaBasePayRequest req;
		if (kind == "goods")
		{
			req = new APNorbeviaGoodsRequest();
		}
		else if (kind == "subscribe")
		{
			APNorbeviaSubscribeRequest subscribe = new APNorbeviaSubscribeRequest();
			subscribe.serviceCode = value;
			req = subscribe;
		}
		else if (kind == "cart")
		{
			APNorbeviaCartBuyRequest cart = new APNorbeviaCartBuyRequest();
			cart.productsInCart = new Dictionary<string, int>();
			// Example: "gem_01:2,gem_02:1" gives {gem_01: 2, gem_02: 1}. Empty items from doubled
			// commas are skipped, and a repeated id keeps its last count. An item without ":" or
			// with a count that is not an integer throws, and that ends the program.
			foreach (string item in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] idCount = item.Split(':');
				cart.productsInCart[idCount[0]] = int.Parse(idCount[1]);
			}
			req = cart;
		}
		else
		{
			req = new APNorbeviaGameRequest();
		}
		Fill(req);
		return req;
	}

	/// <summary>
	/// Every request gets the same fixed offer, player, zone, platform, currency and country.
	/// </summary>
	static void Fill(APNorbeviaBaseRequest req)
	{
		req.offerId = "1450000001";
		req.openId = "player-0001";
		req.zoneId = "1";
		req.pf = "quareno";
		req.currencyType = "USD";
		req.country = "US";
	}

	/// <summary>
	/// Pairs are printed in the dictionary's enumeration order, as key=value joined by ", ".
	/// </summary>
	static void Print(string name, Dictionary<string, string> result)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in result)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Console.WriteLine("[game] " + name + ": " + string.Join(", ", pairs));
	}

	public void OnNorbeviaReprovideFinished(Dictionary<string, string> result)
	{
		Print("OnNorbeviaReprovideFinished", result);
	}

	public void OnNorbeviaPayFinished(APNorbeviaResponse result)
	{
		// A pay result arrives as a response object rather than a dictionary, so it is printed as
		// JSON.
		Console.WriteLine("[game] OnNorbeviaPayFinished: " + result.ToJsonString());
	}

	public void OnNorbeviaLoginExpired()
	{
		Console.WriteLine("[game] OnNorbeviaLoginExpired");
	}

	public void OnNorbeviaGetProdcut(Dictionary<string, string> result)
	{
		Print("OnNorbeviaGetProdcut", result);
	}

	public void OnNorbeviaGetInfoFinished(Dictionary<string, string> result)
	{
		Print("OnNorbeviaGetInfoFinished", result);
	}
}
