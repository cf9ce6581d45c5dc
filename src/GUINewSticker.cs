using UnityEngine;

public class GUINewSticker : MonoBehaviour {
	public Transform pivot;

	private bool m_isShowing;
	public bool IsShowing {
		get {
			return m_isShowing;
		}
		// While showing, assigning false hides with the tween and assigning true keeps it; while
		// hidden, any running hide tween is removed and scale reset before showing.
		set {
			if (m_isShowing) {
				if (!value) {
					Hide();
				}
			} else {
				if (m_tween != null) {
					Go.removeTween(m_tween);
					pivot.localScale = Vector3.one;
				}

				pivot.gameObject.SetActive(value);
				m_isShowing = value;
			}
		}
	}

	private AbstractGoTween m_tween;

	public void Hide() {
		if (m_isShowing) {
			m_isShowing = false;
			// Shrinks with a BackIn ease, then deactivates; m_tween is kept so showing again can
			// cancel it.
			m_tween = Go.to(pivot, 0.35f, new GoTweenConfig().scale(0f, false).setEaseType(GoEaseType.BackIn).onComplete(t => {
				pivot.gameObject.SetActive(false);
				m_tween = null;
			}));
		}
	}
}
