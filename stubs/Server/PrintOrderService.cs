// Stand-in for the print-order billing API that src/calroLia calls: card tokens, customers and
// orders (POST /v1/tokens, /v1/customers, /v1/orders, form fields plus the API key). It refuses
// every request as unpaid unless AcceptOrders is set; then it answers a token, a customer id and an
// order id, and keeps each order with its model.zip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace StandIn
{
	public class PrintOrderService : IStandInService
	{
		/// <summary>An order as placed: its customer, its four prices and the model's zip bytes.</summary>
		public class Order
		{
			public string Id;
			public string Customer;
			public string TotalPrice;
			public string SubtotalPrice;
			public string TaxPrice;
			public string ShippingPrice;
			public byte[] Model;
		}

		/// <summary>Off by default, so every request is refused as unpaid.</summary>
		public bool AcceptOrders;

		private readonly HashSet<string> m_tokens = new HashSet<string>();
		private readonly HashSet<string> m_customers = new HashSet<string>();
		private readonly List<Order> m_orders = new List<Order>();
		private int m_nextId;

		/// <summary>The orders accepted so far, oldest first.</summary>
		public List<Order> Orders
		{
			get { lock (m_orders) return new List<Order>(m_orders); }
		}

		public void Register(StandInServer server)
		{
			server.Route("/v1/tokens", CreateToken);
			server.Route("/v1/customers", CreateCustomer);
			server.Route("/v1/orders", CreateOrder);
		}

		private Response CreateToken(Request request)
		{
			Form form = Form.Parse(request);
			Response refusal = Check(form, "card[number]", "card[cvc]", "card[exp_month]", "card[exp_year]");
			if (refusal != null)
				return refusal;
			return Answer(Add(m_tokens, "tok_"));
		}

		private Response CreateCustomer(Request request)
		{
			Form form = Form.Parse(request);
			Response refusal = Check(form, "email", "first", "last", "address1", "city", "state", "zip", "country", "token");
			if (refusal != null)
				return refusal;
			if (!Has(m_tokens, form.Fields["token"]))
				return Refuse(400, "unknown card token");
			return Answer(Add(m_customers, "cus_"));
		}

		private Response CreateOrder(Request request)
		{
			Form form = Form.Parse(request);
			Response refusal = Check(form, "customer", "totalPrice", "subtotalPrice", "taxPrice", "shippingPrice");
			if (refusal != null)
				return refusal;
			if (!Has(m_customers, form.Fields["customer"]))
				return Refuse(400, "unknown customer");
			byte[] model;
			if (!form.Files.TryGetValue("model.zip", out model) || model.Length == 0)
				return Refuse(400, "missing model.zip");

			Order order = new Order
			{
				Id = NewId("ord_"),
				Customer = form.Fields["customer"],
				TotalPrice = form.Fields["totalPrice"],
				SubtotalPrice = form.Fields["subtotalPrice"],
				TaxPrice = form.Fields["taxPrice"],
				ShippingPrice = form.Fields["shippingPrice"],
				Model = model,
			};
			lock (m_orders)
				m_orders.Add(order);
			return Answer(order.Id);
		}

		/// <summary>A refusal for a missing key or field, or for an unpaid request; null when all is there.</summary>
		private Response Check(Form form, params string[] fields)
		{
			string key;
			if (!form.Fields.TryGetValue("key", out key) || key.Length == 0)
				return Refuse(401, "missing API key");
			foreach (string field in fields)
			{
				string value;
				if (!form.Fields.TryGetValue(field, out value) || value.Length == 0)
					return Refuse(400, "missing " + field);
			}
			if (!AcceptOrders)
				return Refuse(402, "payment required");
			return null;
		}

		private string Add(HashSet<string> ids, string prefix)
		{
			string id = NewId(prefix);
			lock (ids)
				ids.Add(id);
			return id;
		}

		private static bool Has(HashSet<string> ids, string id)
		{
			lock (ids)
				return ids.Contains(id);
		}

		private string NewId(string prefix)
		{
			return prefix + System.Threading.Interlocked.Increment(ref m_nextId).ToString("D6");
		}

		private static Response Answer(string msg)
		{
			return Response.Text(JsonConvert.SerializeObject(new { error = false, msg = msg }));
		}

		private static Response Refuse(int status, string msg)
		{
			return Response.Text(JsonConvert.SerializeObject(new { error = true, msg = msg }), status);
		}

		//------------------------------------------------------------------------

		/// <summary>The fields and files of a url-encoded or multipart form body.</summary>
		private class Form
		{
			public Dictionary<string, string> Fields = new Dictionary<string, string>();
			public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

			public static Form Parse(Request request)
			{
				Form form = new Form();
				string contentType = request.ContentType ?? string.Empty;
				int boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
				if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
				{
					form.ParseMultipart(request.Body, contentType.Substring(boundaryAt + 9).Trim('"'));
				}
				else
				{
					foreach (string pair in request.BodyText.Split('&').Where(p => p.Length > 0))
					{
						int equals = pair.IndexOf('=');
						string name = WebUtility.UrlDecode(equals >= 0 ? pair.Substring(0, equals) : pair);
						form.Fields[name] = WebUtility.UrlDecode(equals >= 0 ? pair.Substring(equals + 1) : string.Empty);
					}
				}
				return form;
			}

			private void ParseMultipart(byte[] body, string boundary)
			{
				byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
				int at = IndexOf(body, delimiter, 0);
				while (at >= 0)
				{
					int partStart = at + delimiter.Length;
					if (partStart + 2 > body.Length || (body[partStart] == '-' && body[partStart + 1] == '-'))
						break;
					partStart += 2;
					int next = IndexOf(body, delimiter, partStart);
					if (next < 0)
						break;
					int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
					if (headersEnd < 0 || headersEnd > next)
						break;
					string headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
					int dataStart = headersEnd + 4;
					int dataLength = Math.Max(0, next - 2 - dataStart);
					byte[] data = new byte[dataLength];
					Array.Copy(body, dataStart, data, 0, dataLength);

					string name = HeaderParameter(headers, "name");
					string fileName = HeaderParameter(headers, "filename");
					if (fileName != null)
						Files[fileName] = data;
					else if (name != null)
						Fields[name] = Encoding.UTF8.GetString(data);
					at = next;
				}
			}

			private static string HeaderParameter(string headers, string parameter)
			{
				foreach (string part in headers.Split(';', '\r', '\n'))
				{
					string trimmed = part.Trim();
					if (trimmed.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
						return trimmed.Substring(parameter.Length + 1).Trim('"');
				}
				return null;
			}

			private static int IndexOf(byte[] data, byte[] pattern, int start)
			{
				for (int i = start; i <= data.Length - pattern.Length; i++)
				{
					int j = 0;
					while (j < pattern.Length && data[i + j] == pattern[j])
						j++;
					if (j == pattern.Length)
						return i;
				}
				return -1;
			}
		}
	}
}
