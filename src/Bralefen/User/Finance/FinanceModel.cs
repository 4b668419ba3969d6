/*
 * Keeps prize records keyed by index number and sorts those indexes into three page queues:
 * NOT_YET, ALREADY and OVERDUE. A caller first puts a record into itemDataMap and then calls a Set
 * method, which inserts its index newest first and ignores duplicates. GetRetrieveSectionList
 * turns one 1-based page of a queue into display rows. CheckNotyetIsOverdue moves expired NOT_YET
 * items to OVERDUE and raises AddItemEvent and RemoveItemEvent with the affected page numbers.
 */
using System;
using System.Collections.Generic;
using Bralefen.Protocols;

namespace Bralefen.User.Finance
{
	class FinanceModel
	{
		/// <summary>
		/// Each queue holds keys into itemDataMap, kept in descending order of a different time:
		/// createTime for NOT_YET, getTime for ALREADY and getDeadline for OVERDUE.
		/// </summary>
		private List<UInt32> m_notYetItems = new List<UInt32>();
		private List<UInt32> m_alreadyItems = new List<UInt32>();
		private List<UInt32> m_overdueItems = new List<UInt32>();

		internal Dictionary<UInt32, ExchangeItemData> itemDataMap { get; set; }
		internal Dictionary<UInt32, GetData> DataMap { get; set; }
		internal bool isFirstDataReady { get; set; }

		internal delegate void UpdateEventHandler( PageType pageType, int pageNumber );

		/// <summary>
		/// Starting with an empty delegate lets the handlers be invoked without a null check even
		/// when nobody has subscribed.
		/// </summary>
		private UpdateEventHandler m_addEvent = delegate { };
		private UpdateEventHandler m_removeEvent = delegate { };

		internal event UpdateEventHandler AddItemEvent
		{
			add { m_addEvent += value; }
			remove { m_addEvent -= value; }
		}

		internal event UpdateEventHandler RemoveItemEvent
		{
			add { m_removeEvent += value; }
			remove { m_removeEvent -= value; }
		}

		// Constructor
		internal FinanceModel()
		{
			itemDataMap = new Dictionary<UInt32, ExchangeItemData>();
			DataMap = new Dictionary<UInt32, GetData>();
			isFirstDataReady = false;
		}

		// Method: GetRetrieveSectionList
		internal List<RetrieveSection> GetRetrieveSectionList( PageType pageType, int pageNumber )
		{
			#region Default value
			List<RetrieveSection> retrieveSectionList = new List<RetrieveSection>();
			int itemAmount = GetItemAmount( pageType );

			// Calculate range
			int startofPageRange = ( pageNumber - 1 ) * FinanceProtocol.PAGE_ITEM_MAX;
			// Pages are 1-based; for example, with a page size of 7 and 10 items, page 2 spans
			// positions 7 to 13, and the check below clamps the end to 9.
			int endofPageRange = pageNumber * FinanceProtocol.PAGE_ITEM_MAX - 1;
			if ( pageNumber * FinanceProtocol.PAGE_ITEM_MAX > itemAmount ) { endofPageRange = itemAmount - 1; }
			#endregion

			// A page number below 1 gives a negative start and an empty list; a page past the end
			// gives a start above the end, so the loop does not run.
			if ( startofPageRange < 0 )
			{
				return retrieveSectionList;
			}
			
			// Set data
			for ( int i = startofPageRange; i <= endofPageRange; ++i )
			{
				RetrieveSection retrieveSection = new RetrieveSection();
				UInt32 itemIndexNumber = ( UInt32 )GetItemIndexNumber( pageType, i );

				// An index of zero or one missing from itemDataMap is skipped, so a page can hold
				// fewer rows than its range.
				if ( 0 != itemIndexNumber && itemDataMap.ContainsKey( itemIndexNumber ) )
				{
					ExchangeItemData tempItemData = itemDataMap[ itemIndexNumber ];

					// Create time part
					if ( DateTime.MinValue != tempItemData.createTime )
					{
						// MinValue marks an unset time, so it is shown as DATE ERROR instead of
						// being formatted; the raw value still goes to dtCreateTime.
						retrieveSection.createTime = tempItemData.createTime.ToString();
					}
					else
					{
						retrieveSection.createTime = "DATE ERROR";
					}
					retrieveSection.dtCreateTime = tempItemData.createTime;

					// Convert PrizeCode to name of item
					Bralefen.Types.PrizeCode tempPrizeCode = new Bralefen.Types.PrizeCode( tempItemData.itemName );

					// Checks run in this order and the first match wins; for example, itemAmount 5
					// with isGold yields 金幣 5 枚.
					if ( tempPrizeCode.isMoney )
					{
						retrieveSection.prizeName = "i幣 " + tempItemData.itemAmount + " 枚";
						retrieveSection.onlyPrizeName = "i幣";
					}
					else if ( tempPrizeCode.isDiamond )
					{
						retrieveSection.prizeName = "鑽石 " + tempItemData.itemAmount + " 顆";
						retrieveSection.onlyPrizeName = "鑽石";
					}
					else if ( tempPrizeCode.isGold )
					{
						retrieveSection.prizeName = "金幣 " + tempItemData.itemAmount + " 枚";
						retrieveSection.onlyPrizeName = "金幣";
					}
					else if ( tempPrizeCode.isVitem )
					{
						retrieveSection.prizeName = tempItemData.prizeName + " " + tempItemData.itemAmount + " 顆";
						retrieveSection.onlyPrizeName = tempItemData.prizeName;
					}
					else
					{
						retrieveSection.prizeName = tempItemData.prizeName;
						retrieveSection.onlyPrizeName = tempItemData.prizeName;
					}
					
					retrieveSection.prizeAmount = tempItemData.itemAmount;

					// Gain source
					retrieveSection.gainSource = tempItemData.gainSource;

					// Deadline part
					if ( tempItemData.getDeadline != DateTime.MinValue )
					{
						retrieveSection.getDeadLine = tempItemData.getDeadline.ToString();
					}
					else
					{
						retrieveSection.getDeadLine = "無期限";
					}
					retrieveSection.dtGetDeadLine = tempItemData.getDeadline;

					// Exchange
					if ( tempItemData.getTime != DateTime.MinValue )
					{
						retrieveSection.getTime = tempItemData.getTime.ToString();
					}
					else
					{
						retrieveSection.getTime = "DATE ERROR";
					}
					retrieveSection.dtGetTime = tempItemData.getTime;

					// Exchange index number
					retrieveSection.prizeIndex = tempItemData.indexNo.ToString();

					// Prize code
					retrieveSection.prizeCode = tempItemData.itemName;

					// Add to list
					retrieveSectionList.Add( retrieveSection );
				}
			}
			
			return retrieveSectionList;
		}


		/// <summary>
		/// Returns the stored index at a queue position, or 0 for any other page type; the list
		/// indexer throws if the position is out of range.
		/// </summary>
		private int GetItemIndexNumber( PageType type, int index )
		{
			switch ( type )
			{
				case PageType.NOT_YET: { return ( int )m_notYetItems[ index ]; }
				case PageType.ALREADY: { return ( int )m_alreadyItems[ index ]; }
				case PageType.OVERDUE: { return ( int )m_overdueItems[ index ]; }
			}
			return 0;
		}

		internal int GetItemAmount( PageType type )
		{
			switch ( type )
			{
				case PageType.NOT_YET: { return m_notYetItems.Count; }
				case PageType.ALREADY: { return m_alreadyItems.Count; }
				case PageType.OVERDUE: { return m_overdueItems.Count; }
			}
			return 0;
		}

		/// <summary>
		/// Linear search that returns the position of index, or -1 when it is absent or the page
		/// type is not one of the three queues.
		/// </summary>
		internal int GetItemQueueIndex( PageType type, UInt32 index )
		{
			int itemAmount = GetItemAmount( type );
			for ( int i = 0; i < itemAmount; ++i )
			{
				if ( index == GetItemIndexNumber( type, i ) )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns false only for an unknown page type; an out-of-range position makes RemoveAt
		/// throw.
		/// </summary>
		internal bool DeleteQueueIndex( PageType type, int index )
		{
			switch ( type )
			{
				case PageType.NOT_YET: { m_notYetItems.RemoveAt( index ); return true; }
				case PageType.ALREADY: { m_alreadyItems.RemoveAt( index ); return true; }
				case PageType.OVERDUE: { m_overdueItems.RemoveAt( index ); return true; }
			}
			return false;
		}

		/// <summary>
		/// The record must already be in itemDataMap, or the lookup below throws. The new index
		/// goes before the first entry with an older createTime, so equal times keep arrival order:
		/// inserting time 5 into 9, 5, 2 gives 9, 5, new 5, 2.
		/// </summary>
		internal void SetNotYetItemData( UInt32 indexNo )
		{
			// Look for repeat element
			if ( -1 != GetItemQueueIndex( PageType.NOT_YET, indexNo ) )
			{
				return;
			}

			ExchangeItemData tempItemData = itemDataMap[ indexNo ];

			for ( int i = 0; i < m_notYetItems.Count; ++i )
			{
				if ( tempItemData.createTime > itemDataMap[ m_notYetItems[ i ] ].createTime )
				{
					m_notYetItems.Insert( i, indexNo );
					return;
				}
			}
			m_notYetItems.Add( indexNo );
		}

		/// <summary>
		/// Same insertion as SetNotYetItemData, ordered by getTime, newest first.
		/// </summary>
		internal void SetAlreadyItemData( UInt32 indexNo )
		{
			// Look for repeat element
			if ( -1 != GetItemQueueIndex( PageType.ALREADY, indexNo ) )
			{
				return;
			}

			ExchangeItemData tempItemData = itemDataMap[ indexNo ];

			for ( int i = 0; i < m_alreadyItems.Count; ++i )
			{
				if ( tempItemData.getTime > itemDataMap[ m_alreadyItems[ i ] ].getTime )
				{
					m_alreadyItems.Insert( i, indexNo );
					return;
				}
			}
			m_alreadyItems.Add( indexNo );
		}

		/// <summary>
		/// Same insertion, ordered by getDeadline, latest deadline first.
		/// </summary>
		internal void SetOverdueItemData( UInt32 indexNo )
		{
			// Look for repeat element
			if ( -1 != GetItemQueueIndex( PageType.OVERDUE, indexNo ) )
			{
				return;
			}

			ExchangeItemData tempItemData = itemDataMap[ indexNo ];

			for ( int i = 0; i < m_overdueItems.Count; ++i )
			{
				if ( tempItemData.getDeadline > itemDataMap[ m_overdueItems[ i ] ].getDeadline )
				{
					m_overdueItems.Insert( i, indexNo );
					return;
				}
			}
			m_overdueItems.Add( indexNo );
		}

		/// <summary>
		/// The loop bound is re-read on every pass because items are removed while it runs. An item
		/// counts as expired only when its deadline is set and already earlier than DateTime.Now.
		/// </summary>
		internal void CheckNotyetIsOverdue()
		{
			for ( int i = 0; i < GetItemAmount( PageType.NOT_YET ); ++i )
			{
				int indexNo = GetItemIndexNumber( PageType.NOT_YET, i );

				if ( 1 <= indexNo )
				{
					ExchangeItemData tempItemData = itemDataMap[ ( uint )indexNo ];
					if ( DateTime.Now > tempItemData.getDeadline &&
						 DateTime.MinValue != tempItemData.getDeadline )
					{
						// Register
						SetOverdueItemData( tempItemData.indexNo );

						// Delete from notyet list
						DeleteQueueIndex( PageType.NOT_YET, i );

						// Update page information
						int index = GetItemQueueIndex( PageType.OVERDUE, tempItemData.indexNo );
						// The overdue insert happens before this lookup so the new position, and
						// from it the page, can be found.
						if ( -1 != index )
						{
							// Page numbers here assume seven items per page: position 9 maps to
							// page 1 + 9 / 7 = 2.
							m_addEvent( PageType.OVERDUE, 1 + index / 7 );
						}
						// After RemoveAt the next item moves into position i, so i steps back for
						// the loop's ++i to check it too.
						m_removeEvent( PageType.NOT_YET, 1 + i  / 7 );
						--i;
					}
				}
			}
		}
	}

}
