/*
 * Builds and parses eight-character prize codes made of a four-digit kind prefix and a four-digit
 * number. Static factories produce codes for most kinds, and the constructor runs TryParse on any
 * non-empty string. TryParse sets the kind and, for item and web prizes, the numeric id; the is*
 * properties and the id properties report these. ToString rebuilds the code from the two stored
 * halves.
 */
namespace Bralefen.Types
{
    using System;

    public class PrizeKind
    {
        public const byte INVALID = 0;
        public const byte VITEM = 1;
        public const byte ICOIN = 2;
        public const byte GOLD = 3;
        public const byte WEBPRIZE = 4;
        public const byte SCRATCH_CARD = 5;
        public const byte DIAMOND = 6;
    }

    public class PrizeCode
    {
        public const string MONEY_FIRST_STRING = "0002";
        public const string GOLD_FIRST_STRING = "0003";
        public const string WEBPRIZE_FIRST_STRING = "0004";
        public const string SCRATCH_CARD_FIRST_STRING = "0005";
        public const string VITEM_FIRST_STRING = "0101";
        public const string ICOIN_SECOND_STRING = "0001";
        public const string DIAMOND_SECOND_STRING = "0002";

        /// <summary>
        /// Full codes for kinds whose number part is fixed, each joining its first string with
        /// 0001.
        /// </summary>
        public const string PRIZE_CODE_ICOIN = "00020001";
        public const string PRIZE_CODE_GOLD = "00030001";
        public const string PRIZE_CODE_SCRATCH = "00050001";

        public static PrizeCode Vitem(uint vitemId)
        {
            Solrotix.Assert.IsTrue(() => { return 0xffff >= vitemId; });
            // The id is written as four uppercase hex digits after the prefix, which is why it
            // must fit in 0xffff. For example, id 300 gives 012C and the code 0101012C.
            return new PrizeCode(String.Format("{0}{1}", VITEM_FIRST_STRING, String.Format("{0:X4}", vitemId)));
        }

        public static PrizeCode Icoin()
        {
            return new PrizeCode(PRIZE_CODE_ICOIN);
        }

        public static PrizeCode Gold()
        {
            return new PrizeCode(PRIZE_CODE_GOLD);
        }

        public static PrizeCode WebPrize(uint webPrizeId)
        {
            Solrotix.Assert.IsTrue(() => { return 0xffff >= webPrizeId; });
            return new PrizeCode(String.Format("{0}{1}", WEBPRIZE_FIRST_STRING, String.Format("{0:X4}", webPrizeId)));
        }

        public static PrizeCode ScratchCard()
        {
            return new PrizeCode(PRIZE_CODE_SCRATCH);
        }

        public uint vitemId
        {
            get;
            private set;
        }

        public uint webPrizeId
        {
            get;
            private set;
        }

        /// <summary>
        /// These start values stand for an empty code, so a PrizeCode built from an empty string
        /// reports no kind and prints 00000000.
        /// </summary>
        private uint m_prizeKind = PrizeKind.INVALID;
        private string m_kindString = "0000";
        private string m_numberString = "0000";
        public PrizeCode(string codeString)
        {
            if (0 != codeString.Length)
            {
                // A failed parse is only logged; the object keeps its start values rather than
                // throwing.
                if (!TryParse(codeString))
                {
                    Solrotix.Tracer.WriteError("wrong prize code: "+codeString+" length:"+codeString.Length.ToString());
                }
            }
        }

        public bool TryParse(string codeString)
        {
            // Only the length is checked, so any eight characters return true. An unknown prefix
            // leaves the kind INVALID while ToString still echoes the input.
            if (8 != codeString.Length) return false;

            m_kindString = codeString.Substring(0,4);
            m_numberString = codeString.Substring(4,4);
            m_prizeKind = PrizeKind.INVALID;
            switch (m_kindString)
            {
            case MONEY_FIRST_STRING:
                // The money prefix splits by number: 0001 is ICOIN, 0002 is DIAMOND, and any other
                // number stays INVALID.
                if (ICOIN_SECOND_STRING == m_numberString)
                {
                    m_prizeKind = PrizeKind.ICOIN;
                }
                else if (DIAMOND_SECOND_STRING == m_numberString)
                {
                    m_prizeKind = PrizeKind.DIAMOND;
                }
                break;
            case GOLD_FIRST_STRING:
                m_prizeKind = PrizeKind.GOLD;
                break;
            case WEBPRIZE_FIRST_STRING:
                m_prizeKind = PrizeKind.WEBPRIZE;
                // The number half is read as hex, so 00040010 yields webPrizeId 16; a non-hex half
                // makes Convert.ToUInt32 throw FormatException.
                webPrizeId = System.Convert.ToUInt32(m_numberString, 16);
                break;
            case SCRATCH_CARD_FIRST_STRING:
                m_prizeKind = PrizeKind.SCRATCH_CARD;
                break;
            case VITEM_FIRST_STRING:
                m_prizeKind = PrizeKind.VITEM;
                vitemId = System.Convert.ToUInt32(m_numberString, 16);
                break;
            default:
                break;
            }

            return true;
        }

        /// <summary>
        /// True only for ICOIN; a DIAMOND code under the same money prefix reports false here and
        /// true from isDiamond.
        /// </summary>
        public bool isMoney
        {
            get
            {
                return (m_prizeKind == PrizeKind.ICOIN);
            }
        }

        public bool isVitem
        {
            get
            {
                return (m_prizeKind == PrizeKind.VITEM);
            }
        }

        public bool isGold
        {
            get
            {
                return (m_prizeKind == PrizeKind.GOLD);
            }
        }

        public bool isWebPrize
        {
            get
            {
                return (m_prizeKind == PrizeKind.WEBPRIZE);
            }
        }

        public bool isScratchCard
        {
            get
            {
                return (m_prizeKind == PrizeKind.SCRATCH_CARD);
            }
        }

        public bool isDiamond
        {
            get
            {
                return (m_prizeKind == PrizeKind.DIAMOND);
            }
        }

        public override string ToString()
        {
            return m_kindString + m_numberString;
        }
    }
}
