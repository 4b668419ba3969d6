/*
 * Declares a byte-sized image type whose only defined value is UNKNOWN.
 */
namespace Bralefen.User.Inventory
{
    public enum ImageType : byte
    {
        UNKNOWN = 0,
    }
}
