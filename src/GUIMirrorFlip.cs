using UnityEngine;

public class GUIMirrorFlip : MonoBehaviour {
	private UIWidget m_widget;
	private UISprite m_sprite;
	private bool m_isFlipped;

	/// <summary>
	/// Mirrors the object and its NGUI anchoring; the early return keeps repeated calls from
	/// flipping pivots and anchors back.
	/// </summary>
	public void UpdateFlip(bool isFlipped) {
		if (isFlipped == m_isFlipped) {
			return;
		}

		m_isFlipped = isFlipped;

		Vector3 position = transform.localPosition;

		Vector3 scale = Vector3.one;
		if (isFlipped) {
			scale.x = -1f;
		}

		m_widget = GetComponent<UIWidget>();
		if (m_widget) {
			// Left and right pivots swap so the widget grows from the mirrored edge; centre pivots
			// stay as they are.
			if (m_widget.pivot == UIWidget.Pivot.Left) {
				m_widget.pivot = UIWidget.Pivot.Right;
			} else if (m_widget.pivot == UIWidget.Pivot.TopLeft) {
				m_widget.pivot = UIWidget.Pivot.TopRight;
			} else if (m_widget.pivot == UIWidget.Pivot.BottomLeft) {
				m_widget.pivot = UIWidget.Pivot.BottomRight;
			} else if (m_widget.pivot == UIWidget.Pivot.Right) {
				m_widget.pivot = UIWidget.Pivot.Left;
			} else if (m_widget.pivot == UIWidget.Pivot.TopRight) {
				m_widget.pivot = UIWidget.Pivot.TopLeft;
			} else if (m_widget.pivot == UIWidget.Pivot.BottomRight) {
				m_widget.pivot = UIWidget.Pivot.BottomLeft;
			}

			if (m_widget.isAnchoredHorizontally) {
				// Anchor ratios are mirrored across the parent, e.g. a left anchor at 0.2 moves to
				// 0.8.
				m_widget.leftAnchor.relative = 1f - m_widget.leftAnchor.relative;
				m_widget.rightAnchor.relative = 1f - m_widget.rightAnchor.relative;
				m_widget.UpdateAnchors();
			}
		}

		transform.localScale = scale;
		// The local position is put back as it was before the anchors were updated.
		transform.localPosition = position;
	}
    
    private void OnEnable() {
        UpdateFlip(MainCamera.Instance && MainCamera.Instance.FlipHorizontal);
    }
}
