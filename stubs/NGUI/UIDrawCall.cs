// Stand-in for NGUI (the UI toolkit): the draw call a panel's widgets are batched into.

/// <summary>
/// Holds the render queue of a panel's batch.
/// </summary>
public class UIDrawCall
{
	public int renderQueue = 3000;
}
