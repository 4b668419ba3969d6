using Bralefen.Types;

namespace Bralefen.Protocols
{
    public enum ServiceUserState : byte
    {
        NONE = 0,
    }

    /// <summary>
    /// User to base server; each wraps a command as a RedirectContent under a game index or a
    /// service type.
    /// </summary>
    public enum UserToBaseCommandType : byte
    {
        REDIRECT_TO_GAME = 16,
        PASS_TO_GAME = 17,
        REDIRECT_TO_SERVICE = 18,
        PASS_TO_SERVICE = 19,
        FIND_THEMES = 20,
        QUERY_CAREER_STATS = 21,
        /// <summary>The game's name (narrow); the base answers GAME_INDEX.</summary>
        QUERY_GAME_INDEX = 30,
    }

    public enum UserToRankingCommandType : byte
    {
        QUERY_CURRENT_SCORE = 1,
        QUERY_WIN_SCORE = 2,
        QUERY_TOP3 = 3,
        QUERY_RESULT = 4,
    }

    public enum RankingToUserCommandType : byte
    {
        HAVE_RANKING = 1,
        MESSAGE = 2,
        RESULT = 3,
        TOP3 = 4,
        USER_CURRENT_SCORE = 5,
        WIN_SCORE = 6,
    }

    public enum GameToUserCommandType : byte
    {
        PASS_COMMAND = 12,
    }

    public enum AdminServiceCommandType : byte
    {
        SET_WHISPER_RESULT = 1,
        SET_USER_LOUD = 2,
    }

    public enum AdminServiceToUserCommandType : byte
    {
        RESPONSE_GAME_MASTER = 1,
        MASTER_CONNECT_USER = 2,
        WHISPER = 3,
        WHISPER_MISS = 4,
        MASTER_DISCONNECT = 5,
        MASTER_BUSY = 6,
        MASTER_FREE = 7,
        LOUD_USER = 8,
        WHISPER_REJECT = 9,
        MASTER_MUTE_USER = 10,
        MASTER_NOT_FOUND = 11,
    }

    public class AnnounceContent
    {
        public string sender { get; set; }
        public Color color { get; set; }
        public string message { get; set; }
        public byte style { get; set; }
    }
}

namespace Bralefen.Protocols
{
    /// <summary>
    /// Base server to user; commands from a game or a service come wrapped as a RedirectContent.
    /// </summary>
    public enum BaseToUserCommandType : byte
    {
        REDIRECT_FROM_GAME = 16,
        REDIRECT_FROM_SERVICE = 18,
        USER_PROFILE = 20,
        USER_STATUS = 21,
        USER_CREDIT = 22,
        SERVICE_LIST = 23,
        THEMES = 24,
        CAREER_STATS = 25,
        DAILY_REFILL = 26,
        /// <summary>The name (narrow) QUERY_GAME_INDEX sent, then that game's u32 index, uint.MaxValue if none.</summary>
        GAME_INDEX = 30,
    }
}
