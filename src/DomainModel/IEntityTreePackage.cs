/*
 * Extends the entity tree contract with a settable date property.
 */
using System;

namespace Mivivik.DomainModel
{
  public interface IEntityTreePackage : IEntityTree
  {
    DateTime Date { get; set; }
  }
}
