/*
 * Carries per-prize removal outcomes: each RemovePrizeResult pairs a prize id with a success flag,
 * defaulting to 0 and false, and RemovePrizeResultInfo serializes a list of them.
 */
using System;
using System.Collections.Generic;
using Bralefen.Serialization;


namespace Bralefen.User.Finance
{
	/// <summary>
	/// Remove prize result content
	/// </summary>
	public class RemovePrizeResult : Serializable
	{
		public uint prizeId { get; set; }
		public bool isSuccess { get; set; }


		public RemovePrizeResult()
		{
			prizeId = 0;
			isSuccess = false;
		}

		public void GetObjectData( SerializationInfo info )
		{
			info.AddValue( () => prizeId );
			info.AddValue( () => isSuccess );
		}
	}

	/// <summary>
	/// Remove prize result info
	/// </summary>
	public class RemovePrizeResultInfo : Serializable
	{
		/// <summary>
		/// Unlike the seven-slot arrays, this list can grow, and no length is passed to AddValue.
		/// </summary>
		public List<RemovePrizeResult> resultList { get; private set; }


		public RemovePrizeResultInfo()
		{
			resultList = new List<RemovePrizeResult>();
		}

		public void GetObjectData( SerializationInfo info )
		{
			info.AddValue( () => resultList );
		}
	}
}
