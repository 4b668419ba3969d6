namespace Bralefen.Protocols {
    /// <summary>
    /// The reason why a packet is dropped.
    /// </summary>
    public enum DropReason : byte {
        NO_REASON = 0,
        PACKET_TOO_BIG = 1,
        USER_NOT_FOUND = 2,
    }

    /// <summary>
    /// Values 0 to 63 are common replies, then the MIN/MAX markers mark out the scratch card (80 to
    /// 87), app store (96 to 111) and treasure chest (128 to 159) ranges. Checks against a range
    /// should include both MIN and MAX.
    /// </summary>
    enum FinanceServiceToUserCommandType : byte {
        IS_HAVE_NOT_GOTTON_PRIZEITEM = 11,  
        USER_PRIZES = 12,
        ATTAIN_TOTAL_ICOIN = 13,
        GET_PRIZEITEMS_RESULT = 14,
        REMOVE_PRIZES_RESULT = 15,
        SERVER_TIME = 16,
        NOTIFY_SYNC_MONEY_OK = 18,
        ATTAIN_TOTAL_MONEY = 19,
        COMMON_PROMOTION_REPLY = 32,
        COMMON_MAX = 63,
        SCC_MIN = 80,
        SCC_MAX = 87,
        APP_STORE_MIN = 96,
        APP_STORE_MAX = 111,
        TREASURE_CHEST_MIN = 128,
        /// <summary>
        /// This shares 128 with TREASURE_CHEST_MIN, so converting 128 to a name may give either
        /// member.
        /// </summary>
        TREASURE_CHEST_REQUEST_MAX_GRID_ACK = 128, // update maximum chest grids
        TREASURE_CHEST_REQUEST_CHESTS_ACK = 129, // request chest list
        TREASURE_CHEST_REQUEST_KEYS_ACK = 130, // request key list
        TREASURE_CHEST_REQUEST_TRADING_LIST_ACK = 131, // request self selling chest request
        TREASURE_CHEST_DELETE_CHEST_ACK = 132, // delete chest 
        TREASURE_CHEST_OPEN_CHEST_ACK = 133, // open chest by key
        TREASURE_CHEST_MOVE_CHEST_ACK = 134, // move chest
        TREASURE_CHEST_BUY_CHEST_ACK = 135,  // buy chest
        TREASURE_CHEST_SELL_CHEST_ACK = 136,  // establish selling chest
        TREASURE_CHEST_CANCEL_SELL_CHEST_ACK = 137, // cancel selling chest
        TREASURE_CHEST_SOLD_NOTIFY = 138, // notify sold
        TREASURE_CHEST_GRID_ADDED_NOTIFY = 139, // notify that the grid for chest has been added
        TREASURE_CHEST_TRADING_EXPIRED_NOTIFY =  140,// if chest selling expired, this event will be notified 
        TREASURE_CHEST_MAX = 159,
    }

    enum FinanceUserToServiceCommandType : byte {
        LISTENER_READY = 11,
        QUERY_PRIZES = 12,
        REQUEST_GET_PRIZEITEMS = 13,
        REMOVE_PRIZES = 14,
        QUERY_TIME = 15,
        GET_ICOIN_RESULT_ACK = 16,
        LISTENER_READY_MODE = 17,
        COMMON_PROMOTION_QUERY = 32,
        COMMON_MAX = 63,
        SCC_MIN = 80,
        SCC_MAX = 87,
        APP_STORE_MIN = 96,
        APP_STORE_MAX = 111,
        TREASURE_CHEST_MIN = 128,
        /// <summary>
        /// Chest requests 128 to 137 have the same numbers as their matching acknowledgements in
        /// FinanceServiceToUserCommandType.
        /// </summary>
        TREASURE_CHEST_REQUEST_MAX_GRID = 128,
        TREASURE_CHEST_REQUEST_CHESTES = 129,
        TREASURE_CHEST_REQUEST_KEYS = 130,
        TREASURE_CHEST_REQUEST_TRADING_LIST = 131,
        TREASURE_CHEST_DELETE_CHEST = 132,
        TREASURE_CHEST_OPEN_CHEST = 133,
        TREASURE_CHEST_MOVE_CHEST = 134,
        TREASURE_CHEST_BUY_CHEST = 135,
        TREASURE_CHEST_SELL_CHEST = 136,
        TREASURE_CHEST_CANCEL_SELL_CHEST =137,
        TREASURE_CHEST_MAX =159,
    }

    /// <summary>
    /// These codes are int, but they sit inside the SCC range 80 to 87, so each one fits in a byte.
    /// </summary>
    enum FinanceServiceToUserScratchCardCommand : int {
        REPLY_NEXT_CARD = 80,
        PERMIT_CLAIM_NEXT = 81,
        PERMIT_CLAIM_ALL = 82,
        DEMAND_WEB_PRIZE = 83,
        MAX = 87,
    }

    enum UserToFinanceServiceScratchCardCommand : int {
        QUERY_NEXT_CARD = 80,
        CLAIM_NEXT_PRIZE = 81,
        CLAIM_ALL_PRIZE = 82,
        AGREE_WEB_PRIZE = 83,
        MAX = 87,
    }

    /// <summary>
    /// CLAIM_OK is 0, so a default-initialized value reads as success.
    /// </summary>
    public enum ScratchCardPermissionType : int {
        CLAIM_OK = 0,
        QUERY_NO_CARD = 1,
        CLAIM_FAIL = 2,
        CLAIM_DB_ERROR = 3,
        CLAIM_WEB_PRIZE = 4,
    }

    /// <summary>
    /// Codes 10 to 12 are the same in both directions. Replies from the game add 0 for service
    /// events and 1 for expel.
    /// </summary>
    enum UserToGamePassCommandType : byte {
        CHATROOM = 10,
        ROULETTE = 11,
        RANKING = 12,
    }

    enum GameToUserPassCommandType : byte {
        NOTIFY_SERVICE_EVENTS = 0,   // notification of several events, such as the maintenance notification
        EXPEL = 1,    // DropReason
        CHATROOM = 10,
        ROULETTE = 11,
        RANKING = 12,
    }

    enum ServiceToUserPassCommandType : byte {
        NOTIFY_SERVICE_EVENTS = 0,
    }
}
