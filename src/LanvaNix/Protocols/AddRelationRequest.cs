using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
  public sealed class AddRelationRequest : GtSerializable
  {
    /// <summary>
    /// The friend name is written as narrow text, limited to 15.
    /// </summary>
    private const short FRIEND_NAME_MAX_LENGTH = 15;

    public UserName user { get; private set; }
    public string friendName { get; private set; }
    public FriendRelation relation { get; private set; }

    public AddRelationRequest() : this(new UserName(), string.Empty, 0) { }
    public AddRelationRequest(UserName user, string friendName, FriendRelation relation)
    {
      this.user = user;
      this.friendName = friendName;
      this.relation = relation;
    }

    /// <summary>
    /// Wire order is user, friend name, then relation. Reordering breaks the peer's reading.
    /// </summary>
    public void GetObjectData(SerializationInfo info)
    {
      info.AddValue<UserName>(() => user);
      info.AddValue<string>(() => friendName, StringType.NARROW, FRIEND_NAME_MAX_LENGTH);
      info.AddValue<FriendRelation>(() => relation);
    }
  }
}
