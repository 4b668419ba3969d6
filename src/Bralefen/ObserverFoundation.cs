/*
 * Defines ItemUpdate, the record for one change: storing an item under a key, or erasing a key. It
 * also defines the stream format that both writers and readers of that record share.
 */
using System.IO;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;
using Solrotix;

namespace Bralefen
{
	// ObserverFoundation
	//  Observer 공용 있으면 편리함 함수들을 담아놓는 클래스
	public partial class ObserverFoundation<Key, Item> where Key : new() where Item : new()
	{
		// Constructors
		public ObserverFoundation()
		{
		}
		// Classes
		/// <summary>
		/// Tag that selects the erase overload of ItemUpdate.
		/// </summary>
		public class ToErase
		{
		}
		public class ItemUpdate
		{
			// Constructors
			public ItemUpdate()
			{
				item = new Item();
				toErase = false;
			}
			public ItemUpdate(Key k, Item i)
			{
				key = k;
				item = i;
				toErase = false;
			}
			public ItemUpdate(Key k, ToErase e)
			{
				key = k;
				toErase = true;
			}
			// Properties
			public Key key { get; private set; }
			public Item item { get; private set; }
			public bool toErase { get; private set; }
			// Methods
			public void WriteToStream(MemoryStream sw)
			{
				Serializer.Serialize(sw, key);
				Serializer.Serialize(sw, toErase);
				// An erase record carries only the key and the flag, so a reader must check the
				// flag before it reads an item.
				if (!toErase)
					Serializer.Serialize(sw, item);
			}
			public void ReadFromStream(MemoryStream sr)
			{
				Key newKey = new Key();
				bool newErase = false;
				Item newItem = new Item();
				Serializer.Deserialize(sr, ref newKey);
				Serializer.Deserialize(sr, ref newErase);
				if (!newErase)
					Serializer.Deserialize(sr, ref newItem);
				// The fields are assigned only after every read succeeds, so a read that throws
				// leaves the previous values in place.
				key = newKey;
				toErase = newErase;
				item = newItem;
			}
		}
	}
}
