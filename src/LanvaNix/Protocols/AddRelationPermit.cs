using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public sealed class AddRelationPermit : GtSerializable
  {
    // エラー時にはUserNameだけ有効・FriendDataはなし。
    public UserName user { get; private set; }
    public FriendData_IG friend { get; private set; }

    public AddRelationPermit() : this(new UserName(), new FriendData_IG()) { }
    public AddRelationPermit(UserName user, FriendData_IG friend)
    {
      this.user = user;
      this.friend = friend;
    }

    /// <summary>
    /// Written as user, then friend. Changing this order changes the wire layout.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<UserName>(() => user);
      info.AddValue<FriendData_IG>(() => friend);
    }
  }
}
