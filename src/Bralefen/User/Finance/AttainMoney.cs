/*
 * Holds Icoin and gold totals with their counts, all zero at construction, and passes the four
 * values to SerializationInfo in a fixed order: Icoin total and count, then gold total and count.
 */
using Bralefen.Serialization;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Money information
	/// </summary>
	public class AttainMoney : Serializable
    {
		public int totalIcoin { get; set; }
		public int countIcoin { get; set; }

		public int totalGold { get; set; }
		public int countGold { get; set; }

		public AttainMoney()
		{
			totalIcoin = 0;
			countIcoin = 0;
			totalGold = 0;
			countGold = 0;
		}

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => totalIcoin);
            info.AddValue(() => countIcoin);
            info.AddValue(() => totalGold);
            info.AddValue(() => countGold);
        }
    }
}
