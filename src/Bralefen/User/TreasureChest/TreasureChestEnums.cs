namespace Bralefen.User.TreasureChest
{
    /// <summary>
    /// Kinds run from 0 to 5, NONE (0) standing for every kind; MAX is "nothing requested".
    /// </summary>
    public enum TreasureChestKind : byte
    {
        NONE = 0,
        MAX = 6,
    }

    /// <summary>
    /// Numbered as TreasureChestKind.
    /// </summary>
    public enum ChestKeyKind : byte
    {
        NONE = 0,
    }

    public enum TreasureChestActionType : byte
    {
    }

    /// <summary>
    /// Any result other than SUCCESS (0) is a failure.
    /// </summary>
    public enum TreasureChestOperationAckType : byte
    {
        SUCCESS = 0,
        UNDEF = 0xFF,
    }

    public enum TreasureModelArea : byte
    {
        NORMAL = 0,
        TEMPORARY,
        EXPIRED,
        UNKNOWN,
    }

    /// <summary>
    /// Single bits of the model's ready mask.
    /// </summary>
    public enum TreasureModelFlag : uint
    {
        SERVER_TIME = 1,
        MAX_GRID = 2,
        CHESTS = 4,
        KEYS = 8,
        TRADING_LIST = 16,
    }
}
