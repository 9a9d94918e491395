/*
 * Declares server download and disk load operations for the model, plus a ModelLoaded event.
 */
using System;

namespace Mivivik.DomainModel
{
  public interface IModelManager
  {
    void DownloadDataFromServer();
    void DownloadMessagesAndEventsFromServer(bool verbose);
    void LoadDataFromDisk();

    event EventHandler ModelLoaded;
  }
}
