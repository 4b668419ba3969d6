namespace Bralefen.Common
{
    /// <summary>
    /// Mail requests to the message service, nested in its ICALLCALL command. Their codes follow
    /// GtMessageServiceToUserCommandType's, whose codes the whisper and friend requests use.
    /// </summary>
    public enum MessageType : byte
    {
        GetMailBaseREQ = 25,
        GetMailListREQ = 26,
        GetMailContentREQ = 27,
        UpdateMailREQ = 28,
        InsertMailREQ = 29,
        DeleteMailREQ = 30,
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
