using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public class NmEncodeLoginResult : GtSerializable
  {
    public int comeFromNo { get; set; }
    public byte type { get; set; }
    public string result { get; set; }

    public NmEncodeLoginResult()
    {
      comeFromNo = 0;
      type = 0;
      result = string.Empty;
    }

    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<int>(() => comeFromNo);
      info.AddValue<byte>(() => type);
      // Result is narrow text capped at ConstValue.NM_ENCODE_RESULT_SIZE, written after an int and
      // a byte.
      info.AddValue<string>(() => result, StringType.NARROW, (short)ConstValue.NM_ENCODE_RESULT_SIZE);
    }
  }
}
