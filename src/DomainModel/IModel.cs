/*
 * Declares a disposable model that is filled from an entity tree package through InitData and then
 * exposes its embedded collections by type.
 */
using Mivivik.DomainModel;
using System;
using System.Collections.Generic;

namespace Mivivik.DomainModel
{
  public interface IModel : IDisposable
  {

    bool IsLoaded { get; }

    IEnumerable<Type> EmbeededTypes { get; }




    void InitData(IEntityTreePackage package);


    IEntityCollection<TEntity> GetEmbeedings<TEntity>() where TEntity : IEntity;

    IEntityCollection GetEmbeedings(Type colType);
  }
}
