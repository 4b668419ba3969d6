namespace LanvaNix.Network
{
  /// <summary>
  /// Result of a handshake. OK (1) is the accepted case; AccessDenyReason shares these numbers.
  /// </summary>
  public enum PERMISSION_TYPE : byte
  {
    NOT_READY = 0,
    OK = 1,
    UNKNOWN_USER = 2,
    VERSION_FAILED = 3,
    USER_IP_IS_NOT_ALLOWED = 4,
    ACCOUNT_DISABLE = 5,
    ACCOUNT_HK = 6,
    NOT_SOBER = 7,
    NO_NICKNAME = 8,
  }

  public enum IgsStatus : byte
  {
    IGS_SUCCESS,
    IGS_FAILED,
    IGS_EOF,
  }

  /// <summary>
  /// States 2 to 5 run the timers and can be disconnected; the states from 6 up tear the link down.
  /// </summary>
  public enum TRANSMIT_STATUS : byte
  {
    NULL = 0,
    LOGIN = 2,
    RECV_SERVER_STATUS = 3,
    WAIT_READY = 4,
    READY = 5,
    DISCONNECT = 6,
    RECONNECT = 7,
    TIMEOUT = 8,
    LOGOUT = 9,
  }

  public enum PROTOCOL_CLIENT : byte
  {
    LOGIN = 1,
    ALIVE = 2,
    READY = 3,
  }

  public enum PROTOCOL_SERVER : byte
  {
    PERMISSION = 1,
    ALIVE = 2,
    LOGOUT = 3,
  }
}
