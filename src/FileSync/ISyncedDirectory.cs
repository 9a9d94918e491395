/*
 * Declares a synced directory that holds child synced objects and can update, delete, save and
 * read files by name.
 */
using System.Collections.Generic;

namespace Mivivik.FileSync
{
  public interface ISyncedDirectory : ISyncedObject
  {
    List<ISyncedObject> Childern { get; set; }

    void Update(List<SyncedObjectInfo> allFiles);
    void Delete(ISyncedObject file);
    void Save(ISyncedObject file, byte[] data);
    byte[] GetFileData(string name);
    void FindFiles();
  }
}
