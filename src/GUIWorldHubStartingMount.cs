using UnityEngine;

/// <summary>
/// Holds references only; the code shown gives it no behaviour.
/// </summary>
public class GUIWorldHubStartingMount : MonoBehaviour
{
	public ModelRenderer modelRenderer;
	public GUIButton button;
}
