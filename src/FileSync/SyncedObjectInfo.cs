namespace Mivivik.FileSync
{
    /// <summary>
    /// What is known of a synced file or directory.
    /// </summary>
    public class SyncedObjectInfo
    {
    }
}
