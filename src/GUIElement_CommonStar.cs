using System;
using UnityEngine;

/// <summary>
/// Star meter: empty, partly filled by pieces, or full with glow; hidden when the max is zero.
/// </summary>
public class GUIElement_CommonStar : GUIElement_Base
{
	[Serializable]
	public struct Piece
	{
		public float fillThreshold;
		public UISprite sprite;
	}

	public UISprite emptySprite;
	public Piece[] pieces;
	public UISprite filledSprite;
	public GameObject glowObject;
	public UILabel countLabel;

	/// <summary>
	/// Only full or empty; all pieces are hidden.
	/// </summary>
	public void Setup(bool filled, bool glowWhenFilled)
	{
		emptySprite.enabled = !filled;
		filledSprite.enabled = filled;
		glowObject.SetActive(filled && glowWhenFilled);

		for(int i = 0; i < pieces.Length; ++i)
		{
			pieces[i].sprite.enabled = false;
		}
	}

	public void Setup(Item item)
	{
		int maxStars = item.MaxStars;
		// With no max stars nothing changes, unlike the int overload, which hides the object.
		if (maxStars > 0)
		{
			int currentStars = item.CurrentStars;
			Setup(currentStars, maxStars);
		}
	}

	public void Setup(int currentStars, int maxStars)
	{
		if (maxStars > 0)
		{
			if (countLabel != null)
			{
				// Shows e.g. "2/5".
				countLabel.text = currentStars.ToString () + "/" + maxStars.ToString ();
			}

			// Full only on exact equality; counts above the max fall to the partial branch.
			if(currentStars == maxStars)
			{
				filledSprite.enabled = true;
				emptySprite.enabled = false;
				glowObject.SetActive(true);
			}
			else
			{
				filledSprite.enabled = false;
				emptySprite.enabled = true;

				// 2 of 5 gives 0.4, showing every piece with a threshold at or below 0.4.
				float fillPercentage = (float)currentStars / (float)maxStars;

				for(int i = 0; i < pieces.Length; ++i)
				{
					pieces[i].sprite.enabled = fillPercentage >= pieces[i].fillThreshold;
				}
				
				glowObject.SetActive(false);
			}
			
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
