/*
 * Collects the pieces of one sequence of items that arrives as several commands, each starting
 * with a SequenceCommandHeader. Receive returns true once the piece marked ended has been read,
 * together with its Extends value. The serial number in each header ties the pieces together, so a
 * newer sequence discards an older one that was only partly received.
 */
using System;
using System.Collections.Generic;
using Solrotix;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen
{
	public sealed class SequenceCommandReceiver<Item, Extends> where Item : new() where Extends : new()
	{
		// Constructors
		public SequenceCommandReceiver()
		{
			m_serialNumber = 0;
		}
		// Methods
		public void Reset()
		{
			// When items were held, the serial is bumped, so later pieces that still carry the
			// dropped sequence's serial no longer match it.
			if (0 < m_items.Count)
				m_serialNumber += 1;
			m_items.Clear();
		}
		public bool Receive(Command cmd)
		{
			SequenceCommandHeader header = cmd.ReadObject<SequenceCommandHeader>();
			// 일련번호 체크
			if (m_serialNumber == 0)
			{
				// 만약 전달받은 아이템이 없다면, 현재 처리하는 일련번호 체크를 하지 않는다.
				m_serialNumber = header.serialNumber;
			}
			else
			{
				// A lower serial returns false without reading any items, a higher one drops what
				// was collected and starts over, and an equal one appends.
				if (Numeric.IsCyclicLessThan(header.serialNumber, m_serialNumber))
					return false;
				else if (Numeric.IsCyclicLessThan(m_serialNumber, header.serialNumber))
				{
					m_serialNumber = header.serialNumber;
					m_items.Clear();
				}
			}
			// 아이템 리스트에 추가
			m_items.Capacity = m_items.Count + header.itemCount;
			for (uint i = 0; i < header.itemCount; ++i)
			{
				Item item = cmd.ReadObject<Item>();
				m_items.Add(item);
			}
			// Extends 체크
			if (header.ended)
				m_extends = cmd.ReadObject<Extends>();
			return header.ended;
		}
		public int GetCount()
		{
			return m_items.Count;
		}
		public Item GetItemAt(int index)
		{
			Assert.IsTrue(() => m_items.Count > index);
			return m_items[index];
		}
		public void AssignTo(List<Item> items)
		{
			items.Capacity = items.Count + m_items.Count;
			items.AddRange(m_items);
		}
		public Extends GetExtends()
		{
			return m_extends;
		}
		// Fields
		uint m_serialNumber;
		Extends m_extends;
		List<Item> m_items = new List<Item>();
	}
}
