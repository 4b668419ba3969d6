using Bralefen.Serialization;
using LanvaNix.Network;
using System.IO;

namespace LanvaNix.Protocols
{
  // 効率化のためにあまりGtSerializer使わないように
  public class LoginTransferPermission : CustomizeSerializable
  {
    public PERMISSION_TYPE permission { get; private set; }
    public string content { get; private set; } // REMOTE_ADDR

    public LoginTransferPermission()
    {
      permission = PERMISSION_TYPE.NOT_READY;
      content = string.Empty;
    }

    #region CustomizeSerializable メンバー

    public void Serialize(Stream stream)
    {
      // Each field is preceded by an alignment step for its type: PERMISSION_TYPE for permission,
      // and short for the string.
      Serializer.AdjustGtAlignment(stream, permission);
      Serializer.Serialize(stream, permission);

      Serializer.AdjustGtAlignment(stream, (short)content.Length);
      Serializer.Serialize(stream, content, StringType.WIDE_UTF8);
    }

    public void Deserialize(Stream stream)
    {
      {
        PERMISSION_TYPE data = PERMISSION_TYPE.NOT_READY;
        Serializer.AdjustGtAlignment(stream, data);
        Serializer.Deserialize(stream, ref data);
        permission = data;
      }
      {
        string data = string.Empty;
        Serializer.AdjustGtAlignment(stream, (short)data.Length);
        Serializer.Deserialize(stream, ref data, StringType.WIDE_UTF8);
        content = data;
      }
    }
    #endregion
  }
}
