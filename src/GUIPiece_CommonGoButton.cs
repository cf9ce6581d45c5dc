/*
 * Gives a GUIPiece an inspector-assigned button and no added behavior.
 */
using UnityEngine;

public class GUIPiece_CommonGoButton : GUIPiece
{
	#region UI Variables (Inspector)
	
	public GUIButton button;
	
	#endregion
}
