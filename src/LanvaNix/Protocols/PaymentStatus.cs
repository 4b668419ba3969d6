using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public class PaymentStatus : GtSerializable
  {
    public byte type { get; set; }
    public byte usufruct { get; set; }
    public int points { get; set; }
    public short year { get; set; }
    public ushort month { get; set; }
    public ushort day { get; set; }
    public ushort hour { get; set; }
    public ushort minute { get; set; }
    public ushort second { get; set; }

    public PaymentStatus()
    {
    }

    /// <summary>
    /// Written in declaration order. Year is a signed short, while month through second are
    /// unsigned, so both sides must use these exact widths.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<byte>(() => type);
      info.AddValue<byte>(() => usufruct);
      info.AddValue<int>(() => points);
      info.AddValue<short>(() => year);
      info.AddValue<ushort>(() => month);
      info.AddValue<ushort>(() => day);
      info.AddValue<ushort>(() => hour);
      info.AddValue<ushort>(() => minute);
      info.AddValue<ushort>(() => second);
    }
  }
}
