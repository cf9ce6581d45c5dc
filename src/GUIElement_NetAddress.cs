using System.Net;
using UnityEngine;

/// <summary>
/// Shows an IP address as text.
/// </summary>
public class GUIElement_NetAddress : GUIElement_Base
{
	public UILabel addressLabel;
	
	private IPAddress m_addr;
	
	
	public IPAddress IP
	{
		get { return m_addr; }
		// Requires a non-null address.
		set
		{
			m_addr = value;
			addressLabel.text = m_addr.ToString();
		}
	}
}
