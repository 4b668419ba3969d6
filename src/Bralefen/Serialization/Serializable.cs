/*
 * Interface with the same single GetObjectData(SerializationInfo) method that GtSerializable
 * declares.
 */
#pragma warning disable 3011 // compiler warning suppression

namespace Bralefen.Serialization {
    public interface Serializable {
        void GetObjectData(SerializationInfo info);
    }
}
