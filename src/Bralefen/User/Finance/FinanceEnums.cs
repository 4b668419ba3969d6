namespace Bralefen.User.Finance
{
    /// <summary>
    /// Which prizes the client claims by itself; a mode is valid below 8.
    /// </summary>
    public enum AutoGetFlag : byte
    {
        NONE = 0,
        ICOIN = 1,
        GOLD = 2,
        ICOIN_AND_GOLD = 3,
    }

    public enum ClientSendRequest : byte
    {
        NULL = 0,
        GET,
        RECEIVE,
    }

    public enum HasNotGottenPrizeItemType : byte
    {
        NO_ITEM = 0,
        HAS_ICOIN = 1,
        HAS_ICOIN_OR_GOLD = 2,
        HAS_VITEM = 3,
    }

    public enum InsertType : byte
    {
        FRONT = 0,
        BACK,
    }

    public enum PageType : byte
    {
        NOT_YET = 0,
        ALREADY = 1,
        OVERDUE = 2,
    }

    /// <summary>
    /// SUCCESS has the number of ExchangeRequestResultType.SUCCESS; the two are compared as bytes.
    /// </summary>
    public enum RequestResultType : byte
    {
        NULL = 0,
        SUCCESS = 1,
        ERROR = 2,
    }

    public enum ExchangeRequestResultType : byte
    {
        SUCCESS = 1,
        ERROR = 2,
    }

    public enum SendRequestType : byte
    {
        SERVER_TIME = 0,
        FIRST_DATA,
        GET_ITEM,
        DELETE_ITEM,
        SEND_REQ_LOSS_REQ,
        NEED_REQ_FIRST_DATA,
        LOCK,
        REMOVE_LOCK,
        WAIT_RESULT,
    }
}
