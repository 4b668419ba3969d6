/*
 * Defines two serializable records. One holds a theme's descriptive strings and its room and
 * player counts; the other holds the outcome of a daily refill request. Each class hands its
 * properties to a SerializationInfo in a fixed sequence through GetObjectData. Each constructor
 * first fills every property with an empty or neutral value, so a fresh instance can be serialized
 * without nulls.
 */
namespace Bralefen
{
    using System;
    using System.IO;
    using Bralefen.Serialization;
    using Bralefen.Types;

    public class ThemeInfo : Serializable
    {
        public void GetObjectData(SerializationInfo info)
        {
            // themeName is passed as a narrow string, while the description and title are wide.
            // The description is added before the title, although the properties are declared the
            // other way round.
            info.AddValue(() => themeName, StringType.NARROW);
            info.AddValue(() => themeDesc, StringType.WIDE);
            info.AddValue(() => themeTitle, StringType.WIDE);
            info.AddValue(()=>maxPlayers);
            info.AddValue(()=>numPlayers);
            info.AddValue(()=>maxRooms);
            info.AddValue(()=>numPlayingRooms);
            info.AddValue(()=>gameServerType);
            info.AddValue(()=>customStatus);
        }

        public ThemeInfo() : base()
        {
            themeName = string.Empty;
            themeTitle = string.Empty;
            themeDesc = string.Empty;
            maxPlayers = 0;
            numPlayers = 0;
            maxRooms = 0;
            numPlayingRooms = 0;
            gameServerType = GameServerType.UNDEF;
            // An empty stream rather than null, so customStatus can be handed to AddValue on a
            // default instance.
            customStatus = new MemoryStream();
        }

        public string themeName { get; private set; }
        public string themeTitle { get; private set; }
        public string themeDesc { get; private set; }
        public uint maxPlayers { get; private set; }
        public uint numPlayers { get; private set; }
        public uint maxRooms { get; private set; }
        public uint numPlayingRooms { get; private set; }
        public GameServerType gameServerType { get; private set; }
        public MemoryStream customStatus { get; private set; }
    }

    public class DailyRefillResult : Serializable
    {
        public const int ALREADY_REFILLED_TODAY = -1;

        // ISerialize interface realization
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(()=>userBenefitType);
            info.AddValue(() => upperBound);
            info.AddValue(()=>refilledAmount);
            info.AddValue(()=>cumulativeDays);
            info.AddValue(()=>needsEffect);
        }

        // construct instance
        public DailyRefillResult() : base()
        {
            userBenefitType = UserBenefitType.UNVERIFIED;
            upperBound = 0;
            // A new result starts at the -1 sentinel, so it reads as already refilled until a
            // caller sets a real amount. refilledAmount is an int, which lets it hold this
            // negative value.
            refilledAmount = ALREADY_REFILLED_TODAY;
            cumulativeDays = 1;
            needsEffect = false;
        }

        public UserBenefitType userBenefitType { get; set; }
        public uint upperBound { get; set; }
        public int refilledAmount { get; set; }
        public uint cumulativeDays { get; set; }
        public bool needsEffect { get; set; }
    }
}
