namespace Bralefen.Types
{
    /// <summary>
    /// Shares the numbers of LanvaNix.Network.PERMISSION_TYPE, so a denied permission casts straight
    /// to its reason; the reasons from 100 up are found by the client itself.
    /// </summary>
    public enum AccessDenyReason : byte
    {
        UNDEF = 0,
        UNKNOWN_USER = 2,
        INVALID_PROTOCOL_VERSION = 3,
        USER_IP_IS_NOT_ALLOWED = 4,
        ACCOUNT_DISABLE = 5,
        ACCOUNT_HK = 6,
        NOT_SOBER = 7,
        NO_NICKNAME = 8,
        UNKNOWN = 100,
        USER_NAME_IS_EMPTY = 101,
        HS_CODE_REQUIRED = 102,
    }

    public enum ChannelType : byte
    {
        UNDEF_CHANNEL = 0,
    }

    public enum ChatForbid : byte
    {
        RESERVED = 0,
    }

    public enum ChatStyle : byte
    {
        NORMAL = 0,
    }

    public enum ChatType : byte
    {
        ROOM_CHAT = 0,
        MAIL_ANNOUNCE = 1,
        MASTER_ANNOUNCE = 2,
        ANNOUNCE = 3,
        BROADCAST = 4,
    }

    public enum CountryId : byte
    {
        TAIWAN = 0,
        HONGKONG = 1,
        CHINA = 2,
    }

    public enum CurrencyType : byte
    {
        UNKNOWN = 0,
    }

    public enum GameServerType : byte
    {
        UNDEF = 0,
    }

    public enum Gender : byte
    {
        FEMALE = 0,
    }

    public enum Zodiac : byte
    {
        ARIES = 0,
    }

    public enum QueryCareerStatsResult : byte
    {
        UNDEFINED = 0,
    }

    /// <summary>
    /// The values sent fit the byte index of a redirect; MAX is never sent.
    /// </summary>
    public enum ServiceType : int
    {
        NONE = 0,
        SYSTEM = 1,
        MESSAGE = 2,
        ADMIN = 3,
        FINANCE = 4,
        INVENTORY = 5,
        MAX = 6,
    }

    public enum ServiceEventType : byte
    {
        MAX = 255,
    }

    public enum UserBenefitType : byte
    {
        UNVERIFIED = 0,
    }

    public enum UserClientType : byte
    {
        UNDEF = 0,
        FLASH = 1,
        UNITY = 2,
    }

    /// <summary>
    /// The numbers are the two-digit login prefixes; every value fits the byte client id.
    /// </summary>
    public enum WebDomainType : byte
    {
        UNDEFINED = 0,
        GAMETOWER = 1,
        HINET = 2,
        PCHOME = 3,
        HK_NOW = 5,
        SEEDNET = 6,
        GAMEBASE = 8,
        FACEBOOK = 9,
        YAHOO = 10,
        GAMER = 11,
        I_GAMER = 12,
        MORE_GAME = 13,
        PCHOME_GAME = 14,
        MSN = 15,
        BEANFUN = 16,
        NEW_WORLD_IMEDIA = 17,
        IN_GAME_113 = 18,
        WAYI = 19,
        QQ = 20,
        GAMETOWER_WEB = 21,
    }

    public class Proclaim
    {
        public Color color { get; set; }
        public string message { get; set; }
        public byte style { get; set; }
    }
}
