/*
 * Declares backup operations, each taking a bool auto flag to choose the backup set, alongside
 * separate existence flags for auto and user backups.
 */
namespace Mivivik.Serialization
{
    public interface IBackupManager
    {
        string BackupPath { get; }
        bool IsInitialized { get; }
        bool AutoBackupExists { get; }
        bool UserBackupExists { get; }

        void BackupFile(string filename, bool auto);
        void BackupAllData(bool auto);
        void RestoreAllData(bool auto);
        string GetBackupPath(bool auto);
        string GetLastBackupDate(bool auto);
        long GetBackupSize(bool auto);
    }
}
