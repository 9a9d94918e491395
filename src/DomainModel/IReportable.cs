/*
 * Declares one method that writes a report into a caller-supplied StreamWriter.
 */
using System.IO;

namespace Mivivik.DomainModel
{
  public interface IReportable
  {
    void WriteReport(StreamWriter sw);
  }
}
