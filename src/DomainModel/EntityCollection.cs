/*
 * List-backed collection in which each untyped IEntity member casts its argument to TEntity, so an
 * item of another type throws InvalidCastException. Add, Remove, AddRange and Clear change the
 * list first and then call RaiseChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivivik.DomainModel
{
    /// <summary>
    /// List-backed entity collection. A caller that has only the type makes one with
    /// Activator.CreateInstance(typeof(EntityCollection&lt;&gt;).MakeGenericType(type)).
    /// </summary>
    public class EntityCollection<TEntity> : IEntityCollection<TEntity>
        where TEntity : IEntity
    {
        private readonly List<TEntity> _items = new List<TEntity>();

        public event EventHandler Changed;

        public Type ItemType
        {
            get { return typeof(TEntity); }
        }

        public bool IsEditable
        {
            // The answer depends only on the type argument. For example, EntityCollection<Note>
            // with Note implementing ICreatableEntity gives true.
            get { return typeof(ICreatableEntity).IsAssignableFrom(typeof(TEntity)); }
        }

        public IEnumerable<IEntity> Items
        {
            // Items is a lazy cast over the live list. Changing the collection while it is being
            // enumerated makes the enumeration throw InvalidOperationException.
            get { return _items.Cast<IEntity>(); }
        }

        public void Add(IEntity item)
        {
            _items.Add((TEntity)item);
            RaiseChanged();
        }

        public void Remove(IEntity item)
        {
            // Changed is raised even when the item was not in the list.
            _items.Remove((TEntity)item);
            RaiseChanged();
        }

        public bool Contains(IEntity item)
        {
            return _items.Contains((TEntity)item);
        }

        public void AddRange(IEntityCollection collection)
        {
            _items.AddRange(collection.Items.Cast<TEntity>());
            RaiseChanged();
        }

        public void Clear()
        {
            _items.Clear();
            RaiseChanged();
        }

        public void RaiseChanged()
        {
            // With no subscribers, Changed is null and nothing is raised.
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}
