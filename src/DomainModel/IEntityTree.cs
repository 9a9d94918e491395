/*
 * Declares a tree of entities split into embedded collections, looked up by type alone, and
 * reference collections, looked up by type plus a name.
 */
using System;
using System.Collections.Generic;

namespace Mivivik.DomainModel
{
    public interface IEntityTree
    {
        IEnumerable<Type> EmbeededTypes { get; }
        IEnumerable<NamedType> ReferencedTypes { get; }

        IEnumerable<IEntityCollection> Embeedings { get; }
        IEnumerable<NamedEntityCollection> References { get; }

        IEntityCollection<TEntity> GetEmbeedings<TEntity>() where TEntity : IEntity;
        /// <summary>
        /// Unlike embedding lookups, a reference lookup needs a name, so one entity type can appear
        /// in several reference collections.
        /// </summary>
        IEntityCollection<TEntity> GetReferences<TEntity>(string referenceName) where TEntity : IEntity;

        IEntityCollection GetEmbeedings( Type colType );
        IEntityCollection GetReferences(Type colType, string name);
    }



}
