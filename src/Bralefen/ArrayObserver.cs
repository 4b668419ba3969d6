/*
 * Keeps a fixed number of item slots, addressed by ushort index, and fills them from the updates
 * that the Observer base passes to UpdateItems. Each applied update also calls OnUpdate so that
 * subclasses can react. The slot count is set at construction and never changes.
 */
using System;
using System.Collections.Generic;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;
using Solrotix;

namespace Bralefen
{
	public class ArrayObserver<Item> : Observer<ushort, Item, EmptyType> where Item : new()
	{
		// Fields
		private int m_size;
		private List<ItemEntry> m_items = new List<ItemEntry>();
		// Constructors
		public ArrayObserver(string name, int size, IGameClient gameClient, byte sendingCommand)
			: base(name, gameClient, sendingCommand, new EmptyType())
		{
			m_size = size;
			m_items = new List<ItemEntry>();
			// Slots exist from the start, so GetItemAt on a slot that has not been updated returns
			// the default Item value (null for reference types) instead of failing.
			for (uint i = 0; i < m_size; ++i)
			{
				ItemEntry ie = new ItemEntry();
				ie.index = i;
				m_items.Add(ie);
			}
		}
		// Properties
		public int size { get { return m_size; } }

		// Methods
		public void GetItemAt(int index, out Item item)
		{
            Assert.IsTrue(() => m_size > index);
            ItemEntry ie = m_items[index];
			item = ie.item;
		}
		protected virtual void OnUpdate(Item item)
		{
		}
		protected override void UpdateItems(Queue<ItemUpdate> items)
		{
            while (0 < items.Count)
            {
                var iu = items.Dequeue();
                Assert.IsNotNull(() => iu);
                // An update whose index is outside the slots, such as index 10 when size is 10, is
                // logged and dropped, and the rest of the queue is still applied.
                if (m_size <= iu.key)
                {
                    Tracer.WriteError("Index is out of range");
                    Tracer.WriteInfo(string.Format("  size: {0}, index: {1}", m_size, iu.key));
                    continue;
                }
                ItemEntry ie = m_items[iu.key];
                ie.item = iu.item;
                OnUpdate(iu.item);
            }
		}
		// Classes
		private class ItemEntry
		{
			// Properties
			public uint index { get; set; }
			public Item item { get; set; }
		}
	}
}
