/*
 * Declares file storage for entities and binary-serializable objects: per-entity data and copy
 * files, whole collections, raw byte files, name lookup, and an Initialize method that takes a
 * data path.
 */
using Mivivik.DomainModel;
using System.Collections.Generic;

namespace Mivivik.Serialization
{
  public interface IStorageManager
  {
    bool FileExists(string fileName);
    void DeleteDataFile(ICreatableEntity entity);
    void DeleteCopyFile(ICreatableEntity entity);
    void DeleteDataFiles<TEntity>()
      where TEntity : ICreatableEntity;

    bool LoadCopyFromFile(ICreatableEntity entity);
    bool LoadDataFromFile(ICreatableEntity entity);
    /// <summary>
    /// These generic loads require new() so they can create the instance themselves; the
    /// bool-returning overloads above instead take an entity the caller already has.
    /// </summary>
    TEntity LoadEntityFromFile<TEntity> ()
      where TEntity : ICreatableEntity, new();

    TDataObject LoadDataFromFile<TDataObject> ()
      where TDataObject : IBinarySerializable, new();


    IEntityCollection<TEntity> LoadDataFromFiles<TEntity>()
      where TEntity : class, ICreatableEntity, new();

    IEntityCollection<TEntity> LoadEntityCollectionFromFile<TEntity>() 
      where TEntity : class, IEntity, new();

    IList<TEntity> LoadDataCollectionFromFile<TEntity>()
        where TEntity : class, IBinarySerializable, new();

    void SaveDataToFile(ICreatableEntity objToStore);
    void SaveCopyToFile(ICreatableEntity objToStore);
    void SaveDataToFile(string fileName, byte[] data);
    void SaveCollectionToFile<TEntity>(IList<TEntity> collection)
        where TEntity : IBinarySerializable;
    /// <summary>
    /// The two name methods are separate because entities and plain serializable objects are
    /// addressed by different types.
    /// </summary>
    string GetEntityFileName(ICreatableEntity entity);
    string GetDataObjectFileName(IBinarySerializable objToLoad);


    void Initialize(string dataPath);



    /// <summary>
    /// Non-generic variant for when the entity type is known only at runtime, returning an untyped
    /// list.
    /// </summary>
    IList<ICreatableEntity> LoadDataFromFiles(System.Type entityType);
      void DeleteDataFile<TDataObject>()
          where TDataObject : IBinarySerializable;
    }
}
