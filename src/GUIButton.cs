using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// NGUI button with press, toggle and selected states, theme styling, and controller navigation
/// between every enabled instance.
/// </summary>
[ExecuteInEditMode]
public class GUIButton : MonoBehaviour, IGUINavigatable
{
	public enum State
	{
		Normal,
		Pressed,
		Selected,
		Toggle
	}

	public enum ToggleMode
	{
		None,
		Toggle,
		StickyToggle,
		MomentarySelected
	}

	[Serializable]
	public struct Navigation
	{
		public bool startSelected;

		/// <summary>
		/// Values of -1 and below are never auto-selected. Values of -2 and below are also skipped
		/// as navigation targets.
		/// </summary>
		[Tooltip("Larger number is higher priority. -1 means no auto select, -2 means no navigation supported")]
		public int priority;

		/// <summary>
		/// While a lock-to-priority button is selected, lower-priority buttons cannot take
		/// selection by hover or select, and navigation from it skips them.
		/// </summary>
		public bool lockToPriority;

		public bool ignoreRepeatHorizontal;

		public bool ignoreRepeatVertical;

		public GameObject up;

		public GameObject down;

		public GameObject left;

		public GameObject right;
	}

	public delegate bool CustomNavigateDelegate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat);

	public delegate void FocusedDelegate(GUIButton button, bool isFocused);

	/// <summary>
	/// Fraction of screen height a drag must cover to cancel a press.
	/// </summary>
	public const float DragScrollViewCancelDistance = 0.04f;

	/// <summary>
	/// Filled in OnEnable and emptied in OnDisable, so only enabled buttons take part in
	/// navigation.
	/// </summary>
	private static List<GUIButton> s_instances = new List<GUIButton>();

	/// <summary>
	/// Distance along the non-travel axis costs double, so buttons in line with the movement win.
	/// </summary>
	public static Vector2 DirScaleHorizontal = new Vector2(2f, 1f);

	public static Vector2 DirScaleVertical = new Vector2(1f, 2f);

	public ButtonSoundType soundType = ButtonSoundType.Normal;

	public GUIButton.ToggleMode toggleMode;

	public UISprite sprite;

	public Transform content;

	public UIWidget[] contentTintWidgets;

	public UILabel[] contentLabels;

	public bool allowDisabledClicks;

	public bool canViewBeDragged;

	public GUIButton.Navigation navigation;

	[SerializeField]
	[HideInInspector]
	private GUIButtonTheme m_theme;

	private Vector3 m_initialLocalScale;

	private GUIButton.State m_state;

	private bool m_isFocused;

	private bool m_isDisabled;

	private bool m_cancelOnDrag;

	private UIDragScrollView m_dragScrollView;

	public Action<GUIButton> Clicked;

	public Action<GUIButton> Released;

	public GUIButton.FocusedDelegate Focused;

	public GUIButton.CustomNavigateDelegate CustomNavigate;

	public GUIButtonTheme Theme
	{
		get
		{
			return this.m_theme;
		}
		set
		{
			if (!value)
			{
				return;
			}
			this.m_theme = value;
			this.UpdateThemeState();
		}
	}

	public Vector3 InitialLocalScale
	{
		get
		{
			return this.m_initialLocalScale;
		}
	}

	public bool IsDisabled
	{
		get
		{
			return this.m_isDisabled;
		}
		set
		{
			if (this.m_isDisabled != value)
			{
				this.m_isDisabled = value;
				this.UpdateThemeState();
			}
		}
	}

	public GUIButton.State CurrentState
	{
		get
		{
			return this.m_state;
		}
		// Applies the state unconditionally, without sounds or click events.
		set
		{
			this.m_state = value;
			this.UpdateThemeState();
		}
	}

	public bool IsSelected
	{
		get
		{
			return this.m_state == GUIButton.State.Selected;
		}
		set
		{
			if (value)
			{
				this.m_state = GUIButton.State.Selected;
				this.UpdateThemeState();
				this.FocusInScrollView();
			}
			else if (this.m_state == GUIButton.State.Selected)
			{
				this.m_state = GUIButton.State.Normal;
				this.UpdateThemeState();
			}
		}
	}

	public bool IsFocused
	{
		get
		{
			return this.m_isFocused;
		}
		set
		{
			if (value != this.m_isFocused)
			{
				this.m_isFocused = value;
				this.UpdateThemeState();
				if (this.Focused != null)
				{
					this.Focused(this, value);
				}
			}
		}
	}

	/// <summary>
	/// Chooses the highest-priority button with priority 0 or above. A button that is already
	/// selected gets +2. On a tie, the earlier entry in the list wins because the scan runs
	/// backwards with &gt;=. If none qualify, selection is cleared.
	/// </summary>
	public static void SelectDefault()
	{
		GUIButton best = null;
		int bestPriority = 0;
		for (int i = GUIButton.s_instances.Count - 1; i >= 0; i--)
		{
			GUIButton button = GUIButton.s_instances[i];
			int priority = button.navigation.priority;
			if (button.IsSelected)
			{
				priority += 2;
			}
			if (priority >= 0)
			{
				if (priority >= bestPriority)
				{
					bestPriority = priority;
					best = button;
				}
			}
		}
		UICamera.selectedObject = ((!best) ? null : best.gameObject);
	}

	/// <summary>
	/// Finds the constrained panel position that centres this button and springs the panel there.
	/// The panel is moved only for a moment to work out the constraint offset, then put back.
	/// </summary>
	private void FocusInScrollView()
	{
		if (!this.m_dragScrollView || !this.m_dragScrollView.scrollView)
		{
			return;
		}
		float springStrength = 6f;
		UIScrollView scrollView = this.m_dragScrollView.scrollView;
		UIPanel panel = scrollView.panel;
		Vector3 localPosition = panel.cachedTransform.localPosition;
		Vector3 target = -panel.cachedTransform.InverseTransformPoint(base.transform.position);
		if (!scrollView.canMoveHorizontally)
		{
			target.x = localPosition.x;
		}
		if (!scrollView.canMoveVertically)
		{
			target.y = localPosition.y;
		}
		panel.transform.localPosition = target;
		Vector3 offset = target - localPosition;
		Vector2 clipOffset = panel.clipOffset;
		clipOffset.x -= offset.x;
		clipOffset.y -= offset.y;
		panel.clipOffset = clipOffset;
		Bounds bounds = scrollView.bounds;
		Vector3 constrainOffset = scrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);
		panel.transform.localPosition = localPosition;
		offset = localPosition - target;
		clipOffset = panel.clipOffset;
		clipOffset.x -= offset.x;
		clipOffset.y -= offset.y;
		panel.clipOffset = clipOffset;
		target += constrainOffset;
		SpringPanel.Begin(panel.cachedGameObject, target, springStrength);
	}

	public virtual void DoClick()
	{
	}

	protected virtual void Awake()
	{
		// The scale is recorded once from content if it is set, otherwise from this transform.
		this.m_initialLocalScale = ((!this.content) ? base.transform.localScale : this.content.localScale);
	}

	protected virtual void OnEnable()
	{
		GUIButton.s_instances.Add(this);
		this.m_dragScrollView = base.gameObject.GetComponent<UIDragScrollView>();
		// With the view draggable, a press is cancelled only after a long enough drag. Without it,
		// the press is cancelled as soon as the pointer drags out.
		this.m_cancelOnDrag = (this.canViewBeDragged || this.m_dragScrollView != null);
		this.UpdateThemeState();
		if (this.navigation.startSelected && UICamera.currentScheme == UICamera.ControlScheme.Controller && GUIScreenManager.IsInitialised)
		{
			UICamera.selectedObject = base.gameObject;
		}
	}

	protected virtual void OnDisable()
	{
		GUIButton.s_instances.Remove(this);
		this.IsFocused = false;
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnSelect(bool value)
	{
		if (value && this.CheckPriorityLock())
		{
			return;
		}
		// Losing selection while pressed resets the button to Normal, with the release sound and
		// no click.
		if (!value && this.m_state == GUIButton.State.Pressed)
		{
			this.m_state = GUIButton.State.Normal;
			SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonReleaseSound(this.soundType), SoundGroup.UI);
			this.UpdateThemeState();
		}
		this.IsFocused = value;
		if (this.IsFocused && UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			this.FocusInScrollView();
		}
	}

	protected virtual void OnHover(bool value)
	{
		if (this.CheckPriorityLock())
		{
			return;
		}
		// Hovering does not take selection from a focused text input.
		if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null)
		{
			return;
		}
		UICamera.selectedObject = base.gameObject;
	}

	private bool CheckPriorityLock()
	{
		if (UICamera.selectedObject)
		{
			GUIButton component = UICamera.selectedObject.GetComponent<GUIButton>();
			if (component && component.navigation.lockToPriority && component.navigation.priority > this.navigation.priority)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Falls back to left when the direction is neither clearly vertical nor clearly right.
	/// </summary>
	private GameObject GetNavigationObjectForDirection(Vector2 dir)
	{
		float up = Vector3.Dot(dir, Vector3.up);
		float right = Vector3.Dot(dir, Vector3.right);
		if (up > 0.5f)
		{
			return this.navigation.up;
		}
		if (up < -0.5f)
		{
			return this.navigation.down;
		}
		if (right > 0.5f)
		{
			return this.navigation.right;
		}
		return this.navigation.left;
	}

	/// <summary>
	/// A fixed link that is inactive is followed through that button's link in the same direction.
	/// If that yields nothing, the nearest button in that direction is used.
	/// </summary>
	private GameObject GetNavigationTarget(GameObject obj, Vector2 dir, Vector2 dirScale)
	{
		if (obj)
		{
			if (NGUITools.GetActive(obj))
			{
				return obj;
			}
			GameObject navigationObjectForDirection = this.GetNavigationObjectForDirection(dir);
			if (navigationObjectForDirection)
			{
				GUIButton component = navigationObjectForDirection.GetComponent<GUIButton>();
				if (component)
				{
					navigationObjectForDirection = component.GetNavigationTarget(navigationObjectForDirection, dir, dirScale);
					if (navigationObjectForDirection)
					{
						return navigationObjectForDirection;
					}
				}
			}
		}
		return this.GetNavigationTarget(dir, dirScale);
	}

	private GameObject GetNavigationTarget(Vector2 myDir, Vector2 dirScale)
	{
		Vector3 center = GUIButton.GetCenter(base.gameObject);
		float bestSqrDistance = float.MaxValue;
		GameObject result = null;
		for (int i = 0; i < GUIButton.s_instances.Count; i++)
		{
			GUIButton button = GUIButton.s_instances[i];
			if (!(button == this) && button.navigation.priority > -2)
			{
				if (!this.navigation.lockToPriority || button.navigation.priority >= this.navigation.priority)
				{
					Vector2 offset = GUIButton.GetCenter(button.gameObject) - center;
					// Only buttons within about 45 degrees of the travel direction are candidates.
					// The <= test lets later equally near entries win.
					float alignment = Vector3.Dot(myDir, offset.normalized);
					if (alignment >= 0.707f)
					{
						offset.x *= dirScale.x;
						offset.y *= dirScale.y;
						float sqrMagnitude = offset.sqrMagnitude;
						if (sqrMagnitude <= bestSqrDistance)
						{
							result = button.gameObject;
							bestSqrDistance = sqrMagnitude;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns a screen position when a UI camera renders the layer, otherwise a world position.
	/// Comparisons only hold between objects from the same branch.
	/// </summary>
	protected static Vector3 GetCenter(GameObject go)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		UICamera uiCamera = UICamera.FindCameraForLayer(go.layer);
		if (uiCamera != null)
		{
			Vector3 position = go.transform.position;
			if (widget != null)
			{
				Vector3[] worldCorners = widget.worldCorners;
				position = (worldCorners[0] + worldCorners[2]) * 0.5f;
			}
			position = uiCamera.cachedCamera.WorldToScreenPoint(position);
			position.z = 0f;
			return position;
		}
		if (widget != null)
		{
			Vector3[] worldCorners = widget.worldCorners;
			return (worldCorners[0] + worldCorners[2]) * 0.5f;
		}
		return go.transform.position;
	}

	private GameObject GetNavigationTarget(GUINavigationDir navigationDir)
	{
		switch (navigationDir)
		{
		case GUINavigationDir.Up:
			return this.GetNavigationTarget(this.navigation.up, Vector2.up, GUIButton.DirScaleVertical);
		case GUINavigationDir.Down:
			return this.GetNavigationTarget(this.navigation.down, Vector2.down, GUIButton.DirScaleVertical);
		case GUINavigationDir.Left:
			return this.GetNavigationTarget(this.navigation.left, Vector2.left, GUIButton.DirScaleHorizontal);
		case GUINavigationDir.Right:
			return this.GetNavigationTarget(this.navigation.right, Vector2.right, GUIButton.DirScaleHorizontal);
		default:
			return null;
		}
	}

	private bool IsFixedNavigationTarget(GameObject go)
	{
		return go == this.navigation.left || go == this.navigation.right || go == this.navigation.up || go == this.navigation.down;
	}

	public Transform GetTransform()
	{
		return base.transform;
	}

	/// <summary>
	/// Order of checks: inactive, repeat suppression, custom handler, then built-in targeting. A
	/// true result means selection was handled.
	/// </summary>
	public virtual bool Navigate(GUINavigationDir navigationDir, bool isRepeat)
	{
		if (!NGUITools.GetActive(this))
		{
			return false;
		}
		if (isRepeat && ((navigationDir == GUINavigationDir.Left || navigationDir == GUINavigationDir.Right) && this.navigation.ignoreRepeatHorizontal))
		{
			return false;
		}
		if (isRepeat && ((navigationDir == GUINavigationDir.Up || navigationDir == GUINavigationDir.Down) && this.navigation.ignoreRepeatVertical))
		{
			return false;
		}
		if (this.CustomNavigate != null && this.CustomNavigate(this, navigationDir, isRepeat))
		{
			return true;
		}
		GameObject navigationTarget = this.GetNavigationTarget(navigationDir);
		if (navigationTarget != null)
		{
			UICamera.selectedObject = navigationTarget;
			return true;
		}
		return false;
	}

	public void UpdateThemeState()
	{
		if (this.Theme)
		{
			this.Theme.ApplyToButton(this, this.m_state, this.m_isDisabled, this.IsFocused);
		}
	}

	public void UpdateThemeState(GUIButton.State state)
	{
		if (this.Theme)
		{
			this.Theme.ApplyToButton(this, state, this.m_isDisabled, this.IsFocused);
		}
	}

	private void OnClick()
	{
	}

	private void CancelDueToDrag()
	{
		if (this.m_state == GUIButton.State.Pressed)
		{
			this.m_state = GUIButton.State.Normal;
			this.UpdateThemeState();
		}
	}

	private void OnDrag()
	{
		if (this.m_cancelOnDrag)
		{
			// For example, on a 1080-pixel screen the threshold is 43.2 pixels, compared as a
			// squared length.
			float cancelDistance = DragScrollViewCancelDistance * Screen.height;
			if (UICamera.currentTouch.totalDelta.sqrMagnitude >= cancelDistance * cancelDistance)
			{
				this.CancelDueToDrag();
			}
		}
	}

	private void OnDragOut()
	{
		if (!this.m_cancelOnDrag)
		{
			this.CancelDueToDrag();
		}
	}

	/// <summary>
	/// Release from Pressed with toggling on and not disabled goes to Selected. Otherwise it
	/// returns to Normal. StickyToggle stays Selected and gives no click.
	/// </summary>
	private void OnPress(bool isPressed)
	{
		if (GUIScreenManager.IsBlocked)
		{
			return;
		}
		if (isPressed)
		{
			if (this.m_state == GUIButton.State.Normal)
			{
				this.m_state = GUIButton.State.Pressed;
				this.UpdateThemeState();
				SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonPressSound(this.soundType), SoundGroup.UI);
			}
			else if (this.m_state == GUIButton.State.Selected)
			{
				if (this.toggleMode != GUIButton.ToggleMode.StickyToggle)
				{
					SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonPressSound(this.soundType), SoundGroup.UI);
				}
			}
		}
		else if (this.m_state == GUIButton.State.Pressed || (this.m_state == GUIButton.State.Selected && this.toggleMode != GUIButton.ToggleMode.StickyToggle))
		{
			if (this.m_state == GUIButton.State.Pressed && this.toggleMode != GUIButton.ToggleMode.None && !this.m_isDisabled)
			{
				this.m_state = GUIButton.State.Selected;
			}
			else
			{
				this.m_state = GUIButton.State.Normal;
				SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonReleaseSound(this.soundType), SoundGroup.UI);
			}
			this.UpdateThemeState();
			// Disabled buttons still change visual state, but they click only when
			// allowDisabledClicks is set.
			if (!this.m_isDisabled || this.allowDisabledClicks)
			{
				this.DoClick();
				if (this.Clicked != null)
				{
					this.Clicked(this);
				}
				if (this.Released != null)
				{
					this.Released(this);
				}
			}
		}
	}

	[Conditional("LOCAL_DEBUG")]
	protected void LocalLog(string format, params object[] args)
	{
	}
}
