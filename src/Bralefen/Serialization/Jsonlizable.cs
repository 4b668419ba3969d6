/*
 * Interface whose one method hands an object's data to a JsonlizationInfo.
 */
namespace Bralefen.Serialization {
    public interface Jsonlizable {
        void GetObjectData(JsonlizationInfo info);
    }
}
