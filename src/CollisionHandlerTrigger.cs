using UnityEngine;

// Handles trigger mode when being controlled by handlers other than trigger ones

public class CollisionHandlerTrigger : MonoBehaviour
{
	public CollisionHandler handler;
}
