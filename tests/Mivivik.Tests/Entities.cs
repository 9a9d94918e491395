/*
 * Test entities: folders and notes that share one binary layout through Item. The FolderNotes
 * relation links each note to the folder whose Id equals its FolderId, and sets links both ways:
 * Note.Folder and Folder.Notes. DataFolderTest gives each test instance its own temp folder and
 * deletes it on Dispose.
 */
using Mivivik.DomainModel;
using Mivivik.DomainRelations;
using Mivivik.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mivivik.Tests
{
    /// <summary>
    /// The test application's entities: folders and the notes that point to them by FolderId.
    /// </summary>
    public abstract class Item : ICreatableEntity
    {
        public Guid Id { get; set; }
        public bool IsTransient { get { return Id == Guid.Empty; } }
        public EntityState State { get; set; } = EntityState.New;
        public DateTime LastChanged { get; set; }
        /// <summary>
        /// IsDeleted changes only through MarkDeleted or LoadFromStream.
        /// </summary>
        public bool IsDeleted { get; private set; }
        public string Text { get; set; }
        public Guid FolderId { get; set; }

        public void MarkDeleted() { IsDeleted = true; }

        public int CompareTo(object obj) { return Id.CompareTo(((ICreatableEntity)obj).Id); }

        public void SaveToStream(BinaryWriter bw)
        {
            bw.Write(Id.ToByteArray());
            bw.Write((int)State);
            bw.Write(LastChanged.Ticks);
            bw.Write(IsDeleted);
            // A null Text is written as "", so it loads back as an empty string, not null.
            bw.Write(Text ?? "");
            bw.Write(FolderId.ToByteArray());
        }

        /// <summary>
        /// Fields are read in write order: 16 + 4 + 8 + 1 bytes, a length-prefixed string, then 16
        /// bytes of FolderId.
        /// </summary>
        public void LoadFromStream(BinaryReader br, IEntity parent, int dataVersion)
        {
            Id = new Guid(br.ReadBytes(16));
            State = (EntityState)br.ReadInt32();
            LastChanged = new DateTime(br.ReadInt64());
            IsDeleted = br.ReadBoolean();
            Text = br.ReadString();
            FolderId = new Guid(br.ReadBytes(16));
        }
    }

    public class Folder : Item
    {
        /// <summary>
        /// The list starts empty and is filled only by FolderNotes.
        /// </summary>
        public List<Note> Notes { get; } = new List<Note>();
    }

    public class Note : Item
    {
        public Folder Folder { get; set; }
    }

    /// <summary>
    /// A reference relation from Folder as parent to Note as child, named "Folder".
    /// </summary>
    public class FolderNotes : IModelRelation
    {
        public Type ChildType { get { return typeof(Note); } }
        public Type ParentType { get { return typeof(Folder); } }
        public RelationType RelationType { get { return RelationType.Reference; } }
        public string Name { get { return "Folder"; } }

        public void BuildRelations(IEnumerable<IEntity> parentCollection, IEnumerable<IEntity> childCollection)
        {
            foreach (var folder in parentCollection.Cast<Folder>())
            {
                // Every note is checked against every folder, and notes are matched by FolderId,
                // not by object reference.
                foreach (var note in childCollection.Cast<Note>().Where(n => n.FolderId == folder.Id))
                {
                    note.Folder = folder;
                    // The Contains check keeps a second BuildRelations from adding the same note
                    // twice.
                    if (!folder.Notes.Contains(note))
                        folder.Notes.Add(note);
                }
            }
        }

        public void ReplaceParent(IEntity oldItem, IEntity newItem, List<IEntity> childCollection)
        {
            // Notes are found by reference to oldItem. They are added to the new folder without a
            // Contains check, and the old folder's Notes list is left unchanged.
            foreach (var note in childCollection.Cast<Note>().Where(n => n.Folder == oldItem))
            {
                note.Folder = (Folder)newItem;
                note.Folder.Notes.Add(note);
            }
        }

        public void ReplaceChild(IEntity oldItem, IEntity newItem, List<IEntity> parentCollection)
        {
            foreach (var folder in parentCollection.Cast<Folder>())
            {
                // Only the first occurrence in each folder is replaced.
                var position = folder.Notes.IndexOf((Note)oldItem);
                if (position >= 0)
                    folder.Notes[position] = (Note)newItem;
            }
        }
    }

    /// <summary>
    /// A data folder of its own for each test class instance.
    /// </summary>
    public abstract class DataFolderTest : IDisposable
    {
        /// <summary>
        /// A new Guid in the folder name makes the folder unique, and xUnit creates a new instance
        /// for each test.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "mivivik-" + Guid.NewGuid());

        public void Dispose()
        {
            // The folder is deleted recursively, and only if it exists.
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
