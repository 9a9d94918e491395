/*
 * Declares binary save and load, where loading also receives a parent entity and data version.
 */
using Mivivik.DomainModel;
using System.IO;


namespace Mivivik.Serialization
{
  public interface IBinarySerializable
  {
    void SaveToStream(BinaryWriter bw);
    void LoadFromStream(BinaryReader br, IEntity parent, int dataVersion);
  }
}
