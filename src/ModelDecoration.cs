using UnityEngine;

/// <summary>
/// Something on a model that can be switched off by category (see ModelMesh.SetDecorationsEnabled):
/// disabling the component turns it off.
/// </summary>
public abstract class ModelDecoration : MonoBehaviour
{
	public abstract ModelDecorationCategory Category
	{
		get;
	}
}
