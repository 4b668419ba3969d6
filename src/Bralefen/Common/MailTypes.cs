namespace Bralefen.Common
{
    /// <summary>
    /// Mail and friend requests to the message service, nested in its ICALLCALL command. The
    /// service answers a friend request with ADD_FRIEND or CHANGE_RELATION, whose codes (5, 6) the
    /// mail requests already take on this side.
    /// </summary>
    public enum MessageType : byte
    {
        GetMailBaseREQ = 1,
        GetMailListREQ = 2,
        GetMailContentREQ = 3,
        UpdateMailREQ = 4,
        InsertMailREQ = 5,
        DeleteMailREQ = 6,
        AddRelationREQ = 7,
        ChangeRelationREQ = 8,
    }

    public enum MailSucessFailState : int
    {
        INSERT_SUCCESS = 0,
        DELETE_SUCCESS,
        INSERT_FAIL,
        DELETE_FAIL,
        GETCONTENT_FAIL,
        SELECT_NONE,
        SEND_TOOFAST,
        BOX_FULL,
        UPDATE_FAIL,
        GETCOUNT_FAIL,
        GETLIST_FAIL,
        TALK_FAIL,
        INDEX_FAIL,
        GETFLASH_FAIL,
        SELECT_SUCCESS,
        UPDATE_SUCCESS,
    }

    /// <summary>
    /// Sent in place of a mail count, so every value is negative.
    /// </summary>
    public enum MailFilckerType : int
    {
        FILCKER_OFF = -1,
        FLICKER_ON = -2,
        FILCKER_NORMAL_MAIL = -3,
    }

    /// <summary>
    /// Types 1 to 5 are system prize notices.
    /// </summary>
    public enum GT_MAIL_TYPE : byte
    {
        NORMAL = 0,
        ICALL = 6,
    }
}

namespace Bralefen.User.Message
{
    public enum IntDataType : int
    {
        MAILCOUNT = 0,
        FLASH_FOR_FLASH = 1,
    }
}
