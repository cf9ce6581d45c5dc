using UnityEngine;

/// <summary>
/// A 3D model shown inside the NGUI hierarchy, with wrappers that send each call to every
/// ModelRenderer beneath it.
/// </summary>
public class GUIModel : MonoBehaviour {
	public GameObject[] effects;
	public float cameraDepthOffset = 100f;
	public Bounds localBounds;
	public Vector3 pivotOffset;

	public bool UseCameraDepthOffset { get; set; }

	private ModelRenderer[] m_modelRenderers;
	public ModelRenderer[] ModelRenderers {
		get {
			if (m_modelRenderers == null) {
				// Cached on first use and includes inactive children, so renderers added later are
				// not picked up.
				m_modelRenderers = GetComponentsInChildren<ModelRenderer>(true);
			}
			return m_modelRenderers;
		}
	}

	public void SetEffectsEnabled(bool value) {
		foreach (GameObject effectObject in effects) {
			effectObject.SetActive(value);
		}

		foreach (Hover hover in GetComponentsInChildren<Hover>()) {
			hover.enabled = value;
		}

		foreach (UVScroller uvScroller in GetComponentsInChildren<UVScroller>()) {
			uvScroller.enabled = value;
		}

		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			modelRenderer.SetDecorationsEnabled(value, ModelDecorationCategoryMask.Effects);
		}
	}

	public void SetBasicAnimationEnabled(bool value) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			if (!value) {
				modelRenderer.StopAnimating();
			} else {
				modelRenderer.ResumeAnimating();	
			}
		}
	}

	public void SetLookAtEnabled(bool value) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			modelRenderer.SetLookAtEnabled(value);
		}
	}

	public void SetBool(string parameter, bool value) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			modelRenderer.SetBool(parameter, value);
		}
	}

	public void SetInteger(string parameter, int value) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			modelRenderer.SetInteger(parameter, value);
		}
	}

	public void SendEvents(params ModelMesh.ModelEvent[] modelEvents) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			modelRenderer.SendEvents(modelEvents);
		}
	}

	public void SendVOEvent2D(VOEvent voEvent, bool ignoreChance = true) {
		foreach (ModelRenderer modelRenderer in ModelRenderers) {
			// The ignoreChance argument is not passed on; true is always sent.
			modelRenderer.SendVOEvent2D(voEvent, true);
		}
	}
	
	public Bounds CalculateBounds() {
		Bounds bounds = new Bounds(transform.position, Vector3.zero);
		// Unlike ModelRenderers, this looks again each time and skips inactive children; the
		// bounds start as an empty box at the model's own position.
		foreach (ModelRenderer modelRenderer in GetComponentsInChildren<ModelRenderer>()) {
			bounds.Encapsulate(modelRenderer.Bounds);
		}
		return bounds;
	}

	/// <summary>
	/// isInFront and pooled are not used; the copy is parented under the widget with unit scale and
	/// placed for the camera at once.
	/// </summary>
	public GUIModel Instantiate(UIWidget modelNode, bool isInFront = true, bool pooled = true) {
		GUIModel guiModel = GUIUtils.Instantiate(this, modelNode, true, false);
		guiModel.transform.localScale = Vector3.one;
		guiModel.AdjustPositionForCamera();
		return guiModel;
	}

	/// <summary>
	/// Placed again every frame so the depth offset follows the parent as it moves.
	/// </summary>
	private void LateUpdate() {
		AdjustPositionForCamera();
	}

	private void AdjustPositionForCamera() {
		if (UseCameraDepthOffset) {
			// Moves the model back by cameraDepthOffset in viewport space along the UI camera's
			// view, then clears world z, so the model keeps its spot on screen.
			Vector3 screenPos = UICamera.mainCamera.WorldToViewportPoint(transform.parent.position);
			screenPos.z -= cameraDepthOffset;
			Vector3 worldPos = UICamera.mainCamera.ViewportToWorldPoint(screenPos);
			worldPos.z = 0f;
			transform.localPosition = worldPos - transform.parent.position;
		}
	}
}
