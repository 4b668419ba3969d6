/*
 * Wraps a uint account number as a Serializable whose only serialized member is the id. Instances
 * compare by that number for Equals, hashing, and the == and != operators.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;

    public class AccountId : Serializable
    {
        #region Constructure
        public AccountId() : this(0) {}

        public AccountId(uint id)
        {
            this.id = id;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<uint>(() => id);
        }
        #endregion

        #region Interface
        /// <summary>
        /// INVALID holds id 0, so any AccountId built with 0 compares equal to it.
        /// </summary>
        public static readonly AccountId INVALID = new AccountId();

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

            AccountId a = obj as AccountId;
            // An object that isn't an AccountId makes the as cast yield null, so the result is
            // false.
            return ((object)a == null) ? false : (id == a.id);
        }

        /// <summary>
        /// Compares ids; null equals only null.
        /// </summary>
        public static bool operator ==(AccountId a, AccountId b)
        {
            return ((object)a == null) ? ((object)b == null) : a.Equals(b);
        }

        public static bool operator !=(AccountId a, AccountId b)
        {
            return !(a == b);
        }
        #endregion
    }
}
