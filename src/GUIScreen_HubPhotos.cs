using UnityEngine;

/// <summary>
/// GUI screen that shows the player the list of photos they have collected
/// from the environments and allows them to send the photos to friends.
/// </summary>
public class GUIScreen_HubPhotos : GUIScreen
{
	//
	// General
	//
	[Header("General")]
	/// <summary>
	/// Title text element on this screen.
	/// </summary>
	public string titleText;

	/// <summary>
	/// All visible transitions on the screen.
	/// </summary>
	public GUITransition[] transitions;

	public GUITransition shareButtonTransition;

	/// <summary>
	/// Visual transition that displays when there are no photos.
	/// </summary>
	public GUITransition noPhotos;
	
	/// <summary>
	/// Label in the corner showing the index of the current photo.
	/// </summary>
	public UILabel indexLabel;

	//
	// Photo List
	//
	[Header("Photo list")]
	/// <summary>
	/// List of photo thumbnails.
	/// </summary>
	public GUIElementList photoList;
	
	/// <summary>
	/// Scroll view for the photo list.
	/// </summary>
	public UIScrollView scrollView;

	/// <summary>
	/// Custom panel attached to the scroll view. Used to determine when thumbnails should be shown or hidden.
	/// </summary>
	public UIPanel scrollPanel;

	/// <summary>
	/// Horizontal distance from the center of a thumbnail to either edge on which the visibility of the
	/// thumbnail is determined when scrolling the thumbnail panel.
	/// </summary>
	public float photoThumbnailVisibleHalfWidth = 120.0f;

	/// <summary>
	/// Padding either side of the full-width of the panel that controls when a thumbnail becomes visible
	/// when scrolling the thumbnail panel.
	/// </summary>
	public float photoThumbnailVisibilityPadding = 200.0f;
	
	/// <summary>
	/// Initial momentum of the photo list when a screenshot is selected that requires the thumbnail panel to
	/// snap to the targeted menu item.
	/// </summary>
	public float photoListOffscreenMomentum = 0.25f;

	/// <summary>
	/// Maximum alpha of the bookend sprites shown when dragging past the first or last photo.
	/// </summary>
	public float photoBookendAlphaMax = 0.75f;

	//
	// Current photo
	//
	[Header("Current photo")]
	/// <summary>
	/// Actual texture element that renders the currently selected photo.
	/// </summary>
	public UITexture photo;

	/// <summary>
	/// The transform that is animated over the course of transition animations.
	/// </summary>
	public Transform photoPivot;

	/// <summary>
	/// Touch interactions with the main photo (for rotating and zooming).
	/// </summary>
	public GUITouchInteraction photoTouchInteraction;

	/// <summary>
	/// The button of the current main photo.
	/// </summary>
	public GUIButton photoButton;

	/// <summary>
	/// Hover behaviour for the main photo (label/object rotating back and forth).
	/// </summary>
	public HoverRotate photoHover;

	/// <summary>
	/// Node indicating local position, scale etc. that the photo 'begins' each
	/// transition to the next photo from.
	/// </summary>
	public Transform photoEnterNode;

	/// <summary>
	/// Node indicating local position, scale etc. that the photo sits at when in idle
	/// state (i.e. not transitioning between photos).
	/// </summary>
	public Transform photoShowNode;

	/// <summary>
	/// Node indicating local position, scale etc. that the photo 'ends' each transition
	/// to the next photo at.
	/// </summary>
	public Transform photoExitNode;

	/// <summary>
	/// Node indicating local position, scale etc. that the exiting photo 'ends' at if it's
	/// exiting because the player navigated to the previous photo.
	/// </summary>
	public Transform photoLeftNode;

	/// <summary>
	/// Node indicating local position, scale etc. that the exiting photo 'ends' at if it's
	/// exiting because the player navigated to the next photo.
	/// </summary>
	public Transform photoRightNode;

	/// <summary>
	/// Sprite that appears on the left of the photo, to show the photo cannot be navigated
	/// any further to the left.
	/// </summary>
	public UISprite photoBookendLeft;
	
	/// <summary>
	/// Sprite that appears on the right of the photo, to show the photo cannot be navigated
	/// any further to the right.
	/// </summary>
	public UISprite photoBookendRight;

	/// <summary>
	/// Visible transitions that are hidden when the photo is minimized.
	/// </summary>
	public GUITransition[] maximisedPhotoHideTransitions;

	/// <summary>
	/// Visible transitions that are shown when the photo is minimized.
	/// </summary>
	public GUITransition[] maximisedPhotoShowTransitions;

	/// <summary>
	/// Magnitude that the photo becomes zoomed in whe maximized compared to
	/// the default scale (i.e. when the photo is minimized).
	/// </summary>
	public float photoMaximiseZoom = 1.5f;

	/// <summary>
	/// Magnitude that the photo becomes zoomed in when minimized compared to
	/// the default scale.
	/// </summary>
	public float photoMinimiseZoom = 1.0f;

	//
	// Photo Change Parameters
	//
	/// <summary>
	/// Minimum horizontal distance the player needs to drag the photo before switching to the
	/// appropriate adjacent photo on release.
	/// </summary>
	public float photoChangeDistance = 600.0f;

	/// <summary>
	/// Minimum horizontal speed on release based on movement while dragging when the photo
	/// switches to the appropriate adjacent photo.
	/// </summary>
	public float photoChangeSpeed = 2000.0f;

	/// <summary>
	/// Zoom magnitude that forces the photo to maximise when the touch input is released.
	/// </summary>
	public float photoMaximiseZoomThreshold = 1.25f;

	/// <summary>
	/// Zoom magnitude that forces the photo to minimise when the touch input is released.
	/// </summary>
	public float photoMinimiseZoomThreshold = 1.1f;

	/// <summary>
	/// Duration of the photo show transition.
	/// </summary>
	public float photoShowTransitionDuration = 0.5f;

	/// <summary>
	/// Duration of the photo hide transition.
	/// </summary>
	public float photoHideTransitionDuration = 0.5f;

	/// <summary>
	/// Duration of the photo maximise transition.
	/// </summary>
	public float photoMaximiseTransitionDuration = 0.5f;

	/// <summary>
	/// Duration of the photo minimise transition.
	/// </summary>
	public float photoMinimiseTransitionDuration = 0.35f;

	//
	// Swipe Buttons
	//
	[Header("Swipe buttons (disabled")]
	/// <summary>
	/// How far the player has to drag horizontal for a swipe to activate.
	/// </summary>
	public float photoShareDeleteDistance = 200;

	/// <summary>
	/// How much from the left/right edge of the screen we restrict the swipe to go.
	/// </summary>
	public float photoShareDeleteScreenEdgeBuffer = 0.1f;

	/// <summary>
	/// How fast the player has to drag horizontal for a swipe to activate.
	/// </summary>
	public float photoShareDeleteSpeed = 2000;

	//
	// Buttons and navigation
	//
	[Header("Buttons")]
	/// <summary>
	/// Button for sharing the current photo.
	/// </summary>
	public GUIButton shareButton;

	/// <summary>
	/// Buttom for deleting the current photo.
	/// </summary>
	public GUIButton deleteButton;

	//
	// Share Pieces
	//
	[Header("Share")]
	/// <summary>
	/// Popup telling the player that they can share a photo of friends.
	/// </summary>
	public GUITransition sharingPopup;
	
	//
	// Delete Pieces
	//
	[Header("Delete")]
	/// <summary>
	/// Popup telling the player to confirm they want to delete the current photo.
	/// </summary>
	public GUITransition deletePopup;

	/// <summary>
	/// Button on the hub photos confirm delete screen.
	/// </summary>
	public GUIButton deleteConfirmButton;

	//
	// Audio
	//
	[Header("Audio")]
	/// <summary>
	/// Settings for audio sources used by this menu screen.
	/// </summary>
	public AudioSourceSettings audioSourceSettings;

	/// <summary>
	/// Sound played when a photo is hidden.
	/// </summary>
	public Sound[] hidePhotoSounds;
	
	/// <summary>
	/// Sound played when a photo is shown.
	/// </summary>
	public Sound[] showPhotoSounds;

	/// <summary>
	/// Sound played when the player zooms and stretches the screenshot.
	/// </summary>
	public Sound[] zoomStretchSounds;

	/// <summary>
	/// Zoom threshold that must be reached before the screenshot stretch sound is played.
	/// </summary>
	public float zoomStretchThreshold = 3.5f;

	//
	// Camera
	//
	[Header("Camera")]
	/// <summary>
	/// Settings for how the camera is moved on this screen.
	/// </summary>
	public CameraTargetSettings cameraTargetSettings;
	
	/// <summary>
	/// The type of easing used when moving the targeting camera.
	/// </summary>
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;

	/// <summary>
	/// The duration of the targeting camera transition.
	/// </summary>
	public float cameraEaseDuration = 0.5f;

	//
	// Other Members
	//
	private float m_transitionDuration;
	private float m_prevScrollPanelX;
	private Transform m_nextEnterNode;
	private int m_previousIndex = -1;
	private int m_selectedIndex = -1;
	
	private enum State
	{
		None,
		Initialising,
		NoPhotos,
		LoadingPhoto,
		ShowingPhoto,
		IdlePhoto,
		Sharing,
		FinishSharing,
		MaximisingPhoto,
		MinimisingPhoto,
		HidingPhoto
	}

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	private bool m_isMaximised;

	private float m_previousZoom;
	private AudioSource m_audio;
	
	/// <summary>
	/// Checks if we need to update the camera target for this screen, and if so appropriately sets it to ease to its new location.
	/// </summary>
	/// <returns><c>true</c> if the camera target needed updating and was updated, <c>false</c> otherwise.</returns>
	/// <param name="deltaTime">Delta time.</param>
	/// <param name="elapsedTime">Elapsed time.</param>
	/// <param name="initialTarget">Initial target.</param>
	/// <param name="currentTarget">Current camera target.</param>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// If we're viewing the game over screen, don't update the camera
		if (GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_GameOver>()))
		{
			// Returning false leaves the camera to the other screen and stops this screen from
			// overriding it.
			return false;
		}

		// If the hub screen isn't in the stack, don't update the camera
		if (!GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_Hub>()))
		{
			return false;
		}

		// copy the targetSettings and modify the position
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		
		// ease to the new target settings
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));

		return true;
	}

	private void SelectPhoto(int index, Transform enterNode)
	{
		// If we're already selecting this photo, don't do anything
		if (index == m_selectedIndex)
		{
			return;
		}

		// Deselect the old photo
		if (m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex).IsSelected = false;
		}

		if (index >= 0 && index < photoList.ElementCount)
		{
			// Select the new photo. Assumes thumbnails are evenly spaced along one of the axes.
			GUIElement_HubPhotoThumbnail selectedThumbnail = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(index);

			selectedThumbnail.IsSelected = true;
			selectedThumbnail.IsNew = false;

			// Track that the player has now seen this screenshot
			Singleton<ScreenshotManager>.Instance.AddScreenshotViewCount(selectedThumbnail.ScreenshotId);

			// Update the scroll view position to bring the thumbnail into focus
			if (!selectedThumbnail.gameObject.activeSelf)
			{
				scrollView.ResetPosition();
				
				// An inactive thumbnail lies outside the visibility range, so the view jumps
				// straight to it instead of scrolling there with momentum.
				scrollView.MoveAbsolute
				(
					new Vector3
					(
						-selectedThumbnail.transform.TransformPoint(photoThumbnailVisibleHalfWidth * 0.5f, 0.0f, 0.0f).x,
						0.0f
					)
				);

				scrollView.RestrictWithinBounds(true);
			}
			else
			{
				Vector3 viewportPt = UICamera.mainCamera.WorldToViewportPoint(selectedThumbnail.transform.TransformPoint(new Vector3(photoThumbnailVisibleHalfWidth, 0.0f)));
				// Viewport x above 1 means the thumbnail's right edge is off screen to the right,
				// so the list is nudged left; the branch below handles the left edge.
				if (viewportPt.x > 1.0f)
				{
					scrollView.currentMomentum = new Vector3(-photoListOffscreenMomentum, 0.0f);
				}
				else
				{
					viewportPt = UICamera.mainCamera.WorldToViewportPoint(selectedThumbnail.transform.TransformPoint(new Vector3(-photoThumbnailVisibleHalfWidth, 0.0f)));
					if (viewportPt.x < 0.0f)
					{
						scrollView.currentMomentum = new Vector3(photoListOffscreenMomentum, 0.0f);
					}
				}
			}

			// Stored before the state switch because ShowPhoto, which may run frames later after
			// loading, reads it as the start point of the show tween.
			m_nextEnterNode = enterNode;

			switch (m_state.State)
			{
				case State.None:
				case State.Initialising:
				{
					m_selectedIndex = index;
					LoadPhoto();
					break;
				}
				case State.LoadingPhoto:
				{
					// The previous photo is still loading, so it is unloaded before the new load
					// starts, or its texture request would stay loaded on the shared photo
					// texture.
					GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
					Singleton<ScreenshotManager>.Instance.UnloadImage(photo, element.ScreenshotId);
					m_selectedIndex = index;
					LoadPhoto();
					break;
				}
				case State.ShowingPhoto:
				case State.IdlePhoto:
				{
					// Order matters: HidePhoto resets m_selectedIndex to -1, so the new index is
					// stored afterwards, and OnHidePhotoComplete then loads it. The exit side is
					// picked from the old index, so moving to a higher index exits towards
					// photoLeftNode.
					HidePhoto((index > m_selectedIndex) ? photoLeftNode : photoRightNode);
					m_selectedIndex = index;
					break;
				}
				case State.HidingPhoto:
				{
					// A hide is already running; only the target changes, and OnHidePhotoComplete
					// loads whichever index is selected when the tween ends. Repeated swipes
					// during a hide therefore load only the last one.
					m_selectedIndex = index;
					break;
				}
			}
		}
		else
		{
			// Closing screen - hide current photo
			HidePhoto(photoExitNode);
			m_selectedIndex = index;
		}
	}

	private void LoadPhoto()
	{
		m_state.SetState(State.LoadingPhoto);
		
		GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
		Singleton<ScreenshotManager>.Instance.LoadImage(photo, element.ScreenshotId);

		// Update index label in corner
		indexLabel.text = (photoList.ElementCount - m_selectedIndex).ToString();

		photoHover.enabled = false;
		photoHover.transform.localPosition = Vector3.zero;
		photoHover.transform.localRotation = Quaternion.identity;

		// Move the photo out to the correct starting position
		photoPivot.position = photoEnterNode.position;
		// Any running show or hide tween would otherwise keep moving the pivot away from the enter
		// node.
		Go.killAllTweensWithTarget(photoPivot);
		
		// Reset any touch input
		photoTouchInteraction.Reset();
		photoTouchInteraction.IsPressed = false;
	}

	private void ShowPhoto()
	{
		m_state.SetState(State.ShowingPhoto);

		// Reset drag to 0 so the photo is positioned at the very back / bottom
		photoTouchInteraction.Reset();
		
		// Move the photo in to the correct position
		Go.killAllTweensWithTarget(photoPivot);
		// Overrides the enter-node position set in LoadPhoto with the direction-specific node
		// chosen in SelectPhoto.
		photoPivot.position = m_nextEnterNode.position;
		photoPivot.localScale = m_nextEnterNode.localScale;
		
		// Drag was just reset, so the target is the show node plus the drag defaults (DragY is
		// nonzero while maximised).
		Go.to(photoPivot, photoShowTransitionDuration, new GoTweenConfig()
				.localPosition(photoShowNode.localPosition +  new Vector3(photoTouchInteraction.DragX, photoTouchInteraction.DragY), false)
				.scale(photoShowNode.localScale, false)
				.setEaseType(GoEaseType.QuadOut)
				.onComplete(OnShowPhotoComplete));

		// Play the show photo sound
		if (showPhotoSounds.Length > 0)
		{
			m_audio.PlayOneShot(showPhotoSounds[Random.Range(0, showPhotoSounds.Length)].clip);
		}
	}

	private void OnShowPhotoComplete(AbstractGoTween tween)
	{
		m_state.SetState(State.IdlePhoto);
		photoHover.enabled = true;
	}

	private void HidePhoto(Transform exitNode, bool instant = false)
	{
		m_state.SetState(State.HidingPhoto);

		// Also hide the delete popup in case the player swipes during the confirmation
		deletePopup.Hide();
		deleteButton.IsSelected = false;
		
		// m_previousIndex keeps the outgoing photo so OnHidePhotoComplete can unload it; setting
		// m_selectedIndex to -1 first means a second hide before the state switches finds no valid
		// selection. Callers that pass a new index must assign m_selectedIndex after this call, or
		// it is overwritten here.
		m_previousIndex = m_selectedIndex;	// Past the bounds of the screenshot list so we don't accidentally try to call hide twice before state switches
		m_selectedIndex = -1;

		// Move the photo out to the correct exit position
		Go.killAllTweensWithTarget(photoPivot);

		if (!instant)
		{
			Go.to(photoPivot, photoHideTransitionDuration, new GoTweenConfig()
					.position(exitNode.position, false)
					.scale(exitNode.localScale, false)
					.setEaseType(GoEaseType.QuadOut)
					.onComplete(OnHidePhotoComplete));

			// Play the hide photo sound
			if (hidePhotoSounds.Length > 0)
			{
				m_audio.PlayOneShot(hidePhotoSounds[Random.Range(0, hidePhotoSounds.Length)].clip);
			}
		}
		else
		{
			photoPivot.position = exitNode.position;
			// No tween runs on the instant path, so the completion handler is called directly with
			// a null tween; it must not use its argument.
			OnHidePhotoComplete(null);
		}
	}
	
	private void OnHidePhotoComplete(AbstractGoTween tween)
	{
		// Hide the previous photo
		if (m_previousIndex >= 0 && m_previousIndex < photoList.ElementCount)
		{
			GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_previousIndex);
			Singleton<ScreenshotManager>.Instance.UnloadImage(photo, element.ScreenshotId);
		}
		
		// Show the new photo
		if (m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			LoadPhoto();
		}
	}
	
	private void OnScreenshotThumbnailClicked(GUIButton button)
	{
		int selectedIndex = photoList.FindElementIndex<GUIElement_HubPhotoThumbnail>((s) => s.button == button);
		
		// The first selection enters from photoEnterNode; later ones enter from the side matching
		// the direction of travel.
		Transform nextEnterNode = (m_selectedIndex == -1) ? photoEnterNode : ((selectedIndex > m_selectedIndex) ? photoRightNode : photoLeftNode);
		SelectPhoto(selectedIndex, nextEnterNode);
	}

	private void PerformSharing()
	{
		GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(m_selectedIndex);
		Singleton<ScreenshotManager>.Instance.ShareScreenshot(element.ScreenshotId);
		m_state.SetState(State.FinishSharing);
	}

	private void UpdateThumbnailVisibility()
	{
		float clipOffsetX = scrollPanel.clipOffset.x;
		// The range is widened by the padding on both sides, and on the left also by the half
		// width, so thumbnails activate before they scroll into view. E.g. clip offset 0, width
		// 1000: thumbnails with local x from -320 to 1200 are active.
		float min = clipOffsetX - (photoThumbnailVisibleHalfWidth + photoThumbnailVisibilityPadding);
		float max = clipOffsetX + scrollPanel.width + photoThumbnailVisibilityPadding;
		for (int i = 0; i < photoList.ElementCount; i++)
		{
			GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(i);
			element.gameObject.SetActive
			(
				(element.transform.localPosition.x >= min) &&
				(element.transform.localPosition.x <= max)
			);
		}
	}

	private void OnPhotoCountChanged()
	{
		bool hasPhotos = photoList.ElementCount > 0;

		photoPivot.gameObject.SetActive(hasPhotos);

		noPhotos.SetVisible(!hasPhotos);
		
		if (!hasPhotos)
		{
			GUITransitionUtils.HideAll(transitions);
			shareButtonTransition.Hide();
		}
	}

	private void OnPhotoClicked(GUIButton button)
	{
		// Touch and mouse maximise by pinch zoom in the IdlePhoto state; only controller clicks
		// toggle here.
		if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
		{
			return;
		}

		if (m_isMaximised)
		{
			MinimisePhoto();
			// The zoom is set straight to the target value so the IdlePhoto thresholds do not
			// toggle the state straight back on the next update.
			photoTouchInteraction.zoom.Reset(photoMinimiseZoom);
		}
		else
		{
			MaximisePhoto();
			photoTouchInteraction.zoom.Reset(photoMaximiseZoom);
		}
	}
	
	private bool OnPhotoNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (navigationDir == GUINavigationDir.Left)
		{
			if (!m_isMaximised)
			{
				// While minimised, left and right move focus to the delete and share buttons; only
				// a maximised photo pages between photos.
				UICamera.selectedObject = deleteButton.gameObject;
			}
			else if (m_selectedIndex > 0)
			{
				SelectPhoto(m_selectedIndex - 1, photoLeftNode);
			}

			return true;
		}
		else if (navigationDir == GUINavigationDir.Right)
		{
			if (!m_isMaximised)
			{
				UICamera.selectedObject = shareButton.gameObject;
			}
			else if (m_selectedIndex < photoList.ElementCount - 1)
			{
				SelectPhoto(m_selectedIndex + 1, photoRightNode);
			}

			return true;
		}
		else if (navigationDir == GUINavigationDir.Down && m_isMaximised)
		{
			// Down is consumed while maximised so focus cannot leave the photo for the hidden
			// thumbnail strip.
			return true;
		}
		
		return false;
	}

	private void OnShareClicked(GUIButton button)
	{
		if (!ScreenshotManager.IsSharingAvailable())
		{
			return;
		}

		sharingPopup.Show();
		UICamera.selectedObject = sharingPopup.gameObject;
		m_state.SetState(State.Sharing);

		AnalyticsManager.SendEvent("photo_share_clicked");
	}
	
	private void OnDeleteClicked(GUIButton button)
	{
		// The delete button toggles; its selected state decides whether the confirm popup is shown
		// or hidden.
		deletePopup.SetVisible(button.IsSelected);
		if (button.IsSelected)
		{
			UICamera.selectedObject = deleteConfirmButton.gameObject;
		}
	}

	private void OnDeleteConfirmClicked(GUIButton button)
	{
		if (m_selectedIndex >= 0 && m_selectedIndex < photoList.ElementCount)
		{
			// Move screenshot out of the way instantly and delete the screenshot
			int index = m_selectedIndex;
			// The index is captured first because HidePhoto sets m_selectedIndex to -1. The hide
			// is instant so the element can be removed straight away.
			HidePhoto(photoExitNode, true);
			
			GUIElement_HubPhotoThumbnail element = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(index);
			Singleton<ScreenshotManager>.Instance.DeleteImage(element.ScreenshotId);

			photoList.RemoveElementAt(index);
			photoList.UpdateElementPositions();

			// Deal with the next screenshot
			int nextIndex = Mathf.Min(index, photoList.ElementCount - 1);
			if (nextIndex >= 0)
			{
				SelectPhoto(nextIndex, nextIndex >= index ? photoRightNode : photoLeftNode);
				// SelectPhoto from the HidingPhoto state only stores the index, and the instant
				// hide has already completed, so the load has to be started here.
				LoadPhoto();
				UICamera.selectedObject = photoButton.gameObject;
			}

			OnPhotoCountChanged();
			UpdateThumbnailVisibility();
			
			AnalyticsManager.SendEvent("photo_deleted");
		}

		deletePopup.Hide();
		deleteButton.IsSelected = false;

		scrollView.InvalidateBounds();
		scrollView.RestrictWithinBounds(false);
	}

	private bool OnDeleteConfirmNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		if (navigationDir == GUINavigationDir.Left)
		{
			deletePopup.Hide();
			deleteButton.IsSelected = false;
			UICamera.selectedObject = deleteButton.gameObject;
		}
		else
		{
			deletePopup.Hide();
			deleteButton.IsSelected = false;
			UICamera.selectedObject = photoButton.gameObject;
		}
		
		return true;
	}

	private void MaximisePhoto()
	{
		m_isMaximised = true;
		// Offsets the drag default by the show node's y so the maximised photo centres vertically;
		// zoom stays where the player leaves it.
		photoTouchInteraction.DragY.defaultValue = -photoShowNode.localPosition.y;
		photoTouchInteraction.zoom.defaultValue = photoMaximiseZoom;
		photoTouchInteraction.zoom.returnToDefault = false;

		photoHover.MagnitudeScale = 0.25f;
		
		GUITransitionUtils.HideAll(maximisedPhotoHideTransitions);
		GUITransitionUtils.ShowAll(maximisedPhotoShowTransitions);

		shareButtonTransition.Hide();

		GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
	}

	private void MinimisePhoto()
	{
		m_isMaximised = false;
		photoTouchInteraction.DragY.defaultValue = 0.0f;
		photoTouchInteraction.zoom.defaultValue = photoMinimiseZoom;
		photoTouchInteraction.zoom.returnToDefault = true;

		photoHover.MagnitudeScale = 1.0f;

		GUITransitionUtils.ShowAll(maximisedPhotoHideTransitions);
		GUITransitionUtils.HideAll(maximisedPhotoShowTransitions);

		if (ScreenshotManager.IsSharingAvailable())
		{
			shareButtonTransition.Show();
		}
		
		GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();
	}

	//
	// Monobehaviour and GUIScreen Lifecycle Methods
	//
	public override void OnOpening()
	{
		base.OnOpening();

		// Set the title of the hub title piece
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(titleText);

		// Ensure the time of the hub menu is 0, meaning it never moves
		TimeSpelraTixager.SetTimeScale("gui_photos", 0.0f);

		// We don't need to use the state machine for opening - but we do for closing - so do it this way at the start
		photoPivot.position = photoEnterNode.position;
		// Resetting to None lets the first SelectPhoto load directly instead of waiting on a hide.
		m_state.SetState(State.None);

		// Clear any existing screenshot entries (just in case teardown never happened for any reason)
		photoList.ClearElements();
	}
	
	public override void OnOpened()
	{
		base.OnOpened();

		AnalyticsManager.SendEvent("open_photos");

		// Load screenshot entries, then reverse them so the most recent comes first
		foreach (ScreenshotManager.Screenshot screenshot in Singleton<ScreenshotManager>.Instance.Screenshots)
		{
			GUIElement_HubPhotoThumbnail element = photoList.AddElement<GUIElement_HubPhotoThumbnail>();
			element.ScreenshotId = screenshot.screenshotId;
			element.IsSelected = false;
			element.IsNew = (screenshot.viewCount == 0);
			element.button.Clicked = OnScreenshotThumbnailClicked;
			element.button.navigation.up = photoButton.gameObject;

			// Disable by default (updating the scroll view should sort this automatically)
			element.gameObject.SetActive(false);
		}
		
		// Screenshots are added oldest first; reversing puts the most recent at index 0.
		photoList.ReverseElements();
		photoList.UpdateElementPositions();
		
		scrollView.InvalidateBounds();
		scrollView.ResetPosition();
		scrollView.RestrictWithinBounds(true);

		// Setup everything
		m_prevScrollPanelX = scrollPanel.clipOffset.x;

		OnPhotoCountChanged();
		UpdateThumbnailVisibility();

		m_selectedIndex = -1;
		// Seeds the previous zoom so the stretch sound is not triggered by a jump on the first
		// update.
		m_previousZoom = photoTouchInteraction.zoom;

		m_state.SetState(State.Initialising);
	}
	
	public override void OnClosing()
	{
		base.OnClosing();

		// Toggle the time of the hub menu, meaning it can now move
		TimeSpelraTixager.SetTimeScale("gui_photos", 1.0f);

		// Stops a stretch sound that is still playing when the screen closes.
		m_audio.Stop();

		// Reset the photo touch interaction and hover to their minimised defaults
		photoTouchInteraction.DragY.defaultValue = 0.0f;
		// These defaults persist on the shared interaction, so they are reset even if the screen
		// closes while maximised.
		photoTouchInteraction.zoom.defaultValue = photoMinimiseZoom;
		photoTouchInteraction.zoom.returnToDefault = true;

		photoHover.MagnitudeScale = 1.0f;

		// Mark all screenshots as viewed so the new tags don't show the next time the screen is opened
		Singleton<ScreenshotManager>.Instance.MarkAllScreenshotsViewed();
	}

	public override void OnClosed()
	{
		base.OnClosed();

		// Clear all screenshot entries
		photoList.ClearElements();
	}
	
	public override bool OnBack()
	{
		if (m_isMaximised)
		{
			MinimisePhoto();
			photoTouchInteraction.zoom.Reset(photoMinimiseZoom);
			UICamera.selectedObject = photoButton.gameObject;
		}
		else
		{
			// Leaving is blocked while the share popup is up; back presses are still consumed by
			// returning true.
			if (!sharingPopup.IsShowing)
			{
				HidePhoto(photoExitNode);

				// Hide any screenshot elements first to stop them from rendering over the transition
				noPhotos.Hide();
				
				GUIScreenManager.PopScreen();
			}
		}

		return true;
	}
	
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.None:
			{
				// Nothing to do
				break;
			}
			case State.Initialising:
			{
				// Wait one frame for all the elements to be updated and generated
				if (stateRealTime > 0.0f)
				{
					GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();

					// Show the first screenshot if there are any - already switches to show the loading of the photo state, so nothing else to do
					if (photoList.ElementCount > 0)
					{
						GUITransitionUtils.ShowAll(transitions);

						if (ScreenshotManager.IsSharingAvailable())
						{
							shareButtonTransition.Show();
						}

						SelectPhoto(0, photoEnterNode);

						UICamera.selectedObject = photoList.GetElementAt<GUIElement_HubPhotoThumbnail>(0).button.gameObject;

						scrollView.InvalidateBounds();
						scrollView.ResetPosition();
						scrollView.RestrictWithinBounds(true);
						scrollView.currentMomentum = Vector3.zero;
					}
					else
					{
						// With no photos the state goes to IdlePhoto so setup does not repeat;
						// OnPhotoCountChanged has already hidden the photo pivot.
						m_state.SetState(State.IdlePhoto);
					}
				}
				break;
			}
			case State.LoadingPhoto:
			{
				// Wait until the photo is loaded before showing it
				if (photo.mainTexture)
				{
					ShowPhoto();
				}
				break;
			}
			case State.ShowingPhoto:
			{
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;
				break;
			}
			case State.IdlePhoto:
			{
				photoPivot.transform.localPosition = photoShowNode.localPosition + new Vector3(photoTouchInteraction.DragX, photoTouchInteraction.DragY);
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;

				bool photoBookendLeftVisible = false;
				bool photoBookendRightVisible = false;
				
				// A drag past the change distance pages at once; a fast release below the
				// threshold also pages. A negative drag moves to a higher index.
				if ((photoTouchInteraction.DragX < -photoChangeDistance) ||
					(!photoTouchInteraction.IsPressed && photoTouchInteraction.DragX.Speed < -photoChangeSpeed))
				{
					// Moving up/left
					if (m_selectedIndex < photoList.ElementCount - 1)
					{
						SelectPhoto(m_selectedIndex + 1, photoRightNode);
					}
					else
					{
						// Last screenshot - show bookend
						photoBookendRightVisible = true;
						// Alpha rises from 0 at the change distance to photoBookendAlphaMax at the
						// drag limit. E.g. distance 600, limit -1200, drag -900:
						// (900-600)/(1200-600)*0.75 = 0.375.
						photoBookendRight.alpha = (-photoTouchInteraction.DragX - photoChangeDistance) / (-photoTouchInteraction.DragX.limit.min - photoChangeDistance) * photoBookendAlphaMax;
					}
				}
				else if ((photoTouchInteraction.DragX > photoChangeDistance) ||
						 (!photoTouchInteraction.IsPressed && photoTouchInteraction.DragX.Speed > photoChangeSpeed))
				{
					// Moving down/right
					if (m_selectedIndex > 0)
					{
						SelectPhoto(m_selectedIndex - 1, photoLeftNode);
					}
					else
					{
						// First screenshot - show bookend
						photoBookendLeftVisible = true;
						photoBookendLeft.alpha = (photoTouchInteraction.DragX - photoChangeDistance) / (photoTouchInteraction.DragX.limit.max - photoChangeDistance) * photoBookendAlphaMax;
					}
				}
				else if (!m_isMaximised && photoTouchInteraction.zoom >= photoMaximiseZoomThreshold)
				{
					MaximisePhoto();
				}
				else if (m_isMaximised && photoTouchInteraction.zoom <= photoMinimiseZoomThreshold)
				{
					MinimisePhoto();
				}
				else
				{
					photoHover.enabled = !photoTouchInteraction.IsPressed;
				}

				// Play a stretching sound as the player zooms in
				if ((photoTouchInteraction.zoom >= zoomStretchThreshold) && (photoTouchInteraction.zoom > m_previousZoom) && (!m_audio.isPlaying))
				{
					m_audio.clip = zoomStretchSounds[Random.Range(0, zoomStretchSounds.Length)].clip;
					m_audio.loop = false;
					m_audio.Play();
				}
				m_previousZoom = photoTouchInteraction.zoom;

				photoBookendLeft.enabled = photoBookendLeftVisible;
				photoBookendRight.enabled = photoBookendRightVisible;
				break;
			}
			case State.Sharing:
			{
				photoPivot.transform.localPosition = photoShowNode.localPosition + new Vector3(photoTouchInteraction.DragX, photoTouchInteraction.DragY);
				photoPivot.transform.localScale = photoShowNode.localScale * photoTouchInteraction.zoom;

				// Sharing waits for the popup's show animation to finish before calling the share,
				// then holds for one second in FinishSharing.
				if (stateRealTime > sharingPopup.showDuration)
				{
					PerformSharing();
				}
				break;
			}
			case State.FinishSharing:
			{
				// Sharing finished, so hide the popup again
				if (stateRealTime >= 1.0f)
				{
					sharingPopup.Hide();
					m_state.SetState(State.IdlePhoto);
					UICamera.selectedObject = photoButton.gameObject;
				}
				break;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_audio = audioSourceSettings.CreateSource(gameObject);
		
		m_state.StateUpdated += OnStateUpdated;

		photoButton.Clicked += OnPhotoClicked;
		photoButton.CustomNavigate += OnPhotoNavigate;

		shareButton.Clicked += OnShareClicked;

		deleteButton.Clicked += OnDeleteClicked;
		deleteConfirmButton.Clicked += OnDeleteConfirmClicked;
		deleteConfirmButton.CustomNavigate += OnDeleteConfirmNavigate;
	}

	public override void OnUpdate()
	{
		m_state.UpdateState();

		// Update visibility of any thumbnails
		if (scrollView.isDragging || scrollPanel.clipOffset.x != m_prevScrollPanelX)
		{
			UpdateThumbnailVisibility();
			m_prevScrollPanelX = scrollPanel.clipOffset.x;
		}
	}
}
