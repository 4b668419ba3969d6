/*
 * Serializable user records: profile, login domain, account status, credit and client key, plus a
 * lookup that maps domain codes to WebDomainType. Profile, domain info, status and client key each
 * offer a copy constructor that copies field by field. Every record lists its properties in
 * GetObjectData, and UserClientKey also lists them for JSON. GetWebDomainType is the decoder that
 * ConnectParameters.ToParameters applies to the first two characters of a login code.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;

    #region UserTypes

    public class UserProfile : Serializable
    {
        /// <summary>
        /// Defaults give empty names, a fresh AccountId and UserDomainInfo, ARIES and FEMALE.
        /// </summary>
        public UserProfile()
        {
            userName = string.Empty;
            nickname = string.Empty;
            accountId = new AccountId();
            zodiac =  Zodiac.ARIES;
            gender = Gender.FEMALE;
            domainInfo = new UserDomainInfo();
        }

        public UserProfile(UserProfile copy)
        {
            userName = copy.userName;
            nickname = copy.nickname;
            accountId = copy.accountId;
            zodiac = copy.zodiac;
            gender = copy.gender;
            // domainInfo gets a new UserDomainInfo, so later edits through its public setters do
            // not reach the source profile; the other members are assigned directly.
            domainInfo = new UserDomainInfo(copy.domainInfo);
        }

        public void GetObjectData(SerializationInfo info)
        {
            // userName is added as a narrow string and nickname as a wide one.
            info.AddValue(() => userName, StringType.NARROW);
            info.AddValue(() => nickname, StringType.WIDE);
            info.AddValue(()=>accountId);
            info.AddValue(()=>zodiac);
            info.AddValue(()=>gender);
            info.AddValue(()=>domainInfo);
        }

        public string userName
        {
            get; private set;
        }

        public string nickname
        {
            get; private set;
        }

        public AccountId accountId
        {
            get; private set;
        }

        public Zodiac zodiac
        {
            get; private set;
        }

        public Gender gender
        {
            get; private set;
        }

        public UserDomainInfo domainInfo
        {
            get; private set;
        }

        public string countryCode
        {
            get; private set;
        }
    }

    public class UserDomainInfo : Serializable
    {
        public UserDomainInfo()
        {
            type = WebDomainType.UNDEFINED;
            identifier = string.Empty;
        }

        /// <summary>
        /// Both members are copied directly, and strings are immutable, so the copy is independent
        /// of the source.
        /// </summary>
        public UserDomainInfo(UserDomainInfo copy)
        {
            type = copy.type;
            identifier = copy.identifier;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => type);
            info.AddValue(() => identifier, StringType.NARROW);
        }

        public WebDomainType type
        {
            get;
            set;
        }

        public string identifier
        {
            get;
            set;
        }
    }

    public class UserStatus : Serializable
    {
        public UserStatus()
        {
            verified = false;
            bonusPoints = 0;
            depositTimes = 0;
            depositRepayPoints = 0;
            monthlyFeed = false;
            // DateTime.MinValue is the placeholder for an unset expiry or deadline.
            monthlyFeedExpires = DateTime.MinValue;
            vipLevel = 0;
            isMute = false;
            muteDeadline = DateTime.MinValue;
        }

        public UserStatus(UserStatus copy)
        {
            verified = copy.verified;
            bonusPoints = copy.bonusPoints;
            depositTimes = copy.depositTimes;
            depositRepayPoints = copy.depositRepayPoints;
            monthlyFeed = copy.monthlyFeed;
            monthlyFeedExpires = copy.monthlyFeedExpires;
            vipLevel = copy.vipLevel;
            isMute = copy.isMute;
            muteDeadline = copy.muteDeadline;
        }

        public void GetObjectData(SerializationInfo info)
        {
            // isMute and muteDeadline are copied by the copy constructor but not added here, so
            // they are not part of the serialized status.
            info.AddValue(()=>verified);
            info.AddValue(()=>bonusPoints);
            info.AddValue(()=>depositTimes);
            info.AddValue(()=>depositRepayPoints);
            info.AddValue(()=>monthlyFeed);
            info.AddValue(()=>monthlyFeedExpires);
            info.AddValue(()=>vipLevel);
        }

        public bool verified
        {
            get;
            set;
        }

        public uint bonusPoints
        {
            get;
            set;
        }

        public uint depositTimes
        {
            get;
            set;
        }

        public uint depositRepayPoints
        {
            get;
            set;
        }

        public bool monthlyFeed
        {
            get;
            set;
        }

        public DateTime monthlyFeedExpires
        {
            get;
            set;
        }

        public byte vipLevel
        {
            get;
            set;
        }

        public bool isMute
        {
            get;
            set;
        }

        public DateTime muteDeadline
        {
            get;
            set;
        }
    }

    public class UserCredit : Serializable
    {
        /// <summary>
        /// A new credit has UNKNOWN currency and zero money; money is a signed int.
        /// </summary>
        public UserCredit()
        {
            currencyType = CurrencyType.UNKNOWN;
            money = 0;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(()=>currencyType);
            info.AddValue(()=>money);
        }

        public CurrencyType currencyType
        {
            get;
            set;
        }

        public int money
        {
            get;
            set;
        }
    }

    public class UserClientKey : Serializable ,Jsonlizable
    {
        /// <summary>
        /// The two main constructors differ in client type: the default one picks UNITY with
        /// gameKind 0, and the short overload picks FLASH with the given gameKind.
        /// </summary>
        public UserClientKey()
        {
            gameKind = 0;
            userClientType = UserClientType.UNITY;
            variation = 0;
        }

        public UserClientKey(short gk)
        {
            gameKind = gk;
            userClientType = UserClientType.FLASH;
            variation = 0;
        }

        /// <summary>
        /// Copies all three fields, so the result does not depend on copy afterwards.
        /// </summary>
        public UserClientKey(UserClientKey copy)
        {
            gameKind = copy.gameKind;
            userClientType = copy.userClientType;
            variation = copy.variation;
        }

        /// <summary>
        /// Adds gameKind, userClientType and variation, the same order the JSON form uses.
        /// </summary>
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(()=>gameKind);
            info.AddValue(()=>userClientType);
            info.AddValue(()=>variation);
        }

        /// <summary>
        /// The JSON form wraps the three values under the root userClientKey with the short keys
        /// gk, uct and vr; renaming them changes what JSON readers see.
        /// </summary>
        public void GetObjectData(JsonlizationInfo info)
        {
            info.rootName = "userClientKey";
            info.AddValue(() => gameKind,"gk");
            info.AddValue(() => userClientType,"uct");
            info.AddValue(() => variation,"vr");
        }

        public short gameKind
        {
            get;
            set;
        }

        public UserClientType userClientType
        {
            get;
            set;
        }

        public uint variation
        {
            get;
            set;
        }
    }

    #endregion

    #region static classes
    
    public static class UserTypes
    {
        public static WebDomainType GetWebDomainType(string code)
        {
            // Matching is case-insensitive through ToLower, so GT or Gt resolve like gt; a null
            // code throws before the switch.
            switch (code.ToLower ())
            {
                // Most domains accept only a two-digit number, and some also accept a two-letter
                // alias. 04, 07 and any unknown code fall through to UNDEFINED. For example, FB
                // lowers to fb and returns FACEBOOK.
                case "01": case "gt":
                    return WebDomainType.GAMETOWER;
                case "02":
                    return WebDomainType.HINET;
                case "03":
                    return WebDomainType.PCHOME;
                case "05":
                    return WebDomainType.HK_NOW;
                case "06":
                    return WebDomainType.SEEDNET;
                case "08":
                    return WebDomainType.GAMEBASE;
                case "09": case "fb":
                    return WebDomainType.FACEBOOK;
                case "10": case "ya":
                    return WebDomainType.YAHOO;
                case "11":
                    return WebDomainType.GAMER;
                case "12":
                    return WebDomainType.I_GAMER;
                case "13":
                    return WebDomainType.MORE_GAME;
                case "14":
                    return WebDomainType.PCHOME_GAME;
                case "15":
                    return WebDomainType.MSN;
                case "16": case "bf":
                    return WebDomainType.BEANFUN;
                case "17": case "nw":
                    return WebDomainType.NEW_WORLD_IMEDIA;
                case "18": case "ot":
                    return WebDomainType.IN_GAME_113;
                case "19": case "fu":
                    return WebDomainType.WAYI;
                case "20": case "qq":
                    return WebDomainType.QQ;
            default:
                return WebDomainType.UNDEFINED;
            }
        }
    }
    #endregion
}
