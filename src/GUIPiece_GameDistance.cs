/*
 * Shows the mission distance with a singular or plural unit label, rewriting the text only when
 * the integer distance changes.
 */
using UnityEngine;

public class GUIPiece_GameDistance : GUIPiece
{
	public UILabel distanceText;
	public UILabel unitsText;
	
	int m_lastDistance;

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		int currentDistance = Mission.Instance.CurrentDistance;
		if (currentDistance != m_lastDistance)
		{
			distanceText.text = currentDistance.ToString("N0");
			unitsText.text = currentDistance == 1 ? "metre" : "metres";
			m_lastDistance = currentDistance;
		}
	}
}
