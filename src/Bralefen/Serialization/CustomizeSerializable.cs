/*
 * Contract for types that write and read their own data through a Stream.
 */
using System.IO;

namespace Bralefen.Serialization {
    public interface CustomizeSerializable {
        void Serialize(Stream stream);
        void Deserialize(Stream stream);
    }
}
