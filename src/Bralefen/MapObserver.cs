/*
 * Mirrors a keyed collection from the updates that the Observer base delivers. Each update either
 * stores an item under its key or removes that key, and then calls OnInsertItem or OnEraseItem so
 * that subclasses can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;
using Solrotix;

namespace Bralefen
{
	public class MapObserver<Key, Item> : Observer<Key, Item, EmptyType> where Key : new() where Item : new()
	{
		// Fields
		private Dictionary<Key, Item> m_items = new Dictionary<Key, Item>();
		// Constructors
		public MapObserver(string name, IGameClient gameClient, byte sendingCommand)
			: base(name, gameClient, sendingCommand, new EmptyType())
		{
		}
		// Methods
		public bool ContainsKey(Key key)
		{
			return m_items.ContainsKey(key);
		}
		public bool TryGetValue(Key key, out Item item)
		{
			return m_items.TryGetValue(key, out item);
		}
		public void ToList(out List<Item> items)
		{
			// Returns a new list copied from the current values, so later updates do not change
			// it.
			items = m_items.Values.ToList();
		}
		public virtual void OnInsertItem(Key key, Item item)
		{
		}
		public virtual void OnEraseItem(Key key)
		{
		}
		protected override void UpdateItems(Queue<ItemUpdate> items)
		{
            while (0 < items.Count)
            {
                var iu = items.Dequeue();
                Assert.IsNotNull(() => iu);
                if (iu.toErase)
                {
                    // Removing a key that is not present does nothing, but OnEraseItem is still
                    // called for that key.
                    m_items.Remove(iu.key);
                    OnEraseItem(iu.key);
                }
                else
                {
                    // The indexer replaces any existing item, so OnInsertItem fires for
                    // replacements as well as for new keys.
                    m_items[iu.key] = iu.item;
                    OnInsertItem(iu.key, iu.item);
                }
            }
		}
		// Properties
		public int count { get { return m_items.Count; } }
	}
}
