using UnityEngine;

/// <summary>
/// File manager for files kept on the device itself; the platform file managers
/// (FileManager_Amazon, FileManager_GooglePlay) build on it.
/// </summary>
public class FileManager_Local : MonoBehaviour
{
}
