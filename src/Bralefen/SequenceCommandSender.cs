/*
 * Splits a list of items into pieces of about MAX_PIECE_LENGTH bytes and hands each piece to the
 * sender delegate as a command of the given type, in the layout that SequenceCommandReceiver
 * reads. Call Begin, then Add for each item, then End; the Send helpers wrap this sequence. Each
 * piece is built in one buffer as a placeholder header followed by items. Just before sending,
 * that header is rewritten with the serial, the item count and the ended flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Solrotix;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen
{
	// SequenceCommandHeader
	internal sealed class SequenceCommandHeader : Serializable
	{
		// Constructors
		public SequenceCommandHeader()
		{
			serialNumber = 0;
			ended = false;
			itemCount = 0;
		}
		// Properties
		public uint serialNumber { get; set; }
		public bool ended { get; set; }
		public ushort itemCount { get; set; }
		// Methods
		public void GetObjectData(SerializationInfo info)
		{
            info.AddValue(() => this.serialNumber);
			info.AddValue(() => this.ended);
			info.AddValue(() => this.itemCount);
		}
	}

	// SequenceCommandSender
	public sealed class SequenceCommandSender<Item, Extends> where Item : new() where Extends : new()
	{
		// Constants
		const int MAX_PIECE_LENGTH = 1024;
		const int BUFFER_LENGTH = 2048;
		// Types
        public delegate void CommandSenderDelegate(Command command);
		// Classes
		internal class SerialNumber : AutoNumbered<SerialNumber>
		{
		}
		// Constructors
        public SequenceCommandSender(CommandSenderDelegate sender, byte sendingCommand)
		{
            Assert.IsNotNull(() => sender);
            m_sendCommand = sender;
			m_sendingCommand = sendingCommand;
			m_sending = false;
			m_serialNumber = 0;
			m_itemCount = 0;
			m_writtenLength = 0;
			m_skipedLength = 0;
			m_extends = new Extends();
			m_buffer = new MemoryStream(BUFFER_LENGTH);
		}
		// Methods
		public void Begin()
		{
			Assert.IsTrue(() => !m_sending);
			m_sending = true;
			// SerialNumber is nested in a generic class, so each pairing of Item and Extends is
			// its own type with its own AutoNumbered counter, and serials run 1, 2, 3 within each
			// pairing.
			m_serialNumber = new SerialNumber().GetObjectNumber();
			m_itemCount = 0;
			m_skipedLength = 0;		// Command 첨두로 skip해야할 길이
		}
		public void Add(Item item)
		{
			Assert.IsTrue(() => m_sending);
			if (0 == m_writtenLength)
			{
				// 첫번째 아이템은 추가 여부에 관계 없이 조각에 넣어준다.
				AddFirstItemInPiece(item);
			}
			else
			{
				// 추가하기 전의 정보를 기억한다.
				m_buffer.Seek(m_writtenLength, SeekOrigin.Begin);
				long saveWritePosition = m_buffer.Position;
				// 추가해본다.
				Serializer.Serialize(m_buffer, item);
				// A piece that would reach 1024 bytes is closed. With 1000 bytes written and a
				// 30-byte item, position 1030 fails this check, the buffer is cut back to 1000,
				// that piece is sent, and the item opens a new piece.
				if (m_buffer.Position < MAX_PIECE_LENGTH)
				{
					m_itemCount++;
					m_writtenLength = m_buffer.Position;
				}
				else
				{
					// 넘칠 경우 추가하기 전으로 되돌리고, 일단 전송한다.
					// 일단 내용은 보내고, 나서, 추가하기 전으로 되돌아가서 새롭게 조각을 만들어준다.
					m_buffer.Position = saveWritePosition;
					m_buffer.SetLength(saveWritePosition);
					SendPiece(false);
					AddFirstItemInPiece(item);
				}
			}
		}
		public void End()
		{
			Assert.IsTrue(() => m_sending);
			// Even when the open piece holds no items, a piece is still sent, so the receiver
			// always gets one marked ended that carries the Extends value.
			if (m_itemCount == 0)
				SendEmptyPiece();
			else
				SendPiece(true);
			m_skipedLength = 0;
			m_sending = false;
		}
		public void End(Extends extends)
		{
			Assert.IsTrue(() => m_sending);
			// The value is kept after this run, so a later End() with no arguments sends it again.
			m_extends = extends;
			End();
		}
		public void Send(List<Item> items)
		{
			Begin();
			for (int i = 0, count = items.Count; i < count; ++i)
				Add(items[i]);
			End();
		}
		public void Send(List<Item> items, Extends extends)
		{
			Begin();
			for (int i = 0, count = items.Count; i < count; ++i)
				Add(items[i]);
			End(extends);
		}
		// Helper methods
		void AddFirstItemInPiece(Item item)
		{
			Assert.IsTrue(() => m_sending);
			Assert.IsTrue(() => 0 == m_writtenLength && 0 == m_itemCount);
			m_buffer.Seek(m_skipedLength, SeekOrigin.Begin);
			// A default header holds the place that SendPiece later overwrites; this relies on the
			// header serializing to the same length whatever its values.
			SequenceCommandHeader header = new SequenceCommandHeader();
			Serializer.Serialize(m_buffer, header);
			Serializer.Serialize(m_buffer, item);
			m_itemCount = 1;
			m_writtenLength = m_buffer.Position;
		}
		void SendPiece(bool isEnded)
		{
			Assert.IsTrue(() => m_sending);
			Assert.IsTrue(() => 0 < m_itemCount);
			if (isEnded)
			{
				bool needMoreSending = true;
				// Extends 전송을 위한 부분
				m_buffer.Seek(m_writtenLength, SeekOrigin.Begin);
				long saveWritePosition = m_buffer.Position;
				Serializer.Serialize(m_buffer, m_extends);
				if (m_buffer.Position < MAX_PIECE_LENGTH)
				{
					needMoreSending = false;
					m_writtenLength = m_buffer.Position;
				}
				else
				{
					m_buffer.Position = saveWritePosition;
					m_buffer.SetLength(saveWritePosition);
				}

				// 전송
				m_buffer.Seek(m_skipedLength, SeekOrigin.Begin);
				SequenceCommandHeader header = new SequenceCommandHeader();
				header.serialNumber = m_serialNumber;
				// ended is true only when the Extends value fitted in this piece; otherwise the
				// piece goes out unended, and the empty piece sent below carries the Extends
				// value.
				header.ended = !needMoreSending;
				header.itemCount = m_itemCount;
				Serializer.Serialize(m_buffer, header);
				// ToArray returns the whole buffer up to its length, not only up to the position
				// just after the rewritten header.
				m_sendCommand(new Command(m_sendingCommand, m_buffer.ToArray()));
				m_buffer.SetLength(0);
				m_itemCount = 0;
				m_writtenLength = 0;

				// Extends 전송이 필요한 전송이 있을 경우
				if (needMoreSending)
				{
					SendEmptyPiece();
				}
			}
			else
			{
				// 일단 전송
				SequenceCommandHeader header = new SequenceCommandHeader();
				header.serialNumber = m_serialNumber;
				header.ended = isEnded;
				header.itemCount = m_itemCount;
				m_buffer.Seek(m_skipedLength, SeekOrigin.Begin);
				Serializer.Serialize(m_buffer, header);
				m_sendCommand(new Command(m_sendingCommand, m_buffer.ToArray()));

				// 버퍼를 리셋한다.
				m_buffer.Seek(0, SeekOrigin.Begin);
				m_buffer.SetLength(0);
				m_itemCount = 0;
				m_writtenLength = 0;
			}
		}
		void SendEmptyPiece()
		{
			Assert.IsTrue(() => m_sending);
			Assert.IsTrue(() => 0 == m_writtenLength && 0 == m_itemCount);
			// 빈 조각을 전송해준다.
			SequenceCommandHeader header = new SequenceCommandHeader();
			header.serialNumber = m_serialNumber;
			header.ended = true;
			header.itemCount = 0;
			m_buffer.Seek(m_skipedLength, SeekOrigin.Begin);
			Serializer.Serialize(m_buffer, header);
			Serializer.Serialize(m_buffer, m_extends);
			m_sendCommand(new Command(m_sendingCommand, m_buffer.ToArray()));
			m_buffer.SetLength(0);
		}
		// Fields
        private CommandSenderDelegate m_sendCommand;
		private byte m_sendingCommand;
		private bool m_sending;								// Begin()~End()-, 중첩해서 호출할 수 없다.
		private uint m_serialNumber;
		/// <summary>
		/// Number of items in the open piece, written into its header; it is 0 between pieces.
		/// </summary>
		private ushort m_itemCount;							// 조각 갯수
		/// <summary>
		/// Bytes in the open piece, including its header; 0 means no piece is open, which tells Add
		/// to start a new one.
		/// </summary>
		private long m_writtenLength;						// 조각 길이
		/// <summary>
		/// Offset at which each piece's header is written; every assignment sets it to 0.
		/// </summary>
		private long m_skipedLength;						// 스킵 길이
		private Extends m_extends;
		private MemoryStream m_buffer;
	}
}
