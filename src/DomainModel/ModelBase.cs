/*
 * Keeps the in-memory entity collections of a package in step with local data files and an Index.
 * InitData fills the collections from a package, overlays the editable ones with file data through
 * Load, and then rebuilds the Index from scratch. MergeData later folds a newer package into the
 * same collections item by item. Save, Delete, Reload and the undo pair write through the
 * StorageManager and then update the collection and the Index, so both must be injected through
 * SetupDependencies before any of them runs. Dispose empties the collections and the Index and
 * clears IsLoaded.
 */
using Mivivik.DomainModel.Packages;
using Mivivik.DomainRelations;
using Mivivik.Enumerations;
using Mivivik.Helpers;
using Mivivik.Logging;
using Mivivik.Serialization;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivivik.DomainModel
{
    public class ModelBase : EntityTreePackage, IModel, IDisposable
    {
        #region Protected Fields

        /// <summary>
        /// Lookup structure over all embedded items. InitData clears and refills it, and the
        /// single-item operations keep it current through AddToAll, BuildReferences, Replace and
        /// Delete.
        /// </summary>
        protected Index Index;

        protected IStorageManager StorageManager;

        #endregion Protected Fields

        /// <summary>
        /// Setups the dependencies.
        /// </summary>
        /// <param name="storageManager">The storage manager.</param>
        /// <param name="index">The index.</param>
        [InjectionMethod]
        public void SetupDependencies(
            IStorageManager storageManager,
            Index index)
        {
            // Called by the Unity container after construction; until then both fields are null,
            // and the data operations below use them without checks.
            StorageManager = storageManager;
            Index = index;
        }

        #region IModel Members

        private bool _isLoaded;

        /// <summary>
        /// Becomes true only at the end of InitData and false again in Dispose; MergeData leaves it
        /// as it is.
        /// </summary>
        public bool IsLoaded
        {
            get { return _isLoaded; }
            private set { _isLoaded = value; }
        }

        /// <summary>
        /// Inits data from embeed package.
        /// </summary>
        /// <param name="package">The package.</param>
        public void InitData(IEntityTreePackage package)
        {
            // Adds each embedded type's items from the package to this model's collection of that
            // type.
            foreach (var type in package.EmbeededTypes)
            {
                GetEmbeedings(type).AddRange(package.GetEmbeedings(type));
            }
            // Only editable collections are overlaid with locally stored changes; see Load for
            // which file items win over the package date.
            foreach (IEntityCollection col in Embeedings.Where(col => col.IsEditable))
            {
                Load(col.ItemType, package.Date);
            }
            // The Index is rebuilt from every collection after loading, so it holds both package
            // and file items. References are built only after all items are indexed, so
            // cross-references can resolve whatever order the types come in.
            Index.Clear();
            foreach (IEntityCollection embeed in Embeedings)
            {
                Index.AddToAll(embeed, true);
            }
            Index.BuildReferences();
            // The hook runs before IsLoaded turns true, so overrides see complete, indexed data.
            OnAfterInitData();
            IsLoaded = true;
        }

        /// <summary>
        /// Merges the data.
        /// </summary>
        /// <param name="package">The package.</param>
        public void MergeData(IEntityTreePackage package)
        {
            // Both sides are sorted by natural order and walked together. The handlers are, in
            // order, for an item on both sides, an item only in the model (left untouched) and an
            // item only in the package (added, indexed and given references).
            foreach (var type in package.EmbeededTypes)
            {
                var oldCollection = GetEmbeedings(type);
                var collection = package.GetEmbeedings(type);
                DataHelper.OrderedIteration<ICreatableEntity, ICreatableEntity>(
                    oldCollection.Items
                        .OrderBy(i => i)
                        .Cast<ICreatableEntity>()
                        .ToArray(),
                    collection.Items
                        .OrderBy(i => i)
                        .Cast<ICreatableEntity>(),
                    (oldItem, newItem) => oldItem.CompareTo(newItem),
                    (oldItem, newItem) =>
                    {
                        // Only a local item in Edited state is kept; every other state ends in
                        // ReplaceItem, including SendToServer whether or not the server copy
                        // predates package.Date.
                        if (oldItem.State == EntityState.SendToServer &&
                            newItem.LastChanged < package.Date)
                        {
                            ReplaceItem(oldItem, newItem, oldCollection);
                            return;
                        }
                        // A local item in Edited state keeps its unsent changes.
                        if (oldItem.State == EntityState.Edited)
                        {
                            return;
                        }
                        ReplaceItem(oldItem, newItem, oldCollection);
                    },
                    (oldItem) => { },
                    newItem =>
                    {
                        oldCollection.Add(newItem);
                        Index.AddToAll(newItem);
                        Index.BuildReferences(newItem);
                    });
            }
        }

        /// <summary>
        /// Swaps the old instance for the new one in the collection and lets the Index move its
        /// entries to the new object, so later lookups return the package version.
        /// </summary>
        private void ReplaceItem(
            ICreatableEntity oldItem,
            ICreatableEntity newItem,
            IEntityCollection oldCollection)
        {
            oldCollection.Remove(oldItem);
            oldCollection.Add(newItem);
            Index.Replace(oldItem, newItem);
        }

        /// <summary>
        /// Overridable hook for subclasses to work on the data once InitData has indexed
        /// everything; it does nothing by default.
        /// </summary>
        protected virtual void OnAfterInitData() { }

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Delete<TEntity>(TEntity item)
            where TEntity: class, ICreatableEntity
        {
            // A null item is ignored.
            if (item == null)
                return;
            switch (item.State)
            {
                // An item that was never sent is removed outright: its data file, its collection
                // entry and its Index entries.
                case EntityState.New:
                    StorageManager
                        .DeleteDataFile(item);
                    var collection = GetEmbeedings<TEntity>();
                    if (collection.Contains(item))
                    {
                        collection
                            .Remove(item);
                    }
                    Index
                        .Delete<TEntity>(item);
                    break;
                // Any other state is marked deleted and goes through Save, which writes its file
                // and refreshes the collection and the Index instead of dropping the item.
                default:
                    item.MarkDeleted();
                    Save(item);
                    break;
            }
        }

        /// <summary>
        /// Removes every trace of TEntity: all its data files, its collection contents and its
        /// Index entries. Unlike Delete, it does not look at item state.
        /// </summary>
        public void DeleteAll<TEntity>()
            where TEntity : ICreatableEntity
        {
            StorageManager.DeleteDataFiles<TEntity>();
            var collection = GetEmbeedings<TEntity>();
            collection.Clear();
            Index.DeleteAll<TEntity>();
        }

        /// <summary>
        /// Loads the collection of TEntity from its data files.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity.</typeparam>
        /// <param name="serverDate">The server date.</param>
        public void Load<TEntity>(DateTime serverDate)
             where TEntity: class, ICreatableEntity, IComparable<TEntity>, new()
        {
            Load(typeof(TEntity), serverDate);
        }

        /// <summary>
        /// Reads one type's stored changes from its data files and walks them, sorted, against the
        /// current collection. File items with no match are added, and items found only in the
        /// collection stay as they are (null handler).
        /// </summary>
        public void Load(Type entityType, DateTime serverDate)
        {
            var changes = StorageManager.LoadDataFromFiles(entityType);
            Log.Trace("Načteno ze souborů {0} objektů typu {1}.", changes.Count(), entityType.Name);
            var collection = GetEmbeedings(entityType);
            int added = 0;
            int replaced = 0;
            DataHelper.OrderedIteration<ICreatableEntity, ICreatableEntity>(
                collection.Items
                    .OrderBy(i => i)
                    .Cast<ICreatableEntity>()
                    .ToArray(),
                changes.OrderBy(i => i),
                (f, s) => f.CompareTo(s),
                (f, s) =>
                {
                    // A file copy at SendToServer or a later state that was last changed before
                    // serverDate is already covered by the server data, so its file is deleted and
                    // the collection item kept. Otherwise the file copy replaces the collection
                    // item.
                    if (s.State >= EntityState.SendToServer &&
                        s.LastChanged < serverDate)
                    {
                        StorageManager.DeleteDataFile(s);
                        return;
                    }
                    collection.Remove(f);
                    collection.Add(s);
                    replaced += 1;
                },
                null,
                s =>
                {
                    collection.Add(s);
                    added += 1;
                });
            Log.Trace("Do kolekce typu {0} ze souboru přidáno {1}, nahrazeno {2}",
                entityType.Name, added, replaced);
        }

        /// <summary>
        /// Saves the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Save<TEntity>(TEntity item)
            where TEntity : ICreatableEntity
        {
            // A transient item gets a fresh Id first, so its data file and Index entries have a
            // key.
            if (item.IsTransient)
            {
                item.Id = DataHelper.GenerateId();
            }
            // New and Paused keep their state; any other state becomes Edited, which MergeData
            // then protects from server data.
            if (item.State != EntityState.New &&
                item.State != EntityState.Paused)
            {
                item.State = EntityState.Edited;
            }
            StorageManager.SaveDataToFile(item);
            var collection = GetEmbeedings<TEntity>();
            // Adding only when absent prevents duplicates; an item already present just raises the
            // collection's change notification.
            if (!collection.Contains(item))
            {
                collection
                    .Add(item);
            }
            else
            {
                collection.RaiseChanged();
            }
            Index.AddToAll(item);
            Index.BuildReferences(item);
            // Deleting the undo copy last means a successful save discards the state captured by
            // PrepareUndo.
            StorageManager.DeleteCopyFile(item);
        }

        /// <summary>
        /// Writes a copy of the item before it is edited, so Undo can restore it. Like Save, it
        /// assigns an Id to a transient item so the copy file has a key.
        /// </summary>
        public void PrepareUndo<TEntity>(TEntity item)
           where TEntity : ICreatableEntity
        {
            if (item.IsTransient)
            {
                item.Id = DataHelper.GenerateId();
            }
            StorageManager.SaveCopyToFile(item);
        }

        /// <summary>
        /// Reloads the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Reload<TEntity>(TEntity item)
            where TEntity : ICreatableEntity
        {
            // Overwrites the item from its data file and rebuilds its references. If the reloaded
            // state is SendToServer or later, the data file is then deleted.
            StorageManager.LoadDataFromFile(item);
            Index.BuildReferences(item);
            if (item.State >= EntityState.SendToServer)
            {
                StorageManager.DeleteDataFile(item);
            }
        }

        /// <summary>
        /// Undoes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Undo<TEntity>(TEntity item)
            where TEntity : ICreatableEntity
        {
            // Restores the item from the copy written by PrepareUndo and then deletes that copy;
            // the collection and the Index are not touched here.
            StorageManager.LoadCopyFromFile(item);
            StorageManager.DeleteCopyFile(item);
        }
        #endregion IModel Members

        /// <summary>
        /// Lets go of the collections and the index; the model is no longer loaded.
        /// </summary>
        public void Dispose()
        {
            // Clears the base package first. Index is checked for null because Dispose may run
            // before SetupDependencies.
            Clear();
            if (Index != null)
                Index.Clear();
            IsLoaded = false;
        }
    }
}
