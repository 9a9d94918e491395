using Mivivik.Enumerations;
using Mivivik.Serialization;
using System;

namespace Mivivik.DomainModel
{
  /// <summary>
  /// An entity created and edited locally. Items are ordered and paired by CompareTo; a transient
  /// item gets its Id when it is first saved.
  /// </summary>
  public interface ICreatableEntity : IEntity, IWithLastChanged, IComparable
  {
    Guid Id { get; set; }
    bool IsTransient { get; }
    EntityState State { get; set; }

    void MarkDeleted();
  }
}
