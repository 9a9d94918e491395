/*
 * xUnit tests for BackupManager. Each test instance gets its own temp folder, with a Data folder
 * that AppHelper points to and a Backup folder that the configuration names. The tests cover a
 * backup and restore round trip, the date text shown when no backup exists, and a manager built
 * with null configuration.
 */
using Mivivik.Configuration;
using Mivivik.Helpers;
using Mivivik.Serialization;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Mivivik.Tests
{
    public class BackupManagerTests : DataFolderTest
    {
        private class Configuration : IClientConfiguration
        {
            public string BackupPath { get; set; }
        }

        private readonly string _data;
        private readonly BackupManager _manager;

        public BackupManagerTests()
        {
            _data = Path.Combine(DataPath, "Data");
            Directory.CreateDirectory(_data);
            // AppHelper is a process-wide singleton, so each instance sets it to its own folder
            // before building the manager.
            AppHelper.Instance.DataPath = _data;
            _manager = new BackupManager(new Configuration { BackupPath = Path.Combine(DataPath, "Backup") });
        }

        [Fact]
        public void BacksUpAndRestoresTheDataFolder()
        {
            var file = Path.Combine(_data, "a.dat");
            File.WriteAllText(file, "a");
            var oldDate = new DateTime(2000, 1, 1);
            // The old write time lets the later check tell the reported backup date apart from the
            // file's own time.
            File.SetLastWriteTime(file, oldDate);

            _manager.BackupAllData(false);

            Assert.True(_manager.IsInitialized);
            Assert.True(_manager.UserBackupExists);
            Assert.False(_manager.AutoBackupExists);
            // The backup holds only the file with text "a", which is one byte.
            Assert.Equal(1, _manager.GetBackupSize(false));
            Assert.NotEqual(oldDate.ToString(), _manager.GetLastBackupDate(false));

            File.WriteAllText(file, "changed");
            File.WriteAllText(Path.Combine(_data, "b.dat"), "b");
            // Restoring must undo both the changed content and the added b.dat.
            _manager.RestoreAllData(false);

            Assert.Equal(new[] { "a.dat" }, Directory.GetFiles(_data).Select(Path.GetFileName));
            Assert.Equal("a", File.ReadAllText(file));
        }

        [Fact]
        public void AnEmptyBackupHasNoDate()
        {
            // With no automatic backup made, the date text is this fixed string instead of a date.
            Assert.Equal("bez zálohy", _manager.GetLastBackupDate(true));
        }

        [Fact]
        public void WithoutConfigurationNothingIsBackedUpOrRestored()
        {
            var manager = new BackupManager(null);
            var file = Path.Combine(_data, "a.dat");
            File.WriteAllText(file, "a");

            // A missing file and a null configuration must not throw, and the data file must stay
            // unchanged.
            manager.BackupFile(Path.Combine(_data, "missing.dat"), true);
            manager.RestoreAllData(false);

            Assert.False(manager.IsInitialized);
            Assert.Equal("a", File.ReadAllText(file));
        }
    }
}
