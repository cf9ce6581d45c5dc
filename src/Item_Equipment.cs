/*
 * An equipment item that publishes whichever instance was enabled most recently as the static
 * Instance.
 */
using UnityEngine;

public class Item_Equipment : Item
{
	public static Item_Equipment Instance;
	
	[Tooltip("The resource found in Resources/Common/Players/ that gives the default player when not mounted")]
	public string playerReferenceName;
	
	public string modelBooleanName = "ski";
	
	protected override void OnEnable()
	{
		base.OnEnable();
		Instance = this;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		// Disabling any equipment clears Instance, so readers must handle null.
		Instance = null;
	}
}
