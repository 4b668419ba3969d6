/*
 * Byte-sized protocol numbers for the client. They include the friend relations and user states
 * that FriendListModel applies, the legacy login and verify server commands, and the message
 * service's commands to the user, numbered 1 to 24.
 */
namespace LanvaNix.Protocols
{
  public enum FriendRelation : byte
  {
    /// <summary>
    /// FriendListModel treats a change to this relation as ending the friendship and removes the
    /// friend.
    /// </summary>
    FRIEND_NONE = 0,
  }

  public enum UserState : byte
  {
    NONE = 0,
    /// <summary>
    /// Set by FriendListModel on a friend's login notice; a logout puts the friend back to NONE.
    /// </summary>
    IG_ONLINE = 1,
  }

  public enum GtSexual : byte
  {
    NONE = 0,
  }

  /// <summary>
  /// Legacy login server to client. The client's own requests are the numbers 11, 12 and 30.
  /// </summary>
  public enum Gt1LoginProtocol : byte
  {
    L2C_SERVER_STATUS = 13,
    L2C_PAYMENT_TYPE = 14,
    L2C_CONNECTION_TRANSFER_ACK = 15,
    L2C_PERMIT_TRANSFER = 16,
    L2C_RESUME_PLAY_FAILURE = 31,
  }

  public enum LegacyVerifyProtocol : byte
  {
    HS_GAME2C_ENCODE = 20,
    HS_GAME2C_ENCODE_PIC = 21,
    HS_GAME2C_ENCODE_SUCCESS = 22,
    HS_GAME2C_ENCODE_FAILED = 23,
  }

  public enum GtMessageServiceToUserCommandType : byte
  {
    PLAYER_LOGIN = 1,
    PLAYER_LOGOUT = 2,
    PLAYER_BASE_DATA = 3,
    FRIEND_LIST = 4,
    ADD_FRIEND = 5,
    CHANGE_RELATION = 6,
    SEND_MAIL_LIST = 7,
    SEND_MAIL_CONTENT = 8,
    SEND_MAIL_COUNT = 9,
    SEND_MAIL_NEW = 10,
    MAIL_ERROR = 11,
    MAIL_SUCCESS = 12,
    SEND_WHISPER = 13,
    WHISPER = 14,
    GROUP_LIST = 15,
    HAVE_MAIL = 16,
    FRIEND_MEMO_LIST = 17,
    QUERY_ADD_FRIEND = 18,
    CREATE_GROUP = 19,
    DELETE_GROUP = 20,
    RENAME_GROUP = 21,
    MAINTAIN_GROUP_MEMBER = 22,
    SEND_MAIL = 23,
    CHANGE_STATE = 24,
  }
}
