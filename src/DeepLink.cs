using UnityEngine;
using System.Collections;

public abstract class DeepLink {
	const string ResourceImageProtocol = "res://";

	public abstract void Open();

	protected OnlineNewsItem NewsItem { get; set; }
	
	protected DeepLink(string url) {
		Url = url;
	}

	public string Url {
		get;
		private set;
	}

	public virtual string Text { get { return "NEWS_BUTTON_OPEN"; } }

	string m_url;
	bool m_isValid;

	public virtual bool IsValid { get { return true; } }
	public virtual bool CanOpen { get { return true; } }
	
	public static Hashtable GenerateData(string url, bool launchOnly) {
		Hashtable data = new Hashtable();
		data["url"] = url;
		return data;
	}

	/// <summary>
	/// Returns null for an empty url or an unknown scheme; only a created link gets the news item
	/// attached.
	/// </summary>
	public static DeepLink CreateFromNewsLink(OnlineNewsItem newsItem, string url) {
		if (string.IsNullOrEmpty(url)) {
			return null;
		}

		DeepLink link = CreateFromUrl(url);
		if (link != null) {
			link.NewsItem = newsItem;
		}
		return link;
	}

	public static DeepLink CreateFromUrl(string url) {
		if (string.IsNullOrEmpty(url)) {
			return null;
		}

		// Prefixes are tested in this order and the first match wins; an unrecognised scheme
		// yields null.
		if (url.StartsWith(DeepLink_Event.Protocol)) {
			return new DeepLink_Event(url);
		}

		if (url.StartsWith(DeepLink_Gift.Protocol)) {
			return new DeepLink_Gift(url);
		}

		if (url.StartsWith(DeepLink_News.Protocol)) {
			return new DeepLink_News(url);
		}
		
		if (url.StartsWith(DeepLink_Shop.Protocol)) {
			return new DeepLink_Shop(url);
		}
		
		if (url.StartsWith(DeepLink_Store.Protocol)) {
			return new DeepLink_Store(url);
		}

		if (url.StartsWith(DeepLink_Support.Protocol)) {
			return new DeepLink_Support(url);
		}

		if (url.StartsWith("http://") || url.StartsWith("https://")) {
			return new DeepLink_URL(url);
		}

		return null;
	}
}
