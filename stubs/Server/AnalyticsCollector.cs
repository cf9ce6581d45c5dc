// Stand-in for the analytics collector the game's analytics requests are posted to
// (OnlineTask_SubmitCountlyRequest posts a prebuilt collector url): every request to its ingest
// paths is recorded as received and acknowledged.
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
	public class AnalyticsCollector : IStandInService
	{
		/// <summary>One request as the collector received it.</summary>
		public class Record
		{
			public string Method;
			public string Path;
			public Dictionary<string, string> Query;
			public string Body;
		}

		private readonly List<Record> m_records = new List<Record>();

		/// <summary>Everything received so far, oldest first.</summary>
		public List<Record> Records
		{
			get { lock (m_records) return m_records.ToList(); }
		}

		public void Register(StandInServer server)
		{
			server.Route("/i", Collect);
			server.Route("/i/bulk", Collect);
		}

		private Response Collect(Request request)
		{
			lock (m_records)
				m_records.Add(new Record { Method = request.Method, Path = request.Path, Query = new Dictionary<string, string>(request.Query), Body = request.BodyText });
			return Response.Text("{\"result\":\"Success\"}");
		}
	}
}
