using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public class CentralServerStatus : GtSerializable
  {
    private const short NAME_LENGTH = 32;
    /// <summary>
    /// The longest dotted IPv4 text is 15 characters, which fits within 16.
    /// </summary>
    private const short IP_LENGTH = 16;

    public string name { get; set; }
    public string ip { get; set; }
    public int port { get; set; }
    public int population { get; set; }

    public CentralServerStatus()
    {
      name = string.Empty;
      ip = "0.0.0.0";
      port = 0;
      population = 0;
    }

    /// <summary>
    /// Name and ip are fixed narrow text, followed by port and population as ints, in this order.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<string>(() => name, StringType.NARROW, NAME_LENGTH);
      info.AddValue<string>(() => ip, StringType.NARROW, IP_LENGTH);
      info.AddValue<int>(() => port);
      info.AddValue<int>(() => population);
    }
  }
}
