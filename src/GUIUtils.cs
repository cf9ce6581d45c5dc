using UnityEngine;
using I2.Loc;

/// <summary>
/// GUI helpers: localised text through I2 Localization, and NGUI placement of instances and of
/// world positions.
/// </summary>
public static class GUIUtils
{
	/// <summary>
	/// Dots per inch of the screen; 160 (a typical phone) when the device does not report it.
	/// </summary>
	public static float ScreenDPI
	{
		get { return Screen.dpi > 0f ? Screen.dpi : 160f; }
	}

	/// <summary>
	/// The translation of term in the current language, with args put into its {0}, {1}...
	/// places. Text that is not a term (a player's name, say) comes back as it is.
	/// </summary>
	public static string GetTermTranslation(string term, params object[] args)
	{
		string translation = string.IsNullOrEmpty(term) ? term : LocalizationManager.GetTermTranslation(term);
		if (string.IsNullOrEmpty(translation))
		{
			translation = term;
		}
		if (args != null && args.Length > 0 && translation != null)
		{
			translation = string.Format(translation, args);
		}
		return translation;
	}

	/// <summary>
	/// Sets the label to the translation of term (see GetTermTranslation).
	/// </summary>
	public static void SetTerm(UILabel label, string term, params object[] args)
	{
		label.text = GetTermTranslation(term, args);
	}

	/// <summary>
	/// Instantiates a prefab under a widget (see TransformUtils.Instantiate). Render queue setters
	/// in the instance that have no widget of their own follow this one, so effects draw beside it.
	/// </summary>
	public static T Instantiate<T>(T prefab, UIWidget parent, bool resetTransform = true, bool setLayer = false) where T : Object
	{
		T instance = TransformUtils.Instantiate(prefab, parent.transform, resetTransform, setLayer);

		GameObject gameObject = instance as GameObject;
		if (!gameObject)
		{
			gameObject = ((Component)(Object)instance).gameObject;
		}
		foreach (SetUIRenderQueue renderQueue in gameObject.GetComponentsInChildren<SetUIRenderQueue>(true))
		{
			if (renderQueue.m_target == null)
			{
				renderQueue.m_target = parent;
			}
		}

		return instance;
	}

	/// <summary>
	/// Where a point of the game world shows on screen, in the local space of a GUI transform:
	/// projected through the main camera, then back through the GUI camera that draws space.
	/// </summary>
	public static Vector3 WorldToLocalPosition(Vector3 worldPosition, Transform space)
	{
		Camera worldCamera = MainCamera.Instance.GetComponent<Camera>();
		Camera guiCamera = UICamera.FindCameraForLayer(space.gameObject.layer).cachedCamera;

		Vector3 screenPosition = worldCamera.WorldToScreenPoint(worldPosition);
		screenPosition.z = 0f;
		Vector3 localPosition = space.InverseTransformPoint(guiCamera.ScreenToWorldPoint(screenPosition));
		localPosition.z = 0f;
		return localPosition;
	}
}
