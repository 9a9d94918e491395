/*
 * Binary-serializable placeholder whose save and load both do nothing, so it writes and reads no
 * bytes.
 */
using System.IO;
using Mivivik.Logging;
using Mivivik.Serialization;

namespace Mivivik.DomainModel.Packages
{
    public class EmptyPackage : IBinarySerializable
    {
        public void SaveToStream(BinaryWriter bw)
        {
        }

        public void LoadFromStream(BinaryReader br, IEntity parent, int dataVersion)
        {
        }

    }
}
