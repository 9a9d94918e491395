using Mivivik.Serialization;

namespace Mivivik.DomainModel
{
  /// <summary>
  /// An entity of the model. The storage manager writes and reads it as binary data.
  /// </summary>
  public interface IEntity : IBinarySerializable
  {
  }
}
