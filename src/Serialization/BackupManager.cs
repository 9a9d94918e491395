/*
 * Copies the application's data files to and from a backup root with two subfolders, one for
 * automatic and one for user backups, chosen by the auto flag. The root comes from the client
 * configuration and counts as initialized only when that directory exists. A full backup first
 * empties its subfolder, and a restore first empties the data folder, so the target ends up
 * holding just the copied set.
 */
using System.Linq;
using Mivivik.Configuration;
using Mivivik.Exceptions;
using Mivivik.Helpers;
using System.IO;

namespace Mivivik.Serialization
{
    public class BackupManager: IBackupManager
    {
        private const string SYSTEM_DIRECTORY = "System";
        private const string USER_DIRECTORY = "User";

        readonly IClientConfiguration _config;
        public BackupManager(IClientConfiguration config)
        {
            _config = config;
        }

        /// <summary>
        /// Without a configuration the root is an empty string, which Directory.Exists reports as
        /// missing.
        /// </summary>
        public string BackupPath { get {
            if (_config == null)
                return string.Empty;
            return _config.BackupPath;
        } }

        public bool IsInitialized { get {
            return Directory.Exists(BackupPath);
        } }

        public void BackupFile(string filename, bool auto)
        {
            if (!IsInitialized)
                return;
            // An existing backup of the same name is deleted first, because File.Copy without
            // overwrite throws when the target exists. The copy is then passed to
            // FileHelper.Touch; GetLastBackupDate reads the LastWriteTime of these files.
            var backupPath = GetBackupPath(auto);
            var target = Path.Combine(backupPath, Path.GetFileName(filename));
            if (File.Exists(target))
                File.Delete(target);
            File.Copy(filename, target);
            FileHelper.Touch(target);
        }

        public void BackupAllData(bool auto)
        {
            // Emptying the subfolder first means files removed from the data folder do not linger
            // in the backup; each file then goes through BackupFile.
            var backupPath = GetBackupPath(auto);
            var backupFiles = Directory.GetFiles(backupPath);
            foreach (var f in backupFiles)
            {
                File.Delete(f);
            }
            var files = Directory.GetFiles(AppHelper.Instance.DataPath);
            foreach (var file in files)
            {
                BackupFile(file, auto);
            }
        }

        /// <summary>
        /// Does nothing when the backup root is missing, so the data files stay.
        /// </summary>
        public void RestoreAllData(bool auto)
        {
            // Data files are deleted before copying, so files absent from the backup do not
            // survive the restore.
            if (!IsInitialized)
                return;
            var dataFiles = Directory.GetFiles(AppHelper.Instance.DataPath);
            foreach (var f in dataFiles)
            {
                File.Delete(f);
            }
            var backupPath = GetBackupPath(auto);
            var backupFiles = Directory.GetFiles(backupPath);
            foreach (var file in backupFiles)
            {
                var target = Path.Combine(AppHelper.Instance.DataPath, Path.GetFileName(file));
                File.Copy(file, target);
            }
        }

        public string GetBackupPath(bool auto)
        {
            // Creates the subfolder on demand, so every caller gets an existing directory; auto
            // true selects the System subfolder of the root, false the User one.
            var backupPath = Path.Combine(BackupPath, auto? SYSTEM_DIRECTORY : USER_DIRECTORY);
            if (!Directory.Exists(backupPath))
                Directory.CreateDirectory(backupPath);
            return backupPath;
        }

        public string GetLastBackupDate(bool auto)
        {
            var backupPath = GetBackupPath(auto);
            var backupFiles = Directory.GetFiles(backupPath);
            if (backupFiles.Length == 0)
                return "bez zálohy";
            else
            {
                // Returns the newest LastWriteTime among the files, formatted with the default
                // DateTime text, or a fixed text when the folder is empty.
                return backupFiles.Max(f => new FileInfo(f).LastWriteTime).ToString();
            }
        }

        public long GetBackupSize(bool auto)
        {
            var backupPath = GetBackupPath(auto);
            return FileHelper.GetDirectorySize(backupPath);
        }

        public bool AutoBackupExists
        {
            // A backup counts as present only when its folder holds more than zero bytes; the
            // GetBackupPath call inside creates the folder if it is missing.
            get { return GetBackupSize(true) > 0; }
        }

        public bool UserBackupExists
        {
            get { return GetBackupSize(false) > 0; }
        }
    }
}
