/*
 * Signed byte status for a career stats reply, where SUCCESS is 0 and UNDEF is -1.
 */
namespace Bralefen.Protocols {
    public enum ReplyCareerStatsType : sbyte {
        UNDEF = -1,
        SUCCESS = 0,
        INVALID_GAME_NAME = 1,
        NOT_AVAILABLE = 2,
        GAME_SERVER_FAILED = 3,
    }
}
