/*
 * Runs each public job of the SDK service against the shared backend and checks what reaches a
 * fresh Game, since xUnit builds a new JobTests, and with it a new Game, for every test. Tests
 * whose job goes over the network call MonoBehaviour.RunCoroutines before asserting, so the queued
 * coroutines finish and deliver their callbacks. Reprovide and product queries answer during the
 * call itself, so their tests assert without it. Backend state such as Reports accumulates across
 * tests, so tests compare against counts taken before they act.
 */
using System.Collections.Generic;
using System.IO;
using Norbevia.Comm;
using Norbevia.UnityPay;
using NorbeviaUnityPay;
using SuperSDKV4;
using UnityEngine;
using Xunit;

namespace Norbevia.Tests
{
	/// <summary>
	/// One test a job, through NorbeviaPayService as the game calls it.
	/// </summary>
	[Collection("sdk")]
	public class JobTests
	{
		readonly BackendFixture backend;
		readonly Game game = new Game();

		public JobTests(BackendFixture backend)
		{
			this.backend = backend;
		}

		[Fact]
		public void LogSwitchPrintsOrHidesLogLines()
		{
			// Console output is captured so the test can see which log lines were actually
			// printed.
			TextWriter console = System.Console.Out;
			StringWriter output = new StringWriter();
			System.Console.SetOut(output);
			try
			{
				NorbeviaPayService.Instance.SetLogEnable(false);
				ULog.Log("test", "hidden line");
				NorbeviaPayService.Instance.SetLogEnable(true);
				ULog.Log("test", "shown line");
			}
			finally
			{
				// Logging is turned off and the console restored even when an assert or call
				// throws, so later tests print as before.
				NorbeviaPayService.Instance.SetLogEnable(false);
				System.Console.SetOut(console);
			}
			Assert.DoesNotContain("hidden line", output.ToString());
			Assert.Contains("shown line", output.ToString());
		}

		[Fact]
		public void InitializeRedeliversThroughTheInitCallback()
		{
			// No RunCoroutines call is needed: the reprovide answer arrives during Initialize
			// itself.
			game.Start(backend.Domain);

			Dictionary<string, string> result = Assert.Single(game.Reprovides);
			Assert.Equal("-1", result["resultCode"]);
			Assert.Equal("ReProvide Channel Is Empty.", result["resultMsg"]);
		}

		[Fact]
		public void BadInitializeAndCallsBeforeItAreRefused()
		{
			// A new service rather than Instance, so an earlier test's successful Initialize
			// cannot count. Each Initialize lacks one requirement in turn (an empty first
			// argument, a null callback, an empty openId), and with none accepted, Reprovide and
			// Pay must not answer.
			NorbeviaPayService service = new NorbeviaPayService();
			APNorbeviaInitRequest noOpenId = Game.Fill(new APNorbeviaInitRequest());
			noOpenId.openId = "";

			service.Initialize("", "sandbox_http", Game.Fill(new APNorbeviaInitRequest()), game);
			service.Initialize("local", "sandbox_http", Game.Fill(new APNorbeviaInitRequest()), null);
			service.Initialize("local", "sandbox_http", noOpenId, game);
			service.Reprovide(Game.Fill(new APNorbeviaReprovideRequest()), game);
			service.Pay(Game.Fill(new APNorbeviaGameRequest()), game);

			Assert.Empty(game.Reprovides);
			Assert.Empty(game.Pays);
		}

		[Theory]
		[InlineData("game")]
		[InlineData("goods")]
		[InlineData("subscribe")]
		[InlineData("cart")]
		public void UnpaidPayAnswersWithThePlatformMessage(string kind)
		{
			// Every request kind gets the same unpaid answer: code "-1", the platform's message
			// built from appExtends, and appExtends echoed back.
			INorbeviaPayService service = game.Start(backend.Domain);
			APNorbeviaBasePayRequest req;
			if (kind == "goods")
			{
				req = new APNorbeviaGoodsRequest();
			}
			else if (kind == "subscribe")
			{
				req = new APNorbeviaSubscribeRequest { serviceCode = "vip_month", autoPay = true };
			}
			else if (kind == "cart")
			{
				req = new APNorbeviaCartBuyRequest { productsInCart = new Dictionary<string, int> { { "gem_01", 2 }, { "gem_02", 1 } } };
			}
			else
			{
				req = new APNorbeviaGameRequest();
			}

			service.Pay(Game.Fill(req), game);
			MonoBehaviour.RunCoroutines();

			APNorbeviaResponse result = Assert.Single(game.Pays);
			Assert.Equal("-1", result.resultCode);
			Assert.Equal("not paid: Gem Pack (0.99)", result.resultMsg);
			Assert.Equal(Game.AppExtends, result.appExtends);
		}

		[Fact]
		public void PaidPayIsDeliveredWithItsBill()
		{
			INorbeviaPayService service = game.Start(backend.Domain);
			// SuperSDK is one static instance, so the finally block restores unpaid for the tests
			// that run after this one.
			SuperSDK.getInstance().SetPaid(true);
			try
			{
				service.Pay(Game.Fill(new APNorbeviaGameRequest()), game);
				MonoBehaviour.RunCoroutines();
			}
			finally
			{
				SuperSDK.getInstance().SetPaid(false);
			}

			APNorbeviaResponse result = Assert.Single(game.Pays);
			Assert.Equal(APNorbeviaResultCode.RET_OK, result.resultCode);
			Assert.StartsWith("BN", result.billno);
			Assert.Equal("os_quareno", result.payChannel);
		}

		[Fact]
		public void ReprovideAnswersThatNoChannelReprovides()
		{
			INorbeviaPayService service = game.Start(backend.Domain);

			service.Reprovide(Game.Fill(new APNorbeviaReprovideRequest()), game);

			// Two results, because Start already recorded one.
			Assert.Equal(2, game.Reprovides.Count);
			Assert.Equal("ReProvide Channel Is Empty.", game.Reprovides[1]["resultMsg"]);
		}

		[Fact]
		public void ProductInfoAnswersThatNoChannelQueriesAndSkipsAnEmptyList()
		{
			INorbeviaPayService service = game.Start(backend.Domain);

			// The empty list gives no callback, so the single result comes from the second call.
			service.GetProductInfo("os_quareno", new List<string>(), game);
			service.GetProductInfo("os_quareno", new List<string> { "gem_01" }, game);

			Dictionary<string, string> result = Assert.Single(game.Products);
			Assert.Equal("-1", result["resultCode"]);
			Assert.Equal("GetProductInfo Channel Is Empty.", result["resultMsg"]);
		}

		[Fact]
		public void ShortOpenIdIsTheDecryptedInfo()
		{
			INorbeviaPayService service = game.Start(backend.Domain);

			// The backend sends the short openid encrypted. The match shows that the SDK hands the
			// game the decrypted 12 lowercase hex characters.
			service.GetInfo("get_short_openid", Game.Fill(new APNorbeviaGameRequest()), game);
			MonoBehaviour.RunCoroutines();

			Dictionary<string, string> result = Assert.Single(game.Infos);
			Assert.Equal("0", result["resultCode"]);
			Assert.Matches("^[0-9a-f]{12}$", result["resultMsg"]);
		}

		[Fact]
		public void MpInfoIsTheBackendReply()
		{
			INorbeviaPayService service = game.Start(backend.Domain);

			// The backend echoes form fields, so the asserted "bg" type is the value that the SDK
			// posts for a goods request.
			service.GetInfo("mp", Game.Fill(new APNorbeviaGoodsRequest()), game);
			MonoBehaviour.RunCoroutines();

			Dictionary<string, string> result = Assert.Single(game.Infos);
			Assert.Equal("0", result["resultCode"]);
			JSONNode reply = JSON.Parse(result["resultMsg"]);
			Assert.Equal("os_quareno", (string)reply["pay_method"]);
			Assert.Equal("bg", (string)reply["type"]);
			Assert.Equal("US", (string)reply["country"]);
		}

		[Fact]
		public void PayResultSendsTheRecordedCallsAndClearsThem()
		{
			// Clearing before Start leaves only this test's three records. That is under
			// GROUP_SIZE, so the pay result sends them as exactly one report and then empties the
			// reporter.
			DC.Reporter.Clear();
			INorbeviaPayService service = game.Start(backend.Domain);
			int reports = backend.Backend.Reports.Count;

			service.Pay(Game.Fill(new APNorbeviaGameRequest()), game);
			MonoBehaviour.RunCoroutines();

			Assert.Equal(reports + 1, backend.Backend.Reports.Count);
			Assert.Equal("unity.api.call=Initialize&unity.api.call=Pay&unity.enter.pay=os_quareno", backend.Backend.Reports[reports]);
			Assert.False(DC.Reporter.NeedReport);
		}
	}
}
