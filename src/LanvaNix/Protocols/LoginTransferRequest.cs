using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public class LoginTransferRequest : GtSerializable   
  {
    public NmEncodeLoginResult encode { get; set; }
    public UserClientInfoV2 userClientInfo { get; set; }

    public LoginTransferRequest()
    {
      encode = new NmEncodeLoginResult();
      userClientInfo = new UserClientInfoV2();
    }

    /// <summary>
    /// Wire order is the encoded login result, followed by the client info.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<NmEncodeLoginResult>(() => encode);
      info.AddValue<UserClientInfoV2>(() => userClientInfo);
    }
  }
}
