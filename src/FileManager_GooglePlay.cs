/// <summary>
/// Google Play extension file manager.
/// </summary>
public class FileManager_GooglePlay : FileManager_Local
{
}
