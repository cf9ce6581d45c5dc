using UnityEngine;

public class GUIGameObjectFollower : MonoBehaviour
{
	private Vector3 m_offset;

	public GameObject Target { get; set; }
	public Vector3 Offset { get { return m_offset; } set { m_offset = value; } }
	public bool IsOnScreen { get; private set; }

	private void LateUpdate()
	{
		if ((bool)Target)
		{
			Vector3 localPosition = GUIUtils.WorldToLocalPosition(Target.transform.position, transform.parent) + Offset;
			// The bounds check assumes the parent space is centred and measured in screen pixels.
			IsOnScreen = (localPosition.x >= (-Screen.width / 2) && localPosition.x <= (Screen.width / 2) &&
				localPosition.y >= (-Screen.height / 2) && localPosition.y <= (Screen.height / 2));
			transform.localPosition = localPosition;
		}
		else
		{
			IsOnScreen = false;
		}
	}
}
