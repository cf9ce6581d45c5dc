/*
 * A costume item whose image name comes straight from imageName; hardImageName is not read here.
 */
using UnityEngine;

public class Item_Costume : Item
{
	/******** Exposed ********/
	
	[HeaderAttribute("Costume")]
	public string imageName = string.Empty;
	public string hardImageName = string.Empty;

	/******** Properties ********/
	
	public string CurrentImageName
	{
		get { return imageName; }
	}
}
