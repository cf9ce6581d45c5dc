// Stand-in for NGUI (the UI toolkit): a text widget. Holds the text and its style; with no font
// renderer, the printed size is measured as a fixed-pitch font of fontSize pixels.
using UnityEngine;

/// <summary>
/// Draws text in a bitmap font.
/// </summary>
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight
	}

	public UIFont bitmapFont;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Effect effectStyle = Effect.None;
	public Vector2 effectDistance = Vector2.one;
	public Color effectColor = Color.black;
	public int spacingX;
	public int spacingY;
	public int fontSize = 16;

	[SerializeField] private string m_text = "";
	[SerializeField] private Overflow m_overflow = Overflow.ShrinkContent;

	public string text
	{
		get { return m_text; }
		set
		{
			m_text = value ?? "";
			Resize();
		}
	}

	public Overflow overflowMethod
	{
		get { return m_overflow; }
		set
		{
			m_overflow = value;
			Resize();
		}
	}

	/// <summary>
	/// Size of the text as printed: lines wrap at the widget width unless it resizes freely.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			float charWidth = fontSize * 0.5f + spacingX;
			int perLine = m_overflow == Overflow.ResizeFreely ? int.MaxValue : Mathf.Max(1, (int)(m_width / charWidth));
			int lines = 0;
			int longest = 0;
			foreach (string line in m_text.Split('\n'))
			{
				int wrapped = Mathf.Max(1, (line.Length + perLine - 1) / perLine);
				lines += wrapped;
				longest = Mathf.Max(longest, wrapped > 1 ? perLine : line.Length);
			}
			return new Vector2(longest * charWidth, lines * fontSize + (lines - 1) * spacingY);
		}
	}

	/// <summary>
	/// ResizeFreely fits the widget to the text; ResizeHeight fits only its height.
	/// </summary>
	private void Resize()
	{
		if (m_overflow == Overflow.ResizeFreely)
		{
			Vector2 size = printedSize;
			m_width = Mathf.RoundToInt(size.x);
			m_height = Mathf.RoundToInt(size.y);
		}
		else if (m_overflow == Overflow.ResizeHeight)
		{
			m_height = Mathf.RoundToInt(printedSize.y);
		}
	}
}
