using Bralefen.Serialization;
using Bralefen.Types;

namespace LanvaNix.Protocols
{
  public class UserClientInfoV2 : GtSerializable
  {
    private const short USER_CLIENT_VERSION_LENGTH = 16;
    /// <summary>
    /// A colon-separated MAC address is 17 characters, which fits within 18.
    /// </summary>
    private const short MAC_ADDRESS_LENGTH = 18;

    public short gameKind { get; set; }
    public UserClientType type { get; set; }
    public byte variation { get; set; }
    public string version { get; set; }
    public string macAddress { get; set; }

    public UserClientInfoV2()
    {
      gameKind = 0;
      type = UserClientType.UNDEF;
      variation = 0;
      version = string.Empty;
      macAddress = string.Empty;
    }

    /// <summary>
    /// Wire order is gameKind, type, variation, version, then macAddress. Both strings are fixed
    /// narrow text.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<short>(() => gameKind);
      info.AddValue<UserClientType>(() => type);
      info.AddValue<byte>(() => variation);
      info.AddValue<string>(() => version, StringType.NARROW, USER_CLIENT_VERSION_LENGTH);
      info.AddValue<string>(() => macAddress, StringType.NARROW, MAC_ADDRESS_LENGTH);
    }
  }
}
