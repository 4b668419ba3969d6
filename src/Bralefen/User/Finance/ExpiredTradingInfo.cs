using System;
using Bralefen.Serialization;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// This class is use to record expired trading id and chest index
	/// </summary>
	public class ExpiredTradingInfo : Serializable
	{
		/// <summary>
		/// Paired with chestIndex; both are written in this order.
		/// </summary>
		public UInt32 tradeIndex { get; set; }
		public UInt32 chestIndex { get; set; }


		public ExpiredTradingInfo()
		{
			tradeIndex = 0;
			chestIndex = 0;
		}
		
        /// <summary>
        /// Field order sets the serialized layout.
        /// </summary>
        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => tradeIndex);
            info.AddValue(() => chestIndex);
        }
	}
}
