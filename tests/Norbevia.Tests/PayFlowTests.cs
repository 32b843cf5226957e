/*
 * Exercises the pay service's failure paths end to end against a live backend from the shared
 * "sdk" collection fixture. Each test fills a game request, breaks one field or the backend
 * itself, and starts the service on a backend domain. It then runs the queued coroutines and
 * checks what the Game recorded. xUnit builds a new test instance per test, so every test starts
 * with an empty Game.
 */
using System.Collections.Generic;
using NorbeviaUnityPay;
using PayBackend;
using SuperSDKV4;
using UnityEngine;
using Xunit;

namespace Norbevia.Tests
{
	/// <summary>
	/// The branches of the pay flow and of GetInfo: what the game gets when a step fails.
	/// </summary>
	[Collection("sdk")]
	public class PayFlowTests
	{
		readonly BackendFixture backend;
		readonly Game game = new Game();

		public PayFlowTests(BackendFixture backend)
		{
			this.backend = backend;
		}

		[Fact]
		public void UnknownChannelIsNotSupported()
		{
			APNorbeviaGameRequest req = Game.Fill(new APNorbeviaGameRequest());
			req.payChannel = "os_unknown";

			// No coroutine run follows, so an unsupported channel must be answered synchronously
			// inside Pay.
			game.Start(backend.Domain).Pay(req, game);

			APNorbeviaResponse result = Assert.Single(game.Pays);
			Assert.Equal("-1", result.resultCode);
			Assert.Equal("channel not support!", result.resultMsg);
		}

		[Fact]
		public void OrderErrorAnswersWithTheBackendMessage()
		{
			APNorbeviaGameRequest req = Game.Fill(new APNorbeviaGameRequest());
			// An empty product id makes the order request fail, and the backend's own error text
			// is passed straight to the game.
			req.productId = "";

			game.Start(backend.Domain).Pay(req, game);
			MonoBehaviour.RunCoroutines();

			APNorbeviaResponse result = Assert.Single(game.Pays);
			Assert.Equal("-1", result.resultCode);
			Assert.Equal("productid is empty", result.resultMsg);
		}

		[Fact]
		public void PayStartedWhenAnotherEndsKeepsItsOwnOrder()
		{
			APNorbeviaGameRequest req = Game.Fill(new APNorbeviaGameRequest());
			req.productId = "";
			INorbeviaPayService service = game.Start(backend.Domain);
			service.Pay(req, game);
			service.Pay(req, game);
			// The hook is set after both calls but before the coroutines run. A third pay
			// therefore starts from inside the second answer, and a count of 3 shows it still gets
			// its own answer.
			game.AfterPay = () => { if (game.Pays.Count == 2) service.Pay(req, game); };

			MonoBehaviour.RunCoroutines();

			Assert.Equal(3, game.Pays.Count);
		}

		[Fact]
		public void ExpiredLoginOnOrderReachesOnNorbeviaLoginExpired()
		{
			APNorbeviaGameRequest req = Game.Fill(new APNorbeviaGameRequest());
			// An empty open key is reported through the login-expired callback instead of as a pay
			// result.
			req.openKey = "";

			game.Start(backend.Domain).Pay(req, game);
			MonoBehaviour.RunCoroutines();

			Assert.Equal(1, game.LoginExpired);
			Assert.Empty(game.Pays);
		}

		[Fact]
		public void ProvideErrorWhenTheBackendIsGoneAfterTheOrder()
		{
			// Port 0 lets the system pick a free port for this private backend, which is stopped
			// mid-flow.
			Backend gone = Backend.Start(new[] { "--urls", "http://127.0.0.1:0" });
			INorbeviaPayService service = game.Start(BackendFixture.DomainOf(gone));
			// This is turned off in finally so later tests in the same collection don't inherit a
			// paid SDK.
			SuperSDK.getInstance().SetPaid(true);
			try
			{
				// The order is answered at once; the rest of the flow waits for the frame loop.
				service.Pay(Game.Fill(new APNorbeviaGameRequest()), game);
				gone.App.StopAsync().Wait();
				MonoBehaviour.RunCoroutines();
			}
			finally
			{
				SuperSDK.getInstance().SetPaid(false);
			}

			APNorbeviaResponse result = Assert.Single(game.Pays);
			Assert.Equal("-1", result.resultCode);
			Assert.Contains("refused", result.resultMsg);
		}

		[Fact]
		public void ShortOpenIdErrorAnswersCodeAndMessage()
		{
			APNorbeviaGameRequest req = Game.Fill(new APNorbeviaGameRequest());
			req.openKey = "";

			game.Start(backend.Domain).GetInfo("get_short_openid", req, game);
			MonoBehaviour.RunCoroutines();

			Dictionary<string, string> result = Assert.Single(game.Infos);
			Assert.Equal("-1", result["resultCode"]);
			// The message carries the backend's return code and text joined by '|'.
			Assert.Equal(Backend.RET_LOGIN_EXPIRED + "|login expired: no openkey", result["resultMsg"]);
		}
	}
}
