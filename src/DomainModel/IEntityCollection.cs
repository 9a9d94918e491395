using System;
using System.Collections.Generic;

namespace Mivivik.DomainModel
{
  /// <summary>
  /// A collection of entities of one type. Every change raises Changed.
  /// </summary>
  public interface IEntityCollection
  {
    Type ItemType { get; }
    /// <summary>
    /// True when the items are ICreatableEntity, so local data files are loaded over them.
    /// </summary>
    bool IsEditable { get; }
    IEnumerable<IEntity> Items { get; }

    event EventHandler Changed;

    void Add(IEntity item);
    void Remove(IEntity item);
    bool Contains(IEntity item);
    void AddRange(IEntityCollection collection);
    void Clear();
    void RaiseChanged();
  }

  public interface IEntityCollection<TEntity> : IEntityCollection
    where TEntity : IEntity
  {
  }
}
