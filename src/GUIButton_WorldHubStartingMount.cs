using UnityEngine;

public class GUIButton_WorldHubStartingMount : GUIButton
{
	[Header("World hub starting mount")]
	public ModelRenderer signModel;
	public float punchDuration = 0.5f;
	public float punchScale = 1.25f;

	MissionStartingMount	m_mountConfig;
	Bundle[]                m_signBundles;

	/// <summary>
	/// Moves to the next mount, plays its select voice line, then reloads the sign.
	/// </summary>
	public override void DoClick()
	{
		Mission.Instance.SelectNextStartingMount();
		Mission.Instance.GetCurrentStartingMountConfig().SendVOEvent2D(VOEvent.Select);
		UpdateSign();
	}

	/// <summary>
	/// Swaps the sign's bundle references to the current mount and hides the model until those
	/// bundles load.
	/// </summary>
	void UpdateSign()
	{
		// References are keyed by this object's name and changed inside one scope.
		BundleManager.Instance.BeginReferenceScope(name);

		if(m_signBundles != null)
		{
			// The old mount's bundles are released before the new ones are referenced.
			BundleManager.Instance.RemoveReference(m_signBundles, name);
		}

		m_mountConfig = Mission.Instance.GetCurrentStartingMountConfig();

		signModel.model = m_mountConfig.signModel;
		m_signBundles = m_mountConfig.signBundles;

		BundleManager.Instance.AddReference(m_signBundles, name);

		BundleManager.Instance.EndReferenceScope(name);

		// Update shows it again once IsLoaded reports the bundles ready.
		signModel.gameObject.SetActive(false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		signModel.gameObject.SetActive(false);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if(m_signBundles != null)
		{
			// Frees the bundles when disabled; the extra flag is passed only here. Nulling them
			// makes Update rebuild the sign on return.
			BundleManager.Instance.RemoveReference(m_signBundles, name, true);
			m_signBundles = null;
		}

		m_mountConfig = null;
	}

	void Update()
	{
		if (Mission.Instance == null)
		{
			return;
		}

		// Reference comparison, so any config change, including to null, rebuilds the sign.
		if(Mission.Instance.GetCurrentStartingMountConfig() != m_mountConfig)
		{
			UpdateSign();
		}
		else if(m_mountConfig != null && signModel.gameObject.activeSelf == false && BundleManager.Instance.IsLoaded(m_signBundles))
		{
			// Mount is loaded, show it & animate it
			signModel.gameObject.SetActive(true);
			// Resets the scale and stops older tweens so a repeated punch starts from 1.
			transform.localScale = Vector3.one;
			Go.killAllTweensWithTarget(transform);
			Go.to(transform, punchDuration, new GoTweenConfig().scale(punchScale, false).setEaseType(GoEaseType.Punch));
		}
	}
}
