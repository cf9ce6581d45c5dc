// Stand-in for NGUI (the UI toolkit): a callback a prefab wires to a widget's event list.
using System.Collections.Generic;

/// <summary>
/// A method called when a widget's event happens (UIInput.onChange, onSubmit).
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// Calls each delegate of the list in order.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.m_callback();
		}
	}
}
