/*
 * Links to a remote collection by sending a link command when constructed, and an unlink command
 * when Unlink runs or the object is finalized. Incoming commands are turned into queued ItemUpdate
 * records, which the subclass applies in UpdateItems. Export commands are applied at once. Update
 * commands that arrive before the export end wait in their own queue and are replayed when the end
 * arrives, so the subclass sees the whole export before any later change. IsReady reports whether
 * the end has arrived.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;
using Solrotix;

namespace Bralefen
{
	public abstract class Observer<Key, Item, Header> : ObserverFoundation<Key, Item> where Key : new() where Item : new() where Header : new()
	{
		// Constants
		public const byte O2S_LINK = 1;
		public const byte O2S_UNLINK = 2;
		public const byte S2O_EXPORT = 3;
		public const byte S2O_EXPORT_END = 4;
		public const byte S2O_UPDATE_ITEMS = 5;
		
		// Fields
		private string m_name;
		private IGameClient m_gameClient;
		private byte m_sendingCommand;
		private bool m_unlinked;
		private bool m_exportEnded;
		private Header m_header;
		
		// Constructors
		protected Observer(string name, IGameClient gameClient, byte sendingCommand, Header header)
		{
			m_name = name;
			m_gameClient = gameClient;
			m_sendingCommand = sendingCommand;
			m_exportEnded = false;
			m_header = header;
			// The link request is an O2S_LINK command carrying the header, nested as the content
			// of a command of the caller's sending type; Unlink wraps O2S_UNLINK the same way.
			m_gameClient.SendCommand(new Command(m_sendingCommand, new Command(O2S_LINK, m_header)));
		}
		// Destructor
		~Observer()
		{
			Unlink();
		}
		// Methods
		public bool IsReady()
		{
			return m_exportEnded;
		}
		public void Unlink()
		{
			// m_unlinked makes repeated calls, including the one from the finalizer, send the
			// unlink only once.
			if (m_unlinked)
				return;
			m_unlinked = true;
			m_gameClient.SendCommand(new Command(m_sendingCommand, new Command(O2S_UNLINK, m_header)));
		}
		public virtual void OnCommand(Command command)
		{
			// The incoming command's content holds a nested command, and the nested command's type
			// selects the case.
			Command cmd = command.ReadObject<Command>();
			switch (cmd.type)
			{
				case S2O_UPDATE_ITEMS:
					ReadItemsFromCommand(cmd, m_updateQueue);
					if (m_exportEnded)
						UpdateItems(m_updateQueue);
					break;
				case S2O_EXPORT:
					ReadItemsFromCommand(cmd, m_exportQueue);
					UpdateItems(m_exportQueue);
					break;
				case S2O_EXPORT_END:
					// m_exportQueue.Clear()를 굳이 호출해줄 필요가 없다. UpdateItems()에서 dequeue하면서 비워진다.
					UpdateItems(m_updateQueue);
					m_exportEnded = true;
					break;
				default:
					Tracer.WriteError("Unknown command");
					Tracer.WriteInfo(string.Format("  name: {0}", m_name));
					Tracer.WriteInfo(string.Format("  commandType: {0}, contentLength: {1}", cmd.type, cmd.contentLength));
					break;
			}
		}
		protected abstract void UpdateItems(Queue<ItemUpdate> items);
		protected void ReadItemsFromCommand(Command cmd, Queue<ItemUpdate> items)
		{
			ushort contentLength = cmd.contentLength;
			MemoryStream mt = new MemoryStream(cmd.contentData, 0, contentLength);
			Header header = new Header();
			Serializer.Deserialize(mt, ref header);
			// The header is read only to move past it; every byte after it, up to the content
			// length, is parsed as ItemUpdate records.
			while (mt.Length > mt.Position)
			{
				try
				{
					ItemUpdate iu = new ItemUpdate();
					iu.ReadFromStream(mt);
					items.Enqueue(iu);
				}
				catch (System.Exception ex)
				{
					Tracer.WriteError(string.Format("Read ItemUpdate from command content failed, reason={0}", ex.Message));
					Tracer.WriteInfo(string.Format("  name: {0}, ", m_name));
					Tracer.WriteInfo(string.Format("  cmdType: {0}", cmd.type));
					Tracer.WriteInfo(string.Format("  currentReadLength: {0}, totalLength: {1}", mt.Position, mt.Length));
					// Records queued before the failure stay in the queue when the exception is
					// rethrown.
					throw;
				}
			}
		}
		public static Header ReadHeader(Command cmd)
		{
			return cmd.ReadObject<Header>();
		}
		// Fields
		private Queue<ItemUpdate> m_exportQueue = new Queue<ItemUpdate>();
		private Queue<ItemUpdate> m_updateQueue = new Queue<ItemUpdate>();
	}
}
