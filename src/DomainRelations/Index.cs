/*
 * Keeps one list of entities per runtime type and links those lists through the relations given by
 * IModelRelations. AddToAll fills the lists. BuildReferences runs each relation's BuildRelations
 * with the parent list and the child list. Replace swaps an item in its list and lets each
 * relation repoint its links. Delete and DeleteAll change only the lists and do not call any
 * relation. Relations are looked up by exact runtime type.
 */
using Mivivik.DomainModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivivik.DomainRelations
{
    /// <summary>
    /// Lists the model's entities by type and builds the relations between those lists.
    /// </summary>
    public class Index
    {
        private readonly IModelRelations _relations;

        /// <summary>
        /// Keys come from GetType(), so a Note is listed under Note and never under its base class.
        /// </summary>
        private readonly Dictionary<Type, List<IEntity>> _all = new Dictionary<Type, List<IEntity>>();

        public Index(IModelRelations relations)
        {
            _relations = relations;
        }

        public void Clear()
        {
            _all.Clear();
        }

        public void AddToAll(IEntity item)
        {
            // List.Contains uses Equals, not CompareTo, so a second object with the same Id is
            // still added.
            var all = GetAll(item.GetType());
            if (!all.Contains(item))
                all.Add(item);
        }

        /// <summary>
        /// With withEmbeedings, the embedded collections of items that are entity trees are added
        /// too, at every depth.
        /// </summary>
        public void AddToAll(IEntityCollection collection, bool withEmbeedings)
        {
            // With withEmbeedings, this recurses into each tree's embedded collections. Without
            // it, only the items of this one collection are listed.
            foreach (var item in collection.Items)
            {
                AddToAll(item);
                var tree = item as IEntityTree;
                if (withEmbeedings && tree != null)
                {
                    foreach (var embeed in tree.Embeedings)
                        AddToAll(embeed, true);
                }
            }
        }

        public void BuildReferences()
        {
            // The keys are copied first because GetAll inside the loop can add a child type's key,
            // and changing a dictionary while enumerating it throws.
            foreach (var type in _all.Keys.ToList())
            {
                // A relation whose child type was never added still runs, against an empty child
                // list.
                foreach (var relation in AsParent(type))
                    relation.BuildRelations(GetAll(type), GetAll(relation.ChildType));
            }
        }

        /// <summary>
        /// Builds the relations of one item, against the child list where its type is the parent
        /// and against the parent list where it is the child.
        /// </summary>
        public void BuildReferences(IEntity item)
        {
            var type = item.GetType();
            // The one-element array lets the same BuildRelations run on this item alone.
            var items = new[] { item };
            foreach (var relation in AsParent(type))
                relation.BuildRelations(items, GetAll(relation.ChildType));
            foreach (var relation in AsChild(type))
                relation.BuildRelations(GetAll(relation.ParentType), items);
        }

        public void Replace(IEntity oldItem, IEntity newItem)
        {
            var type = oldItem.GetType();
            var all = GetAll(type);
            // If oldItem was never listed, newItem is appended instead of replacing anything.
            var position = all.IndexOf(oldItem);
            if (position < 0)
                all.Add(newItem);
            else
                all[position] = newItem;
            // After the list swap, each relation where the type is the parent moves its children
            // to newItem, and each relation where it is the child replaces oldItem in its parents.
            foreach (var relation in AsParent(type))
                relation.ReplaceParent(oldItem, newItem, GetAll(relation.ChildType));
            foreach (var relation in AsChild(type))
                relation.ReplaceChild(oldItem, newItem, GetAll(relation.ParentType));
        }

        public void Delete<TEntity>(TEntity item)
            where TEntity : class, ICreatableEntity
        {
            // Only the item's own list changes; links already set on other entities stay as they
            // are.
            GetAll(item.GetType()).Remove(item);
        }

        public void DeleteAll<TEntity>()
            where TEntity : ICreatableEntity
        {
            GetAll(typeof(TEntity)).Clear();
        }

        /// <summary>
        /// Asking about an unknown type adds an empty list under that key.
        /// </summary>
        private List<IEntity> GetAll(Type type)
        {
            List<IEntity> all;
            if (!_all.TryGetValue(type, out all))
            {
                all = new List<IEntity>();
                _all.Add(type, all);
            }
            return all;
        }

        private IEnumerable<IModelRelation> AsParent(Type type)
        {
            // Embedding relations come before reference relations in the result.
            return _relations.GetEmbeedingsAsParent(type).Concat(_relations.GetRelationsAsParent(type));
        }

        private IEnumerable<IModelRelation> AsChild(Type type)
        {
            return _relations.GetEmbeedingsAsChild(type).Concat(_relations.GetRelationsAsChild(type));
        }
    }
}
