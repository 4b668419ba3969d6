/*
 * Interface whose one method hands an object's data to a SerializationInfo.
 */
#pragma warning disable 3011 // compiler warning suppression

namespace Bralefen.Serialization {
    public interface GtSerializable {
        void GetObjectData(SerializationInfo info);
    }
}
