// Stand-in for the servers the game talks to (its online service, the analytics collector, the
// print-order API, the match host): one HttpListener on 127.0.0.1. Each service is a class
// implementing IStandInService, found by reflection and asked to register its routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace StandIn
{
	/// <summary>A request as a service sees it.</summary>
	public class Request
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public string ContentType;
		public byte[] Body = new byte[0];

		public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
	}

	/// <summary>An answer: status, content type and body.</summary>
	public class Response
	{
		public int Status = 200;
		public string ContentType = "application/json";
		public byte[] Body = new byte[0];
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static Response Text(string text, int status = 200, string contentType = "application/json")
		{
			return new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
		}
	}

	/// <summary>A group of endpoints the stand-in serves.</summary>
	public interface IStandInService
	{
		void Register(StandInServer server);
	}

	public class StandInServer : IDisposable
	{
		private readonly HttpListener m_listener = new HttpListener();
		private readonly Dictionary<string, Func<Request, Response>> m_routes = new Dictionary<string, Func<Request, Response>>();
		private readonly List<IStandInService> m_services = new List<IStandInService>();
		private readonly List<string> m_requestPaths = new List<string>();
		private Thread m_thread;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>Starts on the given port, or on a free one when port is 0.</summary>
		public StandInServer(int port = 0)
		{
			Port = port != 0 ? port : FreePort();
			foreach (Type type in typeof(StandInServer).Assembly.GetTypes().Where(t => typeof(IStandInService).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
			{
				IStandInService service = (IStandInService)Activator.CreateInstance(type);
				service.Register(this);
				m_services.Add(service);
			}
			m_listener.Prefixes.Add(BaseUrl + "/");
			m_listener.Start();
			m_thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
			m_thread.Start();
		}

		/// <summary>The paths of the requests served so far, in the order they came.</summary>
		public List<string> RequestPaths
		{
			get { lock (m_requestPaths) return new List<string>(m_requestPaths); }
		}

		/// <summary>The registered service of the given type.</summary>
		public T Service<T>() where T : IStandInService
		{
			return m_services.OfType<T>().First();
		}

		/// <summary>Routes requests to a path (without query) to the handler.</summary>
		public void Route(string path, Func<Request, Response> handler)
		{
			m_routes[path] = handler;
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			Response response;
			try
			{
				Request request = new Request { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath, ContentType = context.Request.ContentType };
				foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null))
					request.Query[key] = context.Request.QueryString[key];
				foreach (string key in context.Request.Headers.AllKeys)
					request.Headers[key] = context.Request.Headers[key];
				using (MemoryStream body = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(body);
					request.Body = body.ToArray();
				}
				lock (m_requestPaths)
					m_requestPaths.Add(request.Path);
				Func<Request, Response> handler;
				lock (m_routes)
					m_routes.TryGetValue(request.Path, out handler);
				response = handler != null ? handler(request) : Response.Text("{\"error\":\"not found\"}", 404);
			}
			catch (Exception e)
			{
				response = Response.Text("{\"error\":" + Newtonsoft.Json.JsonConvert.ToString(e.Message) + "}", 500);
			}
			try
			{
				context.Response.StatusCode = response.Status;
				context.Response.ContentType = response.ContentType;
				foreach (KeyValuePair<string, string> header in response.Headers)
					context.Response.AddHeader(header.Key, header.Value);
				context.Response.ContentLength64 = response.Body.Length;
				context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			m_listener.Close();
		}
	}
}
