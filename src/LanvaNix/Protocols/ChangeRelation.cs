using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public sealed class ChangeRelation : GtSerializable
  {
    public UserName user { get; private set; }
    public UserName friend { get; private set; }
    public FriendRelation relation { get; private set; }

    public ChangeRelation() : this(new UserName(), new UserName(), 0) { }
    public ChangeRelation(UserName user, UserName friend, FriendRelation relation)
    {
      this.user = user;
      this.friend = friend;
      this.relation = relation;
    }

    /// <summary>
    /// Both names share the UserName layout. Swapping user and friend would still parse but change
    /// the meaning.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<UserName>(() => user);
      info.AddValue<UserName>(() => friend);
      info.AddValue<FriendRelation>(() => relation);
    }
  }
}
