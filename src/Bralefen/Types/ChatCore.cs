/*
 * Chat data: limits, notices for sending too fast or being forbidden, colors, chat messages and
 * channel keys. ThemeChat is the central message. Its constructors build it from a user line, a
 * system message, a proclaim or an announcement, fixing the sender label, color, type and style.
 * ChannelId is a value key ordered first by id and then by type, and ChannelThemeChat pairs a
 * message with one such key. Every class except ChatTypes and ChannelThemeChat implements
 * Serializable and lists its properties in GetObjectData.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;

    public class ChatTypes
    {
        public const uint MAX_CHAT_LENGTH = 255;
        public const uint RECENT_CHAT_MAX_COUNT = 15;
        public const uint RAPID_DURATION_SECOND = 5; // second
        public const uint LOUD_DELAY_SECOND = 60; // second
        public const uint REPEAT_MESSAGE_EXPIRED_TIME = 5000; // millisecond
        public const uint INVALID_GUILD_ID = 0;
        public const int MIN_SEND_MESSAGE_DELAY_IN_MILLISECOND = 500;
        public const int MAX_RECORD_LENGTH = 5;
    }

    public class ChatTooFast : Serializable
    {
        public ChatTooFast() : this(ThemeId.INVALID, 0)
        {
        }

        public ChatTooFast(ThemeId themeId, uint duration)
        {
            this.themeId = themeId;
            this.duration = duration;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => themeId);
            info.AddValue(() => duration);
        }

        public ThemeId themeId { get; private set; }
        public uint duration { get; private set; }
    }

    public class ChatForbidData : Serializable
    {
        /// <summary>
        /// Every shorter constructor funnels into the three-argument one, with RESERVED as the
        /// default reason and an empty reservedString.
        /// </summary>
        public ChatForbidData() : this(ThemeId.INVALID, ChatForbid.RESERVED, string.Empty)
        {
        }

        public ChatForbidData(ThemeId themeId, ChatForbid reason) : this(themeId, reason, string.Empty)
        {
        }

        public ChatForbidData(ThemeId themeId, ChatForbid reason, string reservedString)
        {
            this.themeId = themeId;
            this.reason = reason;
            this.reservedString = reservedString;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => themeId);
            info.AddValue(() => reason);
            info.AddValue(() => reservedString, StringType.WIDE);
        }

        public ThemeId themeId { get; private set; }
        public ChatForbid reason { get; private set; }
        public string reservedString { get; private set; }
    }

    public class Color : Serializable
    {
        public Color() : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// The three-channel overload also sets alpha to 0, not 255. Only the four-argument form
        /// gives an alpha like the presets below.
        /// </summary>
        public Color(byte red, byte green, byte blue) : this(red, green, blue, 0)
        {
        }

        public Color(byte red, byte green, byte blue, byte alpha)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        public void GetObjectData(SerializationInfo info)
        {
            // Alpha is added first, then red, green and blue: an ARGB sequence that differs from
            // the constructor's RGBA argument order.
            info.AddValue(() => alpha);
            info.AddValue(() => red);
            info.AddValue(() => green);
            info.AddValue(() => blue);
        }

        public byte red { get; private set; }
        public byte green { get; private set; }
        public byte blue { get; private set; }
        public byte alpha { get; private set; }

        public static readonly Color RED = new Color(253, 91, 91, 255);
        public static readonly Color ORANGE = new Color(255, 145, 35, 255);
        public static readonly Color YELLOW = new Color(255, 255, 0, 255);
        public static readonly Color WHITE = new Color(255, 255, 255, 255);
        public static readonly Color CHAT_WHITE = new Color(230, 230, 230, 255);
        public static readonly Color GREEN = new Color(115, 255, 0, 255);
        public static readonly Color BLUE = new Color(40, 120, 255, 255);
    }

    public class ThemeChat : Serializable
    {
        public static ThemeChat CreateSystemMessage(ChatType chatType, string message, ThemeId themeId)
        {
            // System messages use a fixed sender label, yellow text and emotion 0.
            return new ThemeChat("系統訊息", Color.YELLOW, 0, chatType, message, themeId);
        }

        public ThemeChat() : this(string.Empty, Color.WHITE, 0, ChatType.ROOM_CHAT, string.Empty, ThemeId.INVALID)
        {
        }

        /// <summary>
        /// Leaves themeId INVALID; use the six-argument form when the chat belongs to a theme.
        /// </summary>
        public ThemeChat(string nickname, Color color, byte emotion, ChatType type, string message) :
            this(nickname, color, emotion, type, message, ThemeId.INVALID)
        {
        }


        public ThemeChat(string nickname, Color color, byte emotion, ChatType type, string message, ThemeId themeId)
        {
            this.reserved = 0;
            this.nickname = nickname;
            this.color = color;
            this.emotion = emotion;
            this.type = type;
            this.message = message;
            this.themeId = themeId;
            // style and sendFromMe are not constructor parameters; they start as NORMAL and false,
            // and only the proclaim and announce constructors overwrite style afterwards.
            this.style = ChatStyle.NORMAL;
            this.sendFromMe = false;
        }

        /// <summary>
        /// Proclaims become MAIL_ANNOUNCE lines with a fixed sender label and emotion 1. Their
        /// style value is cast straight to ChatStyle, so the numeric values of the two enums must
        /// line up.
        /// </summary>
        public ThemeChat(Proclaim proclaim) : this("系統公告", proclaim.color, 1, ChatType.MAIL_ANNOUNCE, proclaim.message)
        {
            this.style = (ChatStyle)proclaim.style;
        }

        public ThemeChat(ServiceType serviceType, Bralefen.Protocols.AnnounceContent announce) : this(announce.sender, announce.color, 0, ChatType.MAIL_ANNOUNCE, announce.message)
        {
            // Only an ADMIN service upgrades the announcement to MASTER_ANNOUNCE; every other
            // service type keeps MAIL_ANNOUNCE from the chained constructor.
            if (ServiceType.ADMIN == serviceType)
            {
                type = ChatType.MASTER_ANNOUNCE;
            }
            style = (ChatStyle)announce.style;
        }

        public void GetObjectData(SerializationInfo info)
        {
            // sendFromMe is not listed here, so it is never serialized and stays a local flag.
            info.AddValue(() => reserved);
            info.AddValue(() => nickname, StringType.WIDE);
            info.AddValue(() => color);
            info.AddValue(() => emotion);
            info.AddValue(() => type);
            info.AddValue(() => message, StringType.WIDE);
            info.AddValue(() => themeId);
            info.AddValue(() => style);
        }

        public uint reserved { get; set; }
        public string nickname { get; private set; }
        public Color color { get; private set; }
        public byte emotion { get; private set; }
        public ChatType type { get; private set; }
        public string message { get; private set; }
        public ThemeId themeId { get; private set; }
        public ChatStyle style { get; private set; }
        public bool sendFromMe { get; set; } // view用來判斷是不是自己發出去的chat
    }

    public class ChannelId : Serializable
    {
        /// <summary>
        /// Orders by id first and uses type only to break ties, comparing the enum's byte value.
        /// For example, (type 2, id 5) &lt; (type 1, id 6) because 5 &lt; 6, and (type 1, id 5)
        /// &lt; (type 2, id 5) by type.
        /// </summary>
        public static bool operator <(ChannelId lhs, ChannelId rhs)
        {
            if (lhs.id == rhs.id)
            {
                return (byte)lhs.type < (byte)rhs.type;
            }
            else
            {
                return lhs.id < rhs.id;
            }
        }

        public static bool operator >(ChannelId lhs, ChannelId rhs)
        {
            // Built as not-equal and not-less-than, so > is the strict opposite of < and equal
            // keys are neither.
            return (lhs != rhs) && !(lhs < rhs);
        }

        public static bool operator ==(ChannelId lhs, ChannelId rhs)
        {
            // Casting to object avoids recursing into this operator. Two nulls are equal, and a
            // null on only the right side gives false through Equals.
            return ((object)lhs == null) ? ((object)rhs == null) : lhs.Equals(rhs);
        }

        public static bool operator !=(ChannelId lhs, ChannelId rhs)
        {
            return !(lhs == rhs);
        }

        public ChannelId()
        {
            type = ChannelType.UNDEF_CHANNEL;
            id = 0;
        }

        public ChannelId(ChannelType type, uint id)
        {
            this.type = type;
            this.id = id;
        }

        // 1. override from object
        public override bool Equals(object obj)
        {
            ChannelId other = obj as ChannelId;
            return (object)other != null && id == other.id && type == other.type;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal keys hash alike in
            // dictionaries and sets.
            return HashCode.Combine(type, id);
        }

        // 2. ISerializable interface
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => type);
            info.AddValue(() => id);
        }

        public ChannelType type { get; private set; }
        public uint id { get; private set; }
    }

    public class ChannelThemeChat
    {
        /// <summary>
        /// Default pairing of an empty room chat with an UNDEF_CHANNEL id of 0.
        /// </summary>
        public ChannelThemeChat() : this(new ThemeChat(), new ChannelId())
        {
        }

        public ChannelThemeChat(ThemeChat chatMessage, ChannelId channelId)
        {
            this.chatMessage = chatMessage;
            this.channelId = channelId;
        }

        public ThemeChat chatMessage { get; private set; }
        public ChannelId channelId { get; private set; }
    }
}
