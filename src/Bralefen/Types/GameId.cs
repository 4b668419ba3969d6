/*
 * Wraps a ushort game number as a Serializable whose only serialized member is the id, and
 * compares and hashes instances by that number.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;

    public class GameId : Serializable
    {
        #region Constructure
        /// <summary>
        /// The default id is ushort.MaxValue, 65535, which is what INVALID holds, so a
        /// parameterless GameId equals INVALID.
        /// </summary>
        public GameId() : this(ushort.MaxValue) {}

        public GameId(ushort id)
        {
            this.id = id;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<ushort>(() => id);
        }
        #endregion

        #region Interface
        public static readonly GameId INVALID = new GameId();

        public ushort id { get; private set; }
        #endregion

        #region Override
        public override int GetHashCode()
        {
            // The hash is the id itself, from 0 to 65535, so distinct ids never share a hash.
            return Convert.ToInt32(id);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            GameId a = obj as GameId;
            return ((object)a == null) ? false : (id == a.id);
        }

        /// <summary>
        /// Compares ids; null equals only null.
        /// </summary>
        public static bool operator ==(GameId a, GameId b)
        {
            return ((object)a == null) ? ((object)b == null) : a.Equals(b);
        }

        public static bool operator !=(GameId a, GameId b)
        {
            return !(a == b);
        }
        #endregion
    }
}
