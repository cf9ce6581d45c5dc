using UnityEngine;

/// <summary>
/// Scrolls a scroll view slowly on its own once it has been left alone for a while.
/// </summary>
public class GUIAutoScroll : MonoBehaviour
{
	public UIScrollView scrollView;
	public float delay = 3f;
	[Tooltip("Panel units per second, down the list")]
	public Vector3 speed = new Vector3(0f, 20f, 0f);

	private float m_delayTimer;

	/// <summary>
	/// Starts the wait before scrolling again.
	/// </summary>
	public void ResetDelay()
	{
		m_delayTimer = delay;
	}

	private void OnEnable()
	{
		ResetDelay();
	}

	private void Update()
	{
		if (scrollView.isDragging)
		{
			ResetDelay();
			return;
		}

		if (m_delayTimer > 0f)
		{
			m_delayTimer -= Time.unscaledDeltaTime;
			return;
		}

		scrollView.MoveRelative(speed * Time.unscaledDeltaTime);
		scrollView.RestrictWithinBounds(true);
	}
}
