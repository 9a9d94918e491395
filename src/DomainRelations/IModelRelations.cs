/*
 * Describes typed parent–child links between entities, each either an embedding or a named
 * reference, and a registry that lists the links a given type takes part in.
 */
using Mivivik.DomainModel;
using System;
using System.Collections.Generic;

namespace Mivivik.DomainRelations
{

  public interface IModelRelation
  {
    Type ChildType { get; }
    Type ParentType { get; }
    RelationType RelationType { get; }
    string Name { get; }

    void BuildRelations(IEnumerable<IEntity> parentCollection, IEnumerable<IEntity> childCollection);
    /// <summary>
    /// Both replace methods take the opposite side's collection as a mutable List rather than a
    /// read-only sequence.
    /// </summary>
    void ReplaceParent(IEntity oldItem, IEntity newItem, List<IEntity> childCollection);
    void ReplaceChild(IEntity oldItem, IEntity newItem, List<IEntity> parentCollection);
  }


  public enum RelationType
  {
    Embeeding,
    Reference
  }

  /// <summary>
  /// Lookups are split by relation kind and by which side of the link, parent or child, the given
  /// type occupies.
  /// </summary>
  public interface IModelRelations
  {
    IEnumerable<IModelRelation> GetEmbeedingsAsParent(Type parentType);
    IEnumerable<IModelRelation> GetEmbeedingsAsChild(Type childType);
    IEnumerable<IModelRelation> GetRelationsAsParent(Type parentType);
    IEnumerable<IModelRelation> GetRelationsAsChild(Type childType);
  }
}
