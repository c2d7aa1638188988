using SkySoftware.EZNamespaceExtensions;

namespace RedDrive
{
    /// <summary>
    /// The root folder of the drive folder.
    /// </summary>
    public class RootFolderItem : FolderItem
    {
    }
}
