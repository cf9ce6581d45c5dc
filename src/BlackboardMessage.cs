using System;
using System.IO;

[Serializable]
public class BlackboardMessage
{
	public BlackboardMessageType type;
	public string dataString = string.Empty;
	public string extraDataString = string.Empty;
	public int dataInt;
	public bool isRead;
	public bool isReferenced;
	private int m_id;

	/// <summary>
	/// Ids come from a static counter shared by every message and are not thread-safe.
	/// </summary>
	public BlackboardMessage()
	{
		m_id = nextId;
		nextId++;
	}
	
	/// <summary>
	/// Lets the receiver keep the sender's id, since Serialise does not write the id.
	/// </summary>
	public BlackboardMessage(int id)
	{
		m_id = id;
	}

	public int Id
	{
		get
		{
			return m_id;
		}
	}
	
	/// <summary>
	/// Field order here must match Deserialise exactly. The type is cut to a byte, so enum values
	/// above 255 are lost. Null strings would throw.
	/// </summary>
	public void Serialise(BinaryWriter writer)
	{
		writer.Write((byte)type);
		writer.Write(dataString);
		writer.Write(extraDataString);
		writer.Write(dataInt);
	}
	
	public void Deserialise(BinaryReader reader)
	{
		type = (BlackboardMessageType)reader.ReadByte();
		dataString = reader.ReadString();
		extraDataString = reader.ReadString();
		dataInt = reader.ReadInt32();
	}

	/// <summary>
	/// Keeps the id, so a reused message keeps its identity.
	/// </summary>
	public void Reset()
	{
		type = BlackboardMessageType.None;
		dataString = string.Empty;
		extraDataString = string.Empty;
		dataInt = 0;
		isRead = false;
		isReferenced = false;
	}
	
	private static int nextId = 1;
}
