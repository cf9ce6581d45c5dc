using UnityEngine;

/// <summary>
/// A model as an asset: the mesh prefab a ModelRenderer instantiates.
/// </summary>
public class Model : ScriptableObject
{
	public ModelMesh mesh;
}
