using UnityEngine;

/// <summary>
/// Dresses a model mesh in one of its variants, picked at random when the mesh is made. Some
/// meshes are left as they are, by noMakeupChance.
/// </summary>
[RequireComponent(typeof(ModelMesh))]
public class ModelMakeup : MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float noMakeupChance = 0.5f;

	/// <summary>
	/// Name of the variant worn, or empty for none.
	/// </summary>
	public string CurrentVariantName
	{
		get { return m_currentVariantName; }
	}

	private string m_currentVariantName = string.Empty;

	private void Start()
	{
		ModelMesh mesh = GetComponent<ModelMesh>();

		if (mesh.variants.Length == 0 || Random.value < noMakeupChance)
		{
			return;
		}

		m_currentVariantName = mesh.variants[Random.Range(0, mesh.variants.Length)].name;
		mesh.SetVariant(m_currentVariantName);
	}
}
