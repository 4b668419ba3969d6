using Bralefen.Serialization;
using Bralefen.Types;

namespace LanvaNix.Protocols
{
  public class ResumePlayInfo : GtSerializable
  {
    public NmEncodeLoginResult encodeResult { get; set; }
    public short gameKind { get; set; }

    public ResumePlayInfo()
    {
    }

    /// <summary>
    /// The encoded login result is written first, then gameKind as a short.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<NmEncodeLoginResult>(() => encodeResult);
      info.AddValue<short>(() => gameKind);
    }
  }
}
