/*
 * Holds a fixed array of seven per-prize outcomes, each a result type and a prize id defaulting to
 * SUCCESS and 0, and passes the array to SerializationInfo with that fixed length.
 */
using System;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Get prize item result content
	/// </summary>
	public class GetPrizeItemResultContent : Serializable
	{
		public ExchangeRequestResultType getResult { get; set; }
		public uint prizeId { get; set; }

		public GetPrizeItemResultContent()
		{
			getResult = ExchangeRequestResultType.SUCCESS;
			prizeId = 0;
		}

		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue( () => getResult );
			info.AddValue( () => prizeId );
		}
	}


	/// <summary>
	/// Get prize item result
	/// </summary>
	public class GetPrizeItemResult : Serializable
	{
		// Value
		private const Int16 MAX_ITEM_LIST_LENGHT = 7;

		public GetPrizeItemResultContent[] itemList { get; private set; }


		// Constructor
		public GetPrizeItemResult()
		{
			// Only the array is allocated here, so its seven slots start null.
			itemList = new GetPrizeItemResultContent[ MAX_ITEM_LIST_LENGHT ];
		}


		// Function
		public void GetObjectData( SerializationInfo info )
		{
			info.AddValue( () => itemList, MAX_ITEM_LIST_LENGHT );
		}
	}
}
