// Stand-in for NGUI (the UI toolkit): lays its active children out in cells.
using UnityEngine;

/// <summary>
/// Places children in rows (Horizontal) or columns (Vertical) of cellWidth x cellHeight,
/// maxPerLine to a line (0: a single line), in hierarchy order.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			int along = maxPerLine > 0 ? index % maxPerLine : index;
			int across = maxPerLine > 0 ? index / maxPerLine : 0;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -across * cellHeight, z)
				: new Vector3(across * cellWidth, -along * cellHeight, z);
			index++;
		}
	}
}
