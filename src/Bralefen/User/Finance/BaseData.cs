/*
 * Plain data holders for the finance pages. ExchangeItemData is the stored record of one prize,
 * and RetrieveSection is the display row FinanceModel builds from it. GetData, Receipt,
 * PlayerGetData and ExchangeRequestResult carry per-index request results and player totals. None
 * of these types does more than set defaults, with DateTime.MinValue standing for an unset time
 * and an empty string for unset text.
 */
using System;
using System.Collections.Generic;
using Bralefen.Types;
using Bralefen.User.Message;

namespace Bralefen.User.Finance
{
	/// <summary>
	/// Exchange item data base
	/// </summary>
	public class ExchangeItemData
	{
		/// <summary>
		/// Key under which FinanceModel stores this record in itemDataMap and lists it in its page
		/// queues; an index of zero is skipped there.
		/// </summary>
		public UInt32 indexNo { get; set; }
		public DateTime createTime { get; set; }
		/// <summary>
		/// MinValue means no deadline: FinanceModel shows it as 無期限 and never moves such an item to
		/// the overdue queue.
		/// </summary>
		public DateTime getDeadline { get; set; }
		public DateTime getTime { get; set; }
		public UInt32 itemAmount { get; set; }
		/// <summary>
		/// Holds a prize code string; FinanceModel parses it to choose how the prize name and
		/// amount are displayed.
		/// </summary>
		public string itemName { get; set; }
		public string gainSource { get; set; }
		public string prizeName { get; set; }

		public ExchangeItemData()
		{
			indexNo = 0U;
			createTime = DateTime.MinValue;
			getDeadline = DateTime.MinValue;
			getTime = DateTime.MinValue;
			itemAmount = 0U;
			itemName = String.Empty;
			gainSource = String.Empty;
			prizeName = String.Empty;
		}
	}


	/// <summary>
	/// Get data
	/// </summary>
	public class GetData
	{
		public UInt32 indexNo { get; set; }
		public RequestResultType result { get; set; }

		public GetData()
		{
			indexNo = 0U;
			result = RequestResultType.NULL;
		}
	}

	


	/// <summary>
	/// Retrieve section
	/// </summary>
	public class RetrieveSection
	{
		// String infomation
		public string createTime { get; set; }
		/// <summary>
		/// Display name with amount and counter, such as 鑽石 5 顆, while onlyPrizeName holds the name
		/// alone.
		/// </summary>
		public string prizeName { get; set; }
		public string gainSource { get; set; }
		public string getDeadLine { get; set; }
		public string getTime { get; set; }
		public string prizeIndex { get; set; }
		public string prizeCode { get; set; }

		// DataTime information
		public DateTime dtCreateTime { get; set; }
		public DateTime dtGetTime { get; set; }
		public DateTime dtGetDeadLine { get; set; }

		// Only name information such as "鑽石", "i幣", "金幣" or the name of item
		public string onlyPrizeName { get; set; }

		// Only prize amount
		public uint prizeAmount { get; set; }

		public RetrieveSection()
		{
			createTime = String.Empty;
			prizeName = String.Empty;
			gainSource = String.Empty;
			getDeadLine = String.Empty;
			getTime = String.Empty;
			prizeIndex = String.Empty;
			prizeCode = String.Empty;
			dtCreateTime = DateTime.MinValue;
			dtGetTime = DateTime.MinValue;
			dtGetDeadLine = DateTime.MinValue;
			onlyPrizeName = String.Empty;
			prizeAmount = 0U;
		}
	}

	/// <summary>
	/// Receipt
	/// </summary>
	public class Receipt
	{
		public int vitemCount { get; set; }

		public int goldCount { get; set; }
		public int goldTotal { get; set; }

		public int icoinCount { get; set; }
		public int icoinTotal { get; set; }
		public int playerIcoin { get; set; }

		public int errorCount { get; set; }

		public bool isClientSendRequestInitiatively { get; set; }

		/// <summary>
		/// No constructor sets this, so it stays null until assigned.
		/// </summary>
		public Dictionary<UInt32, GetData> dataMap { get; set; }
	}



	/// <summary>
	/// Player get data
	/// </summary>
	class PlayerGetData
	{
		public int playerIcoin { get; set; }
		public int totalIcoin { get; set; }
		public int countIcoin { get; set; }
		public int totalGold { get; set; }
		public int countGold { get; set; }

		public PlayerGetData()
		{
			playerIcoin = 0;
			totalIcoin = 0;
			countIcoin = 0;
			totalGold = 0;
			countGold = 0;
		}
	}

	class ExchangeRequestResult
	{
		public UInt32[] index { get; private set; }
		public ExchangeRequestResultType[] result { get; private set; }

		public ExchangeRequestResult()
		{
			// Both arrays have seven slots, filled with zero and the enum's default value until
			// set by index.
			index = new UInt32[ 7 ];
			result = new ExchangeRequestResultType[ 7 ];
		}
	}
}
