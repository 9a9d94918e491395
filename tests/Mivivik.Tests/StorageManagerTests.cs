/*
 * Settings is a minimal IBinarySerializable that writes only Text and records the data version it
 * is loaded with. The tests check that StorageManager round-trips raw bytes, data objects,
 * collections and entity lists, and deletes data files. Missing files give false, a new object or
 * an empty collection. LoadDataFromFiles of a type reads only that type's data files and skips
 * copies, other types and collection files.
 */
using Mivivik.DomainModel;
using Mivivik.Enumerations;
using Mivivik.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Mivivik.Tests
{
    public class Settings : IBinarySerializable
    {
        public string Text { get; set; }
        /// <summary>
        /// Set only by LoadFromStream, so it shows which version the storage passed in.
        /// </summary>
        public int DataVersion { get; private set; }

        /// <summary>
        /// No version is written here; whoever builds the stream writes it first, as the test does
        /// with 7.
        /// </summary>
        public void SaveToStream(BinaryWriter bw) { bw.Write(Text); }

        public void LoadFromStream(BinaryReader br, IEntity parent, int dataVersion)
        {
            Text = br.ReadString();
            DataVersion = dataVersion;
        }
    }

    public class StorageManagerTests : DataFolderTest
    {
        private readonly StorageManager _storage = new StorageManager();

        public StorageManagerTests()
        {
            _storage.Initialize(DataPath);
        }

        [Fact]
        public void StoresDataObjectsAndCollections()
        {
            var stream = new MemoryStream();
            using (var bw = new BinaryWriter(stream))
            {
                // The bytes are the int 7 followed by the Settings data;
                // LoadDataFromFile<Settings> is expected to read the 7 and pass it on as
                // dataVersion.
                bw.Write(7);
                new Settings { Text = "from server" }.SaveToStream(bw);
            }
            // The name comes from a fresh instance, and the test expects
            // LoadDataFromFile<Settings> and DeleteDataFile<Settings> to use the same file.
            var fileName = _storage.GetDataObjectFileName(new Settings());

            _storage.SaveDataToFile(fileName, stream.ToArray());
            var settings = _storage.LoadDataFromFile<Settings>();

            Assert.True(_storage.FileExists(fileName));
            Assert.Equal("from server", settings.Text);
            Assert.Equal(7, settings.DataVersion);

            // Collections keep their order, so "a" comes before "b" on reload.
            _storage.SaveCollectionToFile(new List<Settings> { new Settings { Text = "a" }, new Settings { Text = "b" } });
            Assert.Equal(new[] { "a", "b" }, _storage.LoadDataCollectionFromFile<Settings>().Select(s => s.Text));

            var note = new Note { Id = Guid.NewGuid(), Text = "listed" };
            _storage.SaveCollectionToFile(new List<Note> { note });
            Assert.Equal(note.Id, ((Note)_storage.LoadEntityCollectionFromFile<Note>().Items.Single()).Id);

            _storage.DeleteDataFile<Settings>();
            Assert.False(_storage.FileExists(fileName));
        }

        [Fact]
        public void MissingFilesGiveFalseANewObjectOrAnEmptyCollection()
        {
            var note = new Note { Id = Guid.NewGuid(), Text = "kept" };

            // The bool loads return false and leave the note as it was, with Text still "kept".
            Assert.False(_storage.LoadDataFromFile(note));
            Assert.False(_storage.LoadCopyFromFile(note));
            Assert.Equal("kept", note.Text);
            // Generic loads return a new object (null Text, transient entity) or an empty
            // collection instead of null.
            Assert.Null(_storage.LoadDataFromFile<Settings>().Text);
            Assert.True(_storage.LoadEntityFromFile<Note>().IsTransient);
            Assert.Empty(_storage.LoadDataCollectionFromFile<Settings>());
            Assert.Empty(_storage.LoadEntityCollectionFromFile<Note>().Items);
        }

        [Fact]
        public void LoadDataFromFilesReadsOnlyTheDataFilesOfTheType()
        {
            var note = new Note { Id = Guid.NewGuid(), State = EntityState.Edited, Text = "data" };
            var before = DateTime.Now;
            // before is taken ahead of the save; the InRange check expects the save to stamp
            // LastChanged and keep the Edited state.
            _storage.SaveDataToFile(note);
            // A copy, a Folder and a Note collection file are added, and none of them may count as
            // Note data files.
            _storage.SaveCopyToFile(new Note { Id = Guid.NewGuid(), Text = "copy" });
            _storage.SaveDataToFile(new Folder { Id = Guid.NewGuid() });
            _storage.SaveCollectionToFile(new List<Note> { new Note { Id = Guid.NewGuid() } });

            var loaded = (Note)_storage.LoadDataFromFiles<Note>().Items.Single();

            Assert.Equal("data", loaded.Text);
            Assert.Equal(EntityState.Edited, loaded.State);
            Assert.InRange(loaded.LastChanged, before, DateTime.Now);
            Assert.Single(_storage.LoadDataFromFiles(typeof(Folder)));

            // Only Note data files go; the Folder file remains.
            _storage.DeleteDataFiles<Note>();
            Assert.Empty(_storage.LoadDataFromFiles(typeof(Note)));
            Assert.Single(_storage.LoadDataFromFiles(typeof(Folder)));
        }
    }
}
