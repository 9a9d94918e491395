namespace Mivivik.Configuration
{
  /// <summary>
  /// The application's settings.
  /// </summary>
  public interface IClientConfiguration
  {
    /// <summary>
    /// The folder that holds the backups.
    /// </summary>
    string BackupPath { get; }
  }
}
