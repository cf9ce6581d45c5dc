// Stand-in for NGUI (the UI toolkit): the base of sprites and textures.
using UnityEngine;

/// <summary>
/// A widget drawing an image, with fill and flip settings.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both
	}

	[SerializeField] protected Flip m_flip = Flip.Nothing;
	[SerializeField] protected float m_fillAmount = 1f;

	public Flip flip
	{
		get { return m_flip; }
		set { m_flip = value; }
	}

	/// <summary>
	/// Share of the image drawn, 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}
