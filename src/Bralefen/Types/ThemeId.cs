/*
 * Wraps a uint theme number as a Serializable whose only serialized member is the id. Instances
 * compare by that number, and a GameId is derived from it by division.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;

    public class ThemeId : Serializable
    {
        public static readonly ThemeId INVALID = new ThemeId();

        #region Constructure
        /// <summary>
        /// The default id is uint.MaxValue, the value INVALID holds, so a parameterless ThemeId
        /// equals INVALID.
        /// </summary>
        public ThemeId() : this(uint.MaxValue) {}

        public ThemeId(uint id)
        {
            this.id = id;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<uint>(() => id);
        }
        #endregion

        #region Interface
        public GameId gameId {
            get {
                // Integer division drops the last four decimal digits, so id 1230045 gives GameId
                // 123. The ushort cast wraps quotients above 65535, so ids of 655360000 or more
                // map back to low game numbers.
                return new GameId((ushort)(id / 10000));
            }
        }

        public uint id { get; private set; }
        #endregion

        #region Override
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Other types are rejected before the cast, so a mismatched object returns false
            // instead of throwing.
            if(!(obj is ThemeId))
                return false;

            ThemeId a = (ThemeId)obj;
            return (id == a.id);
        }

        /// <summary>
        /// Compares ids; null equals only null.
        /// </summary>
        public static bool operator==(ThemeId a, ThemeId b)
        {
            return ((object)a == null) ? ((object)b == null) : a.Equals(b);
        }

        public static bool operator !=(ThemeId a, ThemeId b)
        {
            return !(a == b);
        }
        #endregion
    }
}
