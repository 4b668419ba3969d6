/*
 * Holds seven prize ids, all zero until set, and passes the array to SerializationInfo with that
 * fixed length.
 */
using System;
using Bralefen.Serialization;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Request prize ids
	/// </summary>
	public class ReqPrizeIds : Serializable
	{
		// Value
		private const Int16 MAX_ID_LIST_LENGHT = 7;

		public uint[] prizeIdList { get; private set; }


		// Constructor
		public ReqPrizeIds()
		{
			prizeIdList = new uint[ MAX_ID_LIST_LENGHT ];
		}


		// Function
		public void GetObjectData( SerializationInfo info )
		{
			info.AddValue( () => prizeIdList, MAX_ID_LIST_LENGHT );
		}
	}
}
