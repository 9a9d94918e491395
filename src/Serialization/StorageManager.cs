/*
 * Saves and loads binary-serializable objects as files in one folder. Initialize must run first,
 * because every path is combined with _dataPath. Every write goes through Write, which puts the
 * version first. Every read goes through Read, which returns false for a missing file and hands
 * the stored version to the loader, always with a null parent.
 */
using Mivivik.DomainModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mivivik.Serialization
{
    /// <summary>
    /// Keeps every entity in a data file of its own, named by its type and Id, with an undo copy
    /// beside it; a data object or a collection in one file per type. Each file starts with the
    /// data version, which is handed back to LoadFromStream.
    /// </summary>
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// This value is written as the first four bytes of every file; readers receive the stored
        /// value, not this constant.
        /// </summary>
        private const int DATA_VERSION = 1;
        private const string DATA_EXTENSION = ".dat";
        private const string COPY_EXTENSION = ".copy";
        private const string COLLECTION_EXTENSION = ".list";

        private string _dataPath;

        public void Initialize(string dataPath)
        {
            _dataPath = dataPath;
            // CreateDirectory does nothing when the folder exists and creates any missing parent
            // folders.
            Directory.CreateDirectory(dataPath);
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(GetPath(fileName));
        }

        public string GetEntityFileName(ICreatableEntity entity)
        {
            // For a Note with Id g the name is "Note." + g + ".dat", with g in its hyphenated
            // form. Only the simple type name is used, without its namespace.
            return GetEntityFilePrefix(entity.GetType()) + entity.Id + DATA_EXTENSION;
        }

        public string GetDataObjectFileName(IBinarySerializable objToLoad)
        {
            return GetDataObjectFileName(objToLoad.GetType());
        }

        public void SaveDataToFile(ICreatableEntity objToStore)
        {
            // LastChanged is set before writing, so the file holds the save time; SaveCopyToFile
            // leaves it unchanged.
            objToStore.LastChanged = DateTime.Now;
            Write(GetEntityFileName(objToStore), objToStore.SaveToStream);
        }

        public void SaveCopyToFile(ICreatableEntity objToStore)
        {
            Write(GetCopyFileName(objToStore), objToStore.SaveToStream);
        }

        public void SaveDataToFile(string fileName, byte[] data)
        {
            // Unlike Write, this adds no version prefix, so Read would take the first four bytes
            // as the version.
            File.WriteAllBytes(GetPath(fileName), data);
        }

        public void SaveCollectionToFile<TEntity>(IList<TEntity> collection)
            where TEntity : IBinarySerializable
        {
            Write(GetCollectionFileName(typeof(TEntity)), bw =>
            {
                // The count is written before the items; LoadDataCollectionFromFile reads it first
                // to know how many items follow.
                bw.Write(collection.Count);
                foreach (var item in collection)
                    item.SaveToStream(bw);
            });
        }

        public bool LoadDataFromFile(ICreatableEntity entity)
        {
            return Read(GetEntityFileName(entity), entity);
        }

        public bool LoadCopyFromFile(ICreatableEntity entity)
        {
            return Read(GetCopyFileName(entity), entity);
        }

        public TDataObject LoadDataFromFile<TDataObject>()
            where TDataObject : IBinarySerializable, new()
        {
            var data = new TDataObject();
            // A missing file gives a new default object, because Read's false result is ignored.
            Read(GetDataObjectFileName(typeof(TDataObject)), data);
            return data;
        }

        public TEntity LoadEntityFromFile<TEntity>()
            where TEntity : ICreatableEntity, new()
        {
            // This reads the single TypeName.dat file, not the per-Id entity files.
            return LoadDataFromFile<TEntity>();
        }

        public IList<ICreatableEntity> LoadDataFromFiles(Type entityType)
        {
            var entities = new List<ICreatableEntity>();
            foreach (var file in GetEntityFiles(entityType))
            {
                // entityType needs a public parameterless constructor. Files are loaded in the
                // order Directory.GetFiles returns them, which is not sorted by Id.
                var entity = (ICreatableEntity)Activator.CreateInstance(entityType);
                Read(file, entity);
                entities.Add(entity);
            }
            return entities;
        }

        public IEntityCollection<TEntity> LoadDataFromFiles<TEntity>()
            where TEntity : class, ICreatableEntity, new()
        {
            var collection = new EntityCollection<TEntity>();
            foreach (var entity in LoadDataFromFiles(typeof(TEntity)))
                collection.Add(entity);
            return collection;
        }

        public IList<TEntity> LoadDataCollectionFromFile<TEntity>()
            where TEntity : class, IBinarySerializable, new()
        {
            var items = new List<TEntity>();
            Read(GetCollectionFileName(typeof(TEntity)), (br, version) =>
            {
                var count = br.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var item = new TEntity();
                    // Each item gets a null parent and the version stored in the file.
                    item.LoadFromStream(br, null, version);
                    items.Add(item);
                }
            });
            return items;
        }

        public IEntityCollection<TEntity> LoadEntityCollectionFromFile<TEntity>()
            where TEntity : class, IEntity, new()
        {
            var collection = new EntityCollection<TEntity>();
            foreach (var item in LoadDataCollectionFromFile<TEntity>())
                collection.Add(item);
            return collection;
        }

        public void DeleteDataFile(ICreatableEntity entity)
        {
            // File.Delete does not throw when the file is missing, but it does when the folder is
            // missing.
            File.Delete(GetPath(GetEntityFileName(entity)));
        }

        public void DeleteCopyFile(ICreatableEntity entity)
        {
            File.Delete(GetPath(GetCopyFileName(entity)));
        }

        public void DeleteDataFiles<TEntity>()
            where TEntity : ICreatableEntity
        {
            foreach (var file in GetEntityFiles(typeof(TEntity)))
                File.Delete(GetPath(file));
        }

        public void DeleteDataFile<TDataObject>()
            where TDataObject : IBinarySerializable
        {
            File.Delete(GetPath(GetDataObjectFileName(typeof(TDataObject))));
        }

        private string GetPath(string fileName)
        {
            return Path.Combine(_dataPath, fileName);
        }

        private static string GetEntityFilePrefix(Type entityType)
        {
            return entityType.Name + ".";
        }

        private string GetCopyFileName(ICreatableEntity entity)
        {
            // Only the last extension changes, so "Note.g.dat" becomes "Note.g.copy".
            return Path.ChangeExtension(GetEntityFileName(entity), COPY_EXTENSION);
        }

        private static string GetDataObjectFileName(Type type)
        {
            return type.Name + DATA_EXTENSION;
        }

        private static string GetCollectionFileName(Type type)
        {
            return type.Name + COLLECTION_EXTENSION;
        }

        /// <summary>
        /// The names of the entity data files of the type, without its copy files.
        /// </summary>
        private IEnumerable<string> GetEntityFiles(Type entityType)
        {
            // The search matches the "Name.*.dat" pattern. Only bare file names are returned
            // because callers pass them back through GetPath.
            return Directory.GetFiles(_dataPath, GetEntityFilePrefix(entityType) + "*" + DATA_EXTENSION)
                .Select(Path.GetFileName);
        }

        private void Write(string fileName, Action<BinaryWriter> write)
        {
            // File.Create truncates an existing file, and disposing the writer flushes and closes
            // it.
            using (var bw = new BinaryWriter(File.Create(GetPath(fileName))))
            {
                bw.Write(DATA_VERSION);
                write(bw);
            }
        }

        /// <summary>
        /// Fills the object from the file; false when the file is missing.
        /// </summary>
        private bool Read(string fileName, IBinarySerializable data)
        {
            return Read(fileName, (br, version) => data.LoadFromStream(br, null, version));
        }

        /// <summary>
        /// Returns false when the file is missing.
        /// </summary>
        private bool Read(string fileName, Action<BinaryReader, int> read)
        {
            var path = GetPath(fileName);
            if (!File.Exists(path))
                return false;
            using (var br = new BinaryReader(File.OpenRead(path)))
            {
                // The version is read before the callback runs, so the loader starts at the first
                // field.
                read(br, br.ReadInt32());
            }
            return true;
        }
    }
}
