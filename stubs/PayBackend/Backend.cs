// Stand-in for the pay backend, a billing service that can't be had here. It speaks the protocol
// that src/Norbevia/NetWork writes and reads, with the key that the SDK's DC.BaseKey holds, and
// computes every answer from what it is sent. It also takes the data report CGI's posts (reached
// through http_proxy, as the report domain can't be resolved here) and prints them.
// Start: dotnet run --project stubs/PayBackend -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PayBackend
{
	public class Backend
	{
		// The key that the SDK's DC.BaseKey holds.
		public const string BaseKey = "PLACEHOLDER_BASE_KEY_32_CHARS_00";
		public const int RET_LOGIN_EXPIRED = 1018;
		public const int RET_BAD_PARAM = 1001;
		public const int RET_NO_SUCH_BILL = 1002;

		// Issued bills: true once delivered.
		readonly Dictionary<string, bool> bills = new Dictionary<string, bool>();
		int billCount = 0;

		public WebApplication App { get; private set; }

		// Every data report received, as plain text.
		public List<string> Reports { get; } = new List<string>();

		public static void Main(string[] args)
		{
			Backend backend = Start(args);
			Console.WriteLine("pay backend stand-in listening on " + string.Join(", ", backend.App.Urls));
			backend.App.WaitForShutdown();
		}

		/// <summary>
		/// Starts the server; args as for any ASP.NET program (--urls http://127.0.0.1:PORT).
		/// </summary>
		public static Backend Start(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			builder.Logging.ClearProviders();
			Backend backend = new Backend();
			WebApplication app = builder.Build();
			app.MapPost("/v1/r/{offer_id}/mobile_overseas_common", async (HttpRequest request) => backend.Common(await request.ReadFormAsync()));
			app.MapPost("/v1/r/{offer_id}/mobile_mp_info", async (HttpRequest request) => backend.MpInfo(await request.ReadFormAsync()));
			app.MapPost("/cgi-bin/log_data.fcg", async (HttpRequest request) => backend.Report(request, await new StreamReader(request.Body).ReadToEndAsync()));
			app.Start();
			backend.App = app;
			return backend;
		}

		string Common(IFormCollection form)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			try
			{
				string plain = AesDecrypt(form["encrypt_msg"], BaseKey).Substring(0, int.Parse(form["msg_len"]));
				foreach (string pair in plain.Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						values[pair.Substring(0, eq)] = pair.Substring(eq + 1);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("undecryptable encrypt_msg: " + e.Message);
			}

			string[] cmds = form["overseas_cmd"].ToString().Split('|');
			string cryptKey = cmds.Contains("get_key") ? Guid.NewGuid().ToString("N").Substring(0, 16) : BaseKey;
			JsonObject reply = new JsonObject();
			foreach (string cmd in cmds)
			{
				JsonObject answer;
				if (cmd == "get_key")
				{
					string keyInfo = "cryptkey=" + cryptKey;
					answer = new JsonObject { ["ret"] = 0, ["key_info"] = AesEncrypt(keyInfo, BaseKey), ["key_info_len"] = keyInfo.Length };
				}
				else if (!values.ContainsKey("openid"))
				{
					answer = Error(RET_BAD_PARAM, "encrypt_msg can't be read");
				}
				else if (string.IsNullOrEmpty(Get(values, "openkey")))
				{
					answer = Error(RET_LOGIN_EXPIRED, "login expired: no openkey");
				}
				else if (cmd == "order")
				{
					answer = Order(values, form["offer_id"], cryptKey);
				}
				else if (cmd == "provide")
				{
					answer = Provide(values, cryptKey);
				}
				else if (cmd == "info" && Get(values, "type") == "get_short_openid")
				{
					string shortOpenId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(values["openid"]))).Substring(0, 12).ToLowerInvariant();
					JsonObject mpInfo = new JsonObject { ["buycurrency"] = Get(values, "currency_type"), ["country"] = Get(values, "country") };
					answer = new JsonObject { ["ret"] = 0, ["mp_info"] = mpInfo, ["rsp_msg"] = AesEncrypt(shortOpenId, cryptKey) + "_" + shortOpenId.Length };
				}
				else
				{
					answer = Error(RET_BAD_PARAM, "unknown command: " + cmd + " " + Get(values, "type"));
				}
				reply[cmd] = answer;
			}
			Console.WriteLine("mobile_overseas_common " + form["overseas_cmd"] + " openid=" + Get(values, "openid") + " -> " + reply.ToJsonString());
			return reply.ToJsonString();
		}

		JsonObject Order(Dictionary<string, string> values, string offerId, string cryptKey)
		{
			string productId = Get(values, "productid");
			if (productId == "")
			{
				return Error(RET_BAD_PARAM, "productid is empty");
			}
			string num = Get(values, "product_num");
			if (num == "")
			{
				num = Get(values, "buy_quantity");
			}
			string billNo;
			lock (bills)
			{
				billNo = "BN" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + (++billCount).ToString("D4");
				bills[billNo] = false;
			}
			string type = Get(values, "type");
			JsonObject order = new JsonObject
			{
				["billno"] = billNo,
				["order_info"] = "type=" + type + "&productid=" + productId + "&num=" + num,
				["info"] = new JsonObject { ["type"] = type, ["productid"] = productId, ["num"] = num },
				["currency_amt"] = Get(values, "amt"),
				["currency_type"] = Get(values, "currency_type"),
				["num"] = num,
				["product_name"] = productId,
				["offer_name"] = offerId,
			};
			return new JsonObject { ["ret"] = 0, ["rsp_msg"] = AesEncrypt(order.ToJsonString(), cryptKey) + "_" + billNo };
		}

		JsonObject Provide(Dictionary<string, string> values, string cryptKey)
		{
			string billNo = Get(values, "billno");
			lock (bills)
			{
				bool delivered;
				if (!bills.TryGetValue(billNo, out delivered) || delivered)
				{
					return Error(RET_NO_SUCH_BILL, "bill '" + billNo + "' was not issued or is delivered already");
				}
				bills[billNo] = true;
			}
			string verify = new JsonObject { ["verify_res"] = "delivered " + billNo + " x" + Get(values, "buy_quantity") }.ToJsonString();
			return new JsonObject { ["ret"] = 0, ["rsp_msg"] = AesEncrypt(verify, cryptKey) + "_" + billNo };
		}

		string MpInfo(IFormCollection form)
		{
			JsonObject reply = new JsonObject { ["ret"] = 0 };
			foreach (string key in new[] { "offer_id", "pay_method", "currency_type", "country", "type" })
			{
				reply[key] = form[key].ToString();
			}
			Console.WriteLine("mobile_mp_info -> " + reply.ToJsonString());
			return reply.ToJsonString();
		}

		string Report(HttpRequest request, string body)
		{
			// The raw form posts the records as one member's name with an empty value.
			string text = body.EndsWith("=") ? body.Substring(0, body.Length - 1) : body;
			if (body.StartsWith("t=g&c="))
			{
				byte[] zipped = Convert.FromBase64String(Uri.UnescapeDataString(body.Substring(6)));
				using (GZipStream gzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
				{
					text = new StreamReader(gzip).ReadToEnd();
				}
			}
			lock (Reports)
			{
				Reports.Add(text);
			}
			Console.WriteLine("data report for offer_id=" + request.Query["offer_id"] + ": " + text);
			return "{\"ret\":0}";
		}

		static JsonObject Error(int ret, string msg)
		{
			return new JsonObject { ["ret"] = ret, ["msg"] = msg };
		}

		static string Get(Dictionary<string, string> values, string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : "";
		}

		static string AesEncrypt(string plain, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				return Convert.ToHexString(aes.EncryptEcb(Encoding.UTF8.GetBytes(plain), PaddingMode.PKCS7));
			}
		}

		static string AesDecrypt(string hex, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromHexString(hex), PaddingMode.PKCS7));
			}
		}
	}
}
