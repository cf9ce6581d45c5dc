/*
 * Each frame, places the object at the camera position times the scale factor, keeping its own Z.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
	public float parallaxScale = 0.5f;

	void Update()
	{
		Vector3 newPosition = Camera.main.transform.position * parallaxScale;
		newPosition.z = transform.position.z;
		transform.position = newPosition;
	}
}
