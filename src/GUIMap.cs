using UnityEngine;

/// <summary>
/// Cross-fades the shared map material from the previous location texture (_MainTex) to the new one
/// (_OtherTex), driven by _Ratio from 0 to 1.
/// </summary>
public class GUIMap : MonoBehaviour {
	[System.Serializable]
	public class LocationConfig {
		public string name;
		public string labelNodeName;
		public string cameraNodeName;
		public string cameraZoomNodeName;
		public Texture mapTexture;
	}

	public LocationConfig[] locations;
	public GoEaseType mapTextureTransitionEaseType = GoEaseType.SineInOut;
	public float mapTextureTransitionDuration = 0.5f;
	public Material mapMaterial;

	private Texture m_lastMapTexture;
	private Texture m_currentMapTexture;
	private float m_transitionTimer;
	private float m_transitionDuration;

	/// <summary>
	/// Returns null without touching the material when no location has that name; choosing a
	/// location with the same texture keeps any running fade.
	/// </summary>
	public LocationConfig SetLocation(string locationName, bool snap) {
		LocationConfig location = ListUtils.Find(locations, delegate(LocationConfig l) {
			return l.name == locationName;
		});

		if (location == null) {
			return null;
		}

		if (location.mapTexture != m_currentMapTexture) {
			m_lastMapTexture = m_currentMapTexture;
			m_currentMapTexture = location.mapTexture;

			mapMaterial.SetTexture("_MainTex", m_lastMapTexture);
			mapMaterial.SetTexture("_OtherTex", m_currentMapTexture);

			// Snapping jumps straight to the new texture; a zero duration also stops Update from
			// easing.
			if (snap) {
				m_transitionDuration = 0f;
				mapMaterial.SetFloat("_Ratio", 1f);
			} else {
				mapMaterial.SetFloat("_Ratio", 0f);
				m_transitionTimer = 0f;
				m_transitionDuration = mapTextureTransitionDuration;
			}
		}

		return location;
	}

	private void Update() {
		if (m_transitionTimer < m_transitionDuration) {
			// Unscaled time keeps the fade running while the game is paused; clamping makes the
			// last step land exactly on ratio 1.
			m_transitionTimer = Mathf.Min(m_transitionDuration, m_transitionTimer + Time.unscaledDeltaTime);

			float ratio = MathUtils.Ease(0f, 1f, mapTextureTransitionEaseType, m_transitionTimer, m_transitionDuration);
			mapMaterial.SetFloat("_Ratio", ratio);
		}
	}

	private void Awake() {
		// Needs at least one location; starts showing the first texture with the ratio at 0.
		m_currentMapTexture = locations[0].mapTexture;
		mapMaterial.SetTexture("_MainTex", m_currentMapTexture);
		mapMaterial.SetFloat("_Ratio", 0f);
	}
}
