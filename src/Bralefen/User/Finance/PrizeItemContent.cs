/*
 * Holds one prize entry's id, index string, count, hasGotton flag, source text, create, get and
 * deadline times and deadlineType, and passes all nine values to SerializationInfo in that order.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Prize item content
	/// </summary>
	public class PrizeItemContent : Serializable
	{
		// Constant value
		public const byte PD_NO_DEADLINE = 0;
		/// <summary>
		/// The constructor's deadlineType of 0 equals PD_NO_DEADLINE; nothing in this class ties
		/// the deadline value to this flag.
		/// </summary>
		public const byte PD_HAS_DEADLINE = 1;

		// Prize item information
		public UInt32 prizeId { get; set; }
		public String prizeItemIndex { get; set; }
		public UInt32 itemCount { get; set; }
		public bool hasGotton { get; set; }
		public String getFrom { get; set; }
		public DateTime createTime { get; set; }
		public DateTime getTime { get; set; }
		public DateTime deadline { get; set; }
		public Byte deadlineType { get; set; }


		// Constructor
		public PrizeItemContent()
		{
			prizeId = 0;
			prizeItemIndex = String.Empty;
			itemCount = 0;
			hasGotton = false;
			getFrom = String.Empty;
			createTime = DateTime.MinValue;
			getTime = DateTime.MinValue;
			deadline = DateTime.MinValue;
			deadlineType = 0;
		}

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => prizeId);
            // prizeItemIndex is passed as StringType.NARROW and getFrom as StringType.WIDE, so the
            // two strings are serialized with different string types.
            info.AddValue(() => prizeItemIndex, StringType.NARROW);
            info.AddValue(() => itemCount);
            info.AddValue(() => hasGotton);
            info.AddValue(() => getFrom, StringType.WIDE);
            info.AddValue(() => createTime);
            info.AddValue(() => getTime);
            info.AddValue(() => deadline);
            info.AddValue(() => deadlineType);
        }
	}

}
