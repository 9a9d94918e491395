/*
 * Declares a synced file-system entry with name, path, settable hash, a change mark, a lock flag
 * and a hash-change event.
 */
using System;

namespace Mivivik.FileSync
{
  public interface ISyncedObject
  {
    string Name { get; }
    string Path { get; }
    byte[] Hash { get; set; }

    SyncFileChange Change { get; set; }

    bool IsLocked { get; }

    event EventHandler HashChanged;

    SyncedObjectInfo GetSyncObjectInfo();
  }

  public enum SyncFileChange
  {
    None,
    Added,
    Deleted,
    Changed,
    Ignored
  }

}
