/*
 * Player profile data that the message service sends as PLAYER_BASE_DATA. GetObjectData lists the
 * fields for the serializer, and that order is the wire layout: recipient, guild id, guild name,
 * friend and group limits, then sex. The setters are private, so values change only through
 * deserialization.
 */
using Bralefen.Serialization;
using Bralefen.Types;
using LanvaNix.Protocols;
using System;

namespace Bralefen.User.Message
{
    public class PlayerBaseData : GtSerializable
    {
        /// <summary>
        /// The guild name is serialized as a narrow field of this length plus one, which is 12
        /// characters.
        /// </summary>
        private const Int16 USER_GUILDNAME_LENGTH = 11;

        public UserName toUser { get; private set; }
        public Int32 guildID { get; private set; }
        public String guildName { get; private set; }
        public Int16 maxFriend { get; private set; }
        public Int16 maxGroup { get; private set; }
        public Byte sexual { get; private set; }
        

        public PlayerBaseData()
        {
            toUser = new UserName();
            guildID = 0;
            guildName = String.Empty;
            maxFriend = 0;
            maxGroup = 0;
            // Defaults to GtSexual.NONE stored as a byte, since the wire field is a single byte.
            sexual = (byte)GtSexual.NONE;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => toUser);
            info.AddValue(() => guildID);
            info.AddValue(() => guildName, StringType.NARROW, USER_GUILDNAME_LENGTH + 1);
            info.AddValue(() => maxFriend);
            info.AddValue(() => maxGroup);
            info.AddValue(() => sexual);
        }
    }
}
