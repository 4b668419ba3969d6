/*
 * Holds a totalIcoin and a count, both zero at construction, and passes them to SerializationInfo
 * in that order: totalIcoin first, then count.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Icoin information
	/// </summary>
	public class AttainIcoin : Serializable
    {
		public int totalIcoin { get; set; }
		public int count { get; set; }

		public AttainIcoin()
		{
			totalIcoin = 0;
			count = 0;
		}

        public void GetObjectData( SerializationInfo info )
        {
			info.AddValue( () => totalIcoin );
			info.AddValue( () => count );
        }
    }

}
