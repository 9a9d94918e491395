/*
 * Lazily creates and caches entity collections. Embedded collections are keyed by type in a
 * dictionary; referenced collections are kept in a list and keyed by item type plus name. Every
 * collection is an EntityCollection of the requested type built through reflection, which is why
 * the typed getters can cast the untyped result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivivik.DomainModel.Packages
{
    /// <summary>
    /// Holds one embedded collection per type and one referenced collection per type and name.
    /// A collection asked for the first time is made empty and kept.
    /// </summary>
    public class EntityTreePackage : IEntityTreePackage
    {
        /// <summary>
        /// Keys are exact types, so a base type and its subclass get separate collections.
        /// </summary>
        private readonly Dictionary<Type, IEntityCollection> _embeedings =
            new Dictionary<Type, IEntityCollection>();

        /// <summary>
        /// A list is used because a reference is found by both type and name; each lookup scans the
        /// list.
        /// </summary>
        private readonly List<NamedEntityCollection> _references = new List<NamedEntityCollection>();

        public DateTime Date { get; set; }

        public IEnumerable<Type> EmbeededTypes
        {
            get { return _embeedings.Keys; }
        }

        public IEnumerable<NamedType> ReferencedTypes
        {
            // New NamedType objects are built every time this sequence is enumerated.
            get { return _references.Select(r => new NamedType(r.Collection.ItemType, r.Name)); }
        }

        public IEnumerable<IEntityCollection> Embeedings
        {
            get { return _embeedings.Values; }
        }

        public IEnumerable<NamedEntityCollection> References
        {
            get { return _references; }
        }

        public IEntityCollection<TEntity> GetEmbeedings<TEntity>() where TEntity : IEntity
        {
            // The cast holds because CreateCollection builds EntityCollection<TEntity>, which
            // implements IEntityCollection<TEntity>.
            return (IEntityCollection<TEntity>)GetEmbeedings(typeof(TEntity));
        }

        public IEntityCollection<TEntity> GetReferences<TEntity>(string referenceName) where TEntity : IEntity
        {
            return (IEntityCollection<TEntity>)GetReferences(typeof(TEntity), referenceName);
        }

        public IEntityCollection GetEmbeedings(Type colType)
        {
            IEntityCollection collection;
            // Asking twice for the same type returns the same instance, so changes made by one
            // caller are seen by all.
            if (!_embeedings.TryGetValue(colType, out collection))
            {
                collection = CreateCollection(colType);
                _embeedings.Add(colType, collection);
            }
            return collection;
        }

        public IEntityCollection GetReferences(Type colType, string name)
        {
            // Both parts of the key must match: the same name with another item type gets its own
            // collection.
            var reference = _references.FirstOrDefault(r => r.Collection.ItemType == colType && r.Name == name);
            if (reference == null)
            {
                reference = new NamedEntityCollection(name, CreateCollection(colType));
                _references.Add(reference);
            }
            return reference.Collection;
        }

        /// <summary>
        /// Lets go of every collection.
        /// </summary>
        protected void Clear()
        {
            // Callers that still hold an old collection keep its items, but the next request gets
            // a new empty one.
            _embeedings.Clear();
            _references.Clear();
        }

        private static IEntityCollection CreateCollection(Type colType)
        {
            // colType must implement IEntity, or MakeGenericType throws ArgumentException because
            // of the EntityCollection constraint.
            return (IEntityCollection)Activator.CreateInstance(
                typeof(EntityCollection<>).MakeGenericType(colType));
        }
    }
}
