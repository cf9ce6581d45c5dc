using UnityEngine;

public class ScreenTransitionRenderer : MonoBehaviour
{
	void OnPostRender ()
	{
	}
}
