/*
 * Drives ModelBase against a real StorageManager in the test's data folder, with relations that
 * link notes to their folder. Package builds an EntityTreePackage whose Folder and Note
 * collections are filled by item type. InitData is called first in every test, before the other
 * model calls. The tests check how InitData overlays local files on the package, and how Save,
 * Delete, DeleteAll, Undo and Reload change item states, files, indexes and folder–note links. The
 * last test checks which items MergeData replaces, keeps or adds.
 */
using Mivivik.DomainModel;
using Mivivik.DomainModel.Packages;
using Mivivik.DomainRelations;
using Mivivik.Enumerations;
using Mivivik.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Xunit;

namespace Mivivik.Tests
{
    public class ModelTests : DataFolderTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own storage,
        /// initialized to DataPath before the model is resolved.
        /// </summary>
        private readonly StorageManager _storage = new StorageManager();
        private readonly ModelBase _model;
        /// <summary>
        /// _folder is the shared parent; NewNote points each note at it through FolderId.
        /// </summary>
        private readonly Folder _folder = new Folder { Id = Guid.NewGuid(), State = EntityState.ProcessedByServer };

        public ModelTests()
        {
            _storage.Initialize(DataPath);
            // The container holds the storage and relations instances, so Resolve<ModelBase>
            // builds the model with those exact objects.
            var container = new UnityContainer();
            container.RegisterInstance<IStorageManager>(_storage);
            container.RegisterInstance<IModelRelations>(new ModelRelations(new FolderNotes()));
            _model = container.Resolve<ModelBase>();
        }

        private IEnumerable<Note> Notes
        {
            // Reads the model's live Note collection, so later changes by the model show up here.
            get { return _model.GetEmbeedings<Note>().Items.Cast<Note>(); }
        }

        private static EntityTreePackage Package(DateTime date, params Item[] items)
        {
            // The results are discarded, but the calls leave the package with a Folder and a Note
            // collection before any item is added, as when Package(date) gets no items.
            var package = new EntityTreePackage { Date = date };
            package.GetEmbeedings<Folder>();
            package.GetEmbeedings<Note>();
            // Each item goes to the collection of its runtime type, so _folder lands under Folder
            // and notes under Note.
            foreach (var item in items)
                package.GetEmbeedings(item.GetType()).Add(item);
            return package;
        }

        private Note NewNote(EntityState state, string text, Guid id = default(Guid))
        {
            // Leaving id at its default gives a fresh Guid. Passing an existing id makes a second
            // object for the same entity, which the tests use for local and server versions.
            return new Note { Id = id == Guid.Empty ? Guid.NewGuid() : id, State = state, Text = text, FolderId = _folder.Id };
        }

        [Fact]
        public void InitData_OverlaysLocalFilesOnThePackageAndBuildsRelations()
        {
            // Three local files are written: an Edited version of edited, a SendToServer version
            // of sent with text "stale", and a New note that exists only locally.
            var edited = NewNote(EntityState.ProcessedByServer, "server");
            var sent = NewNote(EntityState.ProcessedByServer, "server");
            var localOnly = NewNote(EntityState.New, "local");
            _storage.SaveDataToFile(NewNote(EntityState.Edited, "edited", edited.Id));
            _storage.SaveDataToFile(NewNote(EntityState.SendToServer, "stale", sent.Id));
            _storage.SaveDataToFile(localOnly);

            // Expected result: the Edited file wins over the package, the stale file loses and is
            // deleted, and the local-only note is added. That leaves "edited", "local" and
            // "server", all linked to _folder.
            _model.InitData(Package(DateTime.Now.AddHours(1), _folder, edited, sent));

            Assert.True(_model.IsLoaded);
            Assert.Equal(new[] { "edited", "local", "server" }, Notes.Select(n => n.Text).OrderBy(t => t));
            Assert.False(_storage.LoadDataFromFile(sent));
            Assert.All(Notes, n => Assert.Same(_folder, n.Folder));
            Assert.Equal(3, _folder.Notes.Count);

            // Dispose unloads the model and clears its embedded types.
            _model.Dispose();
            Assert.False(_model.IsLoaded);
            Assert.Empty(_model.EmbeededTypes);
        }

        [Fact]
        public void Save_GivesANewItemAnIdAndStoresIndexesAndRelatesIt()
        {
            _model.InitData(Package(DateTime.Now, _folder));
            // The note has no Id yet, so it is transient until Save.
            var note = new Note { Text = "new", FolderId = _folder.Id };

            // PrepareUndo comes before Save. After Save no copy file remains, the note has an id
            // and is New, and its data file can be read back.
            _model.PrepareUndo(note);
            _model.Save(note);

            Assert.False(note.IsTransient);
            Assert.Equal(EntityState.New, note.State);
            Assert.Same(note, Notes.Single());
            Assert.Same(_folder, note.Folder);
            Assert.Same(note, _folder.Notes.Single());
            Assert.False(_storage.LoadCopyFromFile(note));
            Assert.Equal("new", _storage.LoadDataFromFiles<Note>().Items.Cast<Note>().Single().Text);
        }

        [Fact]
        public void Save_KeepsPausedMarksOthersEditedAndRaisesChangedForAnItemAlreadyHeld()
        {
            _model.InitData(Package(DateTime.Now));
            // A Paused note keeps its state when saved the first time.
            var note = NewNote(EntityState.Paused, "paused");
            _model.Save(note);
            Assert.Equal(EntityState.Paused, note.State);
            var changes = 0;
            // The handler is attached after the first save, so it counts only the second one.
            _model.GetEmbeedings<Note>().Changed += (sender, e) => changes++;

            note.State = EntityState.ProcessedByServer;
            // Saving an already held ProcessedByServer note turns it Edited, raises Changed once
            // and does not add a second entry.
            _model.Save(note);

            Assert.Equal(EntityState.Edited, note.State);
            Assert.Equal(1, changes);
            Assert.Single(Notes);
        }

        [Fact]
        public void Delete_RemovesANewItemAndMarksAnyOtherDeleted()
        {
            // fresh is saved twice but held once. Deleting a New note removes it and its file,
            // while the SendToServer note stays and is marked deleted.
            var fresh = NewNote(EntityState.New, "fresh");
            var sent = NewNote(EntityState.SendToServer, "sent");
            _model.InitData(Package(DateTime.Now, _folder, sent));
            _model.Save(fresh);
            _model.Save(fresh);

            _model.Delete(fresh);
            _model.Delete(sent);

            Assert.Same(sent, Notes.Single());
            Assert.False(_storage.LoadDataFromFile(fresh));
            sent.Text = "changed";
            // Loading the file restores "sent" over the in-memory change, which shows the deleted
            // state was written to disk.
            Assert.True(_storage.LoadDataFromFile(sent));
            Assert.True(sent.IsDeleted);
            Assert.Equal("sent", sent.Text);
            // Rebuilding the folder's relations finds only what the index still holds.
            _folder.Notes.Clear();
            _model.Reload(_folder);
            Assert.Same(sent, _folder.Notes.Single());
        }

        [Fact]
        public void DeleteAll_DropsTheFilesTheCollectionAndTheIndexOfTheType()
        {
            _model.InitData(Package(DateTime.Now, _folder));
            _model.Save(NewNote(EntityState.New, "one"));
            _model.Save(NewNote(EntityState.New, "two"));

            // Removes every Note: the collection, the data files and the index. The Reload below
            // finds no notes for the folder.
            _model.DeleteAll<Note>();

            Assert.Empty(Notes);
            Assert.Empty(_storage.LoadDataFromFiles(typeof(Note)));
            _folder.Notes.Clear();
            _model.Reload(_folder);
            Assert.Empty(_folder.Notes);
        }

        [Fact]
        public void Undo_BringsBackTheCopyAndReloadRereadsTheFile()
        {
            _model.InitData(Package(DateTime.Now));
            var note = NewNote(EntityState.New, "saved");
            _model.Save(note);

            // PrepareUndo writes a copy, and Undo restores "saved" from it and removes the copy.
            // Reload then rereads the data file, which stays in place.
            _model.PrepareUndo(note);
            note.Text = "changed";
            _model.Undo(note);

            Assert.Equal("saved", note.Text);
            Assert.False(_storage.LoadCopyFromFile(note));

            note.Text = "changed";
            _model.Reload(note);

            Assert.Equal("saved", note.Text);
            Assert.True(_storage.FileExists(_storage.GetEntityFileName(note)));
        }

        [Fact]
        public void Reload_DropsTheFileOfAnItemSentToTheServer()
        {
            _model.InitData(Package(DateTime.Now));
            // A SendToServer note's file is written first; Reload is expected to delete it, unlike
            // the New note's file in the Undo test.
            var note = NewNote(EntityState.SendToServer, "sent");
            _storage.SaveDataToFile(note);

            _model.Reload(note);

            Assert.False(_storage.FileExists(_storage.GetEntityFileName(note)));
        }

        [Fact]
        public void MergeData_ReplacesKeepsAndAddsItemsByItsRules()
        {
            // sent (SendToServer) should be replaced by the server version, local (Edited) should
            // stay, old (ProcessedByServer) should be replaced, and added should appear. The
            // folder is replaced too, and links move to the new folder.
            var date = DateTime.Now;
            var sent = NewNote(EntityState.SendToServer, "sent");
            var local = NewNote(EntityState.Edited, "local");
            var old = NewNote(EntityState.ProcessedByServer, "old");
            _model.InitData(Package(date, _folder, sent, local, old));
            var newFolder = new Folder { Id = _folder.Id, State = EntityState.ProcessedByServer };
            var newSent = NewNote(EntityState.Edited, "server", sent.Id);
            // newSent is dated one minute before the package date; with that date the merge is
            // expected to take newSent over the local sent note.
            newSent.LastChanged = date.AddMinutes(-1);
            var newLocal = NewNote(EntityState.ProcessedByServer, "server", local.Id);
            var newOld = NewNote(EntityState.ProcessedByServer, "server", old.Id);
            var added = NewNote(EntityState.ProcessedByServer, "added");

            _model.MergeData(Package(date, newFolder, newSent, newLocal, newOld, added));

            // Sorting both sides by Id lines the texts up by entity: "server" for newSent and
            // newOld, "local" for the kept note, and "added".
            Assert.Equal(new[] { newSent, local, newOld, added }.OrderBy(n => n.Id).Select(n => n.Text),
                Notes.OrderBy(n => n.Id).Select(n => n.Text));
            Assert.Same(newFolder, _model.GetEmbeedings<Folder>().Items.Single());
            Assert.Same(newFolder, local.Folder);
            Assert.Contains(newFolder.Notes, n => ReferenceEquals(n, newOld));
            Assert.DoesNotContain(newFolder.Notes, n => ReferenceEquals(n, old));
            Assert.Same(newFolder, added.Folder);
            // The added item is indexed, so the relations of its folder find it again.
            newFolder.Notes.Clear();
            _model.Reload(newFolder);
            Assert.Contains(newFolder.Notes, n => ReferenceEquals(n, added));
        }
    }
}
