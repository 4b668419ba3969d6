/*
 * Byte command codes for the message service in both directions, and a reason code for rejected
 * content.
 */
namespace Bralefen.Protocols {
    /// <summary>
    /// Codes fall in bands: 0–1 for muting, 64–67 for call, friend and group notices, 129–132 for
    /// game theme chat.
    /// </summary>
    public enum MessageServiceToUserCommandType : byte {
        UNMUTE = 0,
        MUTE_DEADLINE = 1,
        ICALLCALL_COMMAND = 64,
        FRIEND_LOGIN_NOTIFY = 65,
        FRIEND_LOGOUT_NOTIFY = 66,
        USER_GROUP_LIST = 67,
        GAME_THEME_CHAT = 129,
        GAME_THEME_WHISPER = 130,
        GAME_THEME_SEND_TOO_FAST = 131,
        GAME_THEME_FORBID = 132,
    }

    public enum MessageUserToServiceCommandType : byte {
        ICALLCALL_COMMAND = 0,
        GAME_THEME_CHAT = 6,
        GAME_THEME_WHISPER = 7,
    }

    public enum RejectReason : byte {
        TOO_LONG_CONTECT = 0,
        UNKNOWN = 1,
    }
}
