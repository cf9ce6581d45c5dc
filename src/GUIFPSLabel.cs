using UnityEngine;

public class GUIFPSLabel : MonoBehaviour
{
	public UILabel label;
	
	private void LateUpdate()
	{
		// This skips a zero frame time; otherwise 1/0.016 shows as "63 FPS".
		if (Time.deltaTime > Mathf.Epsilon)
		{
			label.text = string.Format("{0:0} FPS", 1.0f / Time.deltaTime);
		}
	}
}
