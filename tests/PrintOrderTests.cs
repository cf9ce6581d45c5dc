using System.Collections.Generic;
using System.IO;
using System.Threading;
using calroLia;
using Ionic.Zip;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The print-order calls of src/calroLia against the stand-in billing service.
/// </summary>
public class PrintOrderTests
{
	/// <summary>
	/// Prices come from the same getSalesTax and getShippingPrice calls that
	/// ShippingAndSalesTaxRules checks, so the sent total always matches its parts.
	/// </summary>
	static gardeBexResponse PlaceChainedOrder(GameObject model)
	{
		var card = new Dictionary<string, string> { { "number", "4242424242424242" }, { "cvc", "123" }, { "expMonth", "12" }, { "expYear", "2030" } };
		var customer = new Dictionary<string, string> { { "email", "a@b.c" }, { "first", "Ann" }, { "last", "Lee" }, { "address1", "1 Main St" }, { "city", "Fresno" }, { "state", "CA" }, { "zip", "93650" }, { "country", "USA" } };
		int subtotal = 2000;
		int tax = gardeBex.getSalesTax(subtotal, customer["country"], customer["state"]);
		int shipping = gardeBex.getShippingPrice(subtotal, customer["country"]);
		var price = new Dictionary<string, string> { { "totalPrice", (subtotal + tax + shipping).ToString() }, { "subtotalPrice", subtotal.ToString() }, { "taxPrice", tax.ToString() }, { "shippingPrice", shipping.ToString() } };

		gardeBexResponse result = null;
		gardeBex.createOrder(card, customer, price, model, r => result = r);
		// Frames are pumped so the callback can run. If it never comes within 2000 frames of about
		// 5 ms, Assert.NotNull fails instead of the test hanging.
		for (int i = 0; i < 2000 && result == null; i++)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
		Assert.NotNull(result);
		return result;
	}

	[Fact]
	public void ChainedOrderIsRefusedUntilTheServiceAccepts()
	{
		using (StandInServer server = new StandInServer())
		{
			gardeBexRuntime.protocol = "http://";
			gardeBexRuntime.gardeBexDomain = "127.0.0.1:" + server.Port + "/v1/";
			gardeBexRuntime.APIKey = "test-key";

			GameObject model = new GameObject("model");
			Mesh mesh = new Mesh { name = "board", vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
			model.AddComponent<MeshFilter>().sharedMesh = mesh;

			gardeBexResponse refused = PlaceChainedOrder(model);
			Assert.True(refused.error);
			Assert.Equal("payment required", refused.msg);
			Assert.Empty(server.Service<PrintOrderService>().Orders);

			server.Service<PrintOrderService>().AcceptOrders = true;
			gardeBexResponse accepted = PlaceChainedOrder(model);
			Assert.False(accepted.error, accepted.msg);

			PrintOrderService.Order order = Assert.Single(server.Service<PrintOrderService>().Orders);
			Assert.Equal(order.Id, accepted.msg);
			// 2000 subtotal + 190 tax + shipping = 3190, so US shipping on this order is 1000.
			Assert.Equal("190", order.TaxPrice);
			Assert.Equal("3190", order.TotalPrice);
			using (ZipFile zip = ZipFile.Read(new MemoryStream(order.Model)))
			{
				// The upload is a zip holding the mesh as an entry named after it plus ".obj".
				Assert.True(zip.ContainsEntry("board.obj"));
			}
		}
	}

	[Fact]
	public void ShippingAndSalesTaxRules()
	{
		// Country names are matched ignoring case and surrounding whitespace, but "U.S." counts as
		// international.
		Assert.Equal(gardeBex.USASHIPPING, gardeBex.getShippingPrice(2000, " United States of America\n"));
		Assert.Equal(gardeBex.INTSHIPPING, gardeBex.getShippingPrice(2000, "U.S."));
		Assert.Equal(gardeBex.USASHIPPINGdec, gardeBex.getShippingPrice(20.00M, "usa"));
		Assert.Equal(gardeBex.INTSHIPPINGdec, gardeBex.getShippingPrice(20.00M, "Germany"));

		// Tax applies only to California, given by name or code, and only inside the US. The
		// decimal overloads apply the same rules.
		Assert.Equal(189, gardeBex.getSalesTax(1999, "US", "California"));
		Assert.Equal(0, gardeBex.getSalesTax(1999, "US", "New York"));
		Assert.Equal(0, gardeBex.getSalesTax(1999, "Canada", "CA"));
		Assert.Equal(0.94M, gardeBex.getSalesTax(10.50M, "usa", " ca "));
		Assert.Equal(0.00M, gardeBex.getSalesTax(10.50M, "France", "CA"));
	}
}
