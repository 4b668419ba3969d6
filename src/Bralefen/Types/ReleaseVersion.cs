/*
 * Describes a release as a country, a phase and a number, with value equality, hashing and
 * serialization over those three fields, and renders it as a short label. EmptyType is a
 * serializable type that adds no values.
 */
namespace Bralefen.Types
{
    using System;
    using Bralefen.Serialization;


    public class ReleaseVersion : Serializable
    {
        public enum PhaseType : byte
        {
            DRAFT = 0,
            ALPHA = 1,
            BETA = 2,
            OFFICIAL = 3
        }

        public CountryId country { get; set; }

        public PhaseType phase { get; set; }

        public uint number { get; set; }

        public static bool operator ==(ReleaseVersion lhs, ReleaseVersion rhs)
        {
            // Casting to object tests for a null left side without recursing into this operator,
            // so null == null is true.
            return ((object)lhs == null) ? ((object)rhs == null) : lhs.Equals(rhs);
        }

        public static bool operator !=(ReleaseVersion lhs, ReleaseVersion rhs)
        {
            return !(lhs == rhs);
        }

        // ISerializable interface realization
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => country);
            info.AddValue(() => phase);
            info.AddValue(() => number);
        }

        // construct instance
        public ReleaseVersion ()
        {
            country = CountryId.TAIWAN;
            phase = PhaseType.DRAFT;
            number = 0;
        }

        public ReleaseVersion (CountryId country_, PhaseType phase_, uint number_)
        {
            country = country_;
            phase = phase_;
            number = number_;
        }

        // override from object
        public override bool Equals(object obj)
        {
            ReleaseVersion other = obj as ReleaseVersion;
            return (object)other != null && (country == other.country) &&
                   (phase == other.phase) &&
                   (number == other.number);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(country, phase, number);
        }

        public String FormatedString()
        {
            // Countries other than the three handled map to ?? and a phase outside the enum maps
            // to ???, instead of throwing.
            string fcountID = (CountryId.TAIWAN == country) ? "TW" : ((CountryId.HONGKONG == country) ? "HK" : ((CountryId.CHINA == country) ? "CN" : "??"));
            string fPhaseID = (PhaseType.OFFICIAL == phase) ? "030" : ((PhaseType.BETA == phase) ? "020" : ((PhaseType.ALPHA == phase) ? "010" : ((PhaseType.DRAFT == phase) ? "000" : "???")));
            // The {1:000} format pads to three digits but does not cut longer numbers, so the
            // assert keeps the label at a fixed width. BETA, 7 and TAIWAN give 020-007-TW.
            Solrotix.Assert.IsTrue(() => { return 1000 > number; });

            return String.Format("{0}-{1:000}-{2}", fPhaseID, number, fcountID);
        }
    }

    public class EmptyType : Serializable
    {
        public EmptyType()
        {
        }

        public void GetObjectData(SerializationInfo info)
        {
        }
    }
}
