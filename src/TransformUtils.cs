using UnityEngine;

/// <summary>
/// Transform hierarchy helpers. Instantiate is also an extension method on prefabs.
/// </summary>
public static class TransformUtils
{
	/// <summary>
	/// Instantiates a prefab (a GameObject or a component of one) under parent. resetTransform
	/// puts it at the parent's origin with no rotation and unit scale; otherwise it keeps the
	/// prefab's local pose. setLayer moves the whole instance to the parent's layer.
	/// </summary>
	public static T Instantiate<T>(this T prefab, Transform parent, bool resetTransform = true, bool setLayer = false) where T : Object
	{
		// Parented as it is made, so its Awake already sees the parent.
		T instance = Object.Instantiate(prefab, parent, false);
		Transform transform = GetTransform(instance);

		if (resetTransform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		if (setLayer)
		{
			SetLayerRecursively(transform, parent.gameObject.layer);
		}

		return instance;
	}

	public static void SetLayerRecursively(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		foreach (Transform child in transform)
		{
			SetLayerRecursively(child, layer);
		}
	}

	/// <summary>
	/// Moves every direct child of parent by offset in world space.
	/// </summary>
	public static void MoveChildren(Transform parent, Vector3 offset)
	{
		foreach (Transform child in parent)
		{
			child.position += offset;
		}
	}

	private static Transform GetTransform(Object obj)
	{
		GameObject gameObject = obj as GameObject;
		return gameObject ? gameObject.transform : ((Component)obj).transform;
	}
}
