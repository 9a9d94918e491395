/*
 * Command-line example that stores each text argument after the second as a Note in a data folder,
 * lists the stored notes and then runs a backup. Main first resolves the data folder and sets it
 * on the shared AppHelper and on a new StorageManager. It registers that storage and a
 * ModelRelations with no relations in a Unity container, then resolves ModelBase from the
 * container. The package handed to InitData already holds an empty Note collection, so it lists
 * Note among its embedded types. The backup runs only after the using block has disposed the
 * model.
 */
using Mivivik.Configuration;
using Mivivik.DomainModel;
using Mivivik.DomainModel.Packages;
using Mivivik.DomainRelations;
using Mivivik.Enumerations;
using Mivivik.Helpers;
using Mivivik.Serialization;
using System;
using System.IO;
using System.Linq;
using Unity;

namespace Mivivik.Example
{
    /// <summary>
    /// The application's entity: a note with a text.
    /// </summary>
    public class Note : ICreatableEntity
    {
        public Guid Id { get; set; }
        /// <summary>
        /// A Note built with new has Id Guid.Empty, so every note that Main creates starts out
        /// transient.
        /// </summary>
        public bool IsTransient { get { return Id == Guid.Empty; } }
        public EntityState State { get; set; } = EntityState.New;
        public DateTime LastChanged { get; set; }
        public string Text { get; set; }

        public void MarkDeleted() { }

        /// <summary>
        /// Notes are ordered and matched by Id alone, so two notes with the same Id compare as 0
        /// whatever their text. An argument that is not an ICreatableEntity throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) { return Id.CompareTo(((ICreatableEntity)obj).Id); }

        /// <summary>
        /// The write order must match LoadFromStream: 16 Id bytes, a 4-byte state, 8 tick bytes and
        /// a length-prefixed string. For Text "hi" that is 16 + 4 + 8 + 1 + 2 = 31 bytes.
        /// </summary>
        public void SaveToStream(BinaryWriter bw)
        {
            bw.Write(Id.ToByteArray());
            bw.Write((int)State);
            bw.Write(LastChanged.Ticks);
            bw.Write(Text);
        }

        /// <summary>
        /// This reader ignores parent and dataVersion and reads the fields back in the order
        /// SaveToStream wrote them.
        /// </summary>
        public void LoadFromStream(BinaryReader br, IEntity parent, int dataVersion)
        {
            Id = new Guid(br.ReadBytes(16));
            State = (EntityState)br.ReadInt32();
            LastChanged = new DateTime(br.ReadInt64());
            Text = br.ReadString();
        }
    }

    public class Configuration : IClientConfiguration
    {
        public string BackupPath { get; set; }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The data and backup folders are both required; with fewer than two arguments the
            // program prints usage and exits with code 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Example.exe DATA_FOLDER BACKUP_FOLDER [TEXT...]");
                return 1;
            }
            // A relative folder is resolved against the current directory, and the same full path
            // is given to AppHelper and to the storage.
            AppHelper.Instance.DataPath = Path.GetFullPath(args[0]);
            var storage = new StorageManager();
            storage.Initialize(AppHelper.Instance.DataPath);
            var container = new UnityContainer();
            container.RegisterInstance<IStorageManager>(storage);
            container.RegisterInstance<IModelRelations>(new ModelRelations());
            // The using block disposes the model before BackupManager is created below.
            using (var model = container.Resolve<ModelBase>())
            {
                var package = new EntityTreePackage { Date = DateTime.Now };
                package.GetEmbeedings<Note>();
                model.InitData(package);
                // Each argument after the two folders becomes one new note with no Id.
                foreach (var text in args.Skip(2))
                    model.Save(new Note { Text = text });
                foreach (var type in model.EmbeededTypes)
                {
                    // The foreach casts every item to Note, so items of any other type would throw
                    // here.
                    foreach (Note note in model.GetEmbeedings(type).Items)
                        Console.WriteLine("{0} {1} {2}", note.Id, note.State, note.Text);
                }
            }
            // The false argument selects the user backup, the same one the tests check through
            // UserBackupExists.
            var backup = new BackupManager(new Configuration { BackupPath = args[1] });
            backup.BackupAllData(false);
            Console.WriteLine("Last backup: {0}, {1} bytes", backup.GetLastBackupDate(false), backup.GetBackupSize(false));
            return 0;
        }
    }
}
