using UnityEngine;


/// <summary>
/// Has no members of its own; everything comes from FileManager_Local.
/// </summary>
public class FileManager_Amazon : FileManager_Local {
}
