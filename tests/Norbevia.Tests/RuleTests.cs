/*
 * Covers the building blocks the pay jobs rely on. These are JSON parsing and writing, the cart's
 * joined id and count lists, batching of report records into groups, and domain selection in
 * NetCfg. The domain test changes process-wide settings through DC.LoadInitData. Its order of
 * loading, Init and reading therefore matters.
 */
using System.Collections.Generic;
using Norbevia.Comm;
using Norbevia.Comm.Debug;
using Norbevia.NetWork;
using Norbevia.UnityPay;
using Xunit;

namespace Norbevia.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: JSON, the cart lists, report groups and the domain setting.
	/// </summary>
	[Collection("sdk")]
	public class RuleTests
	{
		[Fact]
		public void JsonParsesNestingEscapesNumbersAndMissingMembers()
		{
			// One input covers nesting, string escapes, an array and an exponent number, where
			// -2.5e1 reads back as -25.
			JSONNode node = JSON.Parse(" {\"ret\": 1018, \"o\": {\"s\": \"a\\\"b\\\\c\\n\\u0041&\", \"l\": [1, true, null]}, \"f\": -2.5e1} ");

			Assert.Equal(1018, (int)node["ret"]);
			Assert.Equal("1018", (string)node["ret"]);
			Assert.Equal(-25, node["f"].AsInt);
			Assert.Equal("a\"b\\c\nA&", node["o"].AsObject["s"].Value);
			// A missing member gives a node whose object view is null and whose text is empty, not
			// an exception.
			Assert.Null(node["nothing"].AsObject);
			Assert.Equal("", (string)node["nothing"]);
			Assert.Null(node["o"]["l"].AsObject);
			// Empty or truncated text yields null rather than a partial tree.
			Assert.Null(JSON.Parse(""));
			Assert.Null(JSON.Parse("{\"a\":"));
		}

		[Fact]
		public void JsonWritesCompactTextInOrderThatParsesBack()
		{
			JSONObject obj = new JSONObject();
			obj.Add("z", new JSONString("q\"\\\n\t\u0001"));
			// A null string is written as an empty string.
			obj.Add("a", new JSONString(null));
			obj.Add("n", JSON.Parse("{\"l\":[1,false],\"x\":{}}"));

			string text = obj.ToString();

			Assert.Equal("{\"z\":\"q\\\"\\\\\\n\\t\\u0001\",\"a\":\"\",\"n\":{\"l\":[1,false],\"x\":{}}}", text);
			Assert.Equal("q\"\\\n\t\u0001", (string)JSON.Parse(text)["z"]);
		}

		[Fact]
		public void CartListsJoinIdsAndCountsAndFallBackToTheProduct()
		{
			APNorbeviaCartBuyRequest cart = new APNorbeviaCartBuyRequest();
			cart.productsInCart = new Dictionary<string, int> { { "a", 2 }, { "b", 1 } };
			APNorbeviaCartBuyRequest single = new APNorbeviaCartBuyRequest();
			single.productId = "p";

			// Ids and counts are joined in the cart's order. Without a cart, the single product is
			// used with a count of 1.
			Assert.Equal("a,b", cart.getProductIds());
			Assert.Equal("2,1", cart.getProductNums());
			Assert.Equal("p", single.getProductIds());
			Assert.Equal("1", single.getProductNums());
		}

		[Fact]
		public void ReportGroupsRecordsWithEncodedValuesAndClears()
		{
			MDataReport report = new MDataReport();
			// GROUP_SIZE + 1 records give one full group and a second holding only the last
			// record. Values are form-encoded, so a space becomes + and & becomes %26.
			for (int i = 0; i < MDataReport.GROUP_SIZE + 1; i++)
			{
				report.Insert("k" + i, "a b&c");
			}
			List<string> groups = new List<string>();

			Assert.Equal(2, report.GetLogData(groups));
			Assert.StartsWith("k0=a+b%26c&k1=", groups[0]);
			Assert.Equal("k" + MDataReport.GROUP_SIZE + "=a+b%26c", groups[1]);
			report.Clear();
			Assert.False(report.NeedReport);
		}

		[Fact]
		public void DomainComesFromIdcInfoElseTheLocalEntries()
		{
			DC.LoadInitData("local", "sandbox_http", "{\"sandbox_http\":{\"local\":{\"k_domain\":\"127.0.0.1:9\"}}}", null);
			NetCfg fromInfo = new NetCfg();
			fromInfo.Init();
			// This data has no "sandbox" section, so NetCfg falls back to DEV_DOMAIN_LOCAL without
			// HTTP.
			DC.LoadInitData("local_dev", "sandbox", "{\"release\":{\"local_dev\":{\"k_domain\":\"x\"}}}", null);
			NetCfg missingEnv = new NetCfg();
			missingEnv.Init();

			Assert.Equal(NetCfg.DEV_DOMAIN_LOCAL, missingEnv.GetDomain());
			Assert.False(missingEnv.ReqWithHttp());
			// fromInfo still returns its earlier domain after the data is replaced, so the domain
			// is fixed when Init runs.
			DC.LoadInitData("local", "sandbox_http", "", null);
			Assert.Equal("127.0.0.1:9", fromInfo.GetDomain());
			Assert.True(fromInfo.ReqWithHttp());
		}
	}
}
