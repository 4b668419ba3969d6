/*
 * Holds one message: a type byte plus up to MAX_CONTENT_LENGTH bytes of content in a fixed buffer,
 * written and read through one MemoryStream over that buffer. The typed Write methods append at
 * the stream position and set contentLength to that position. The Read methods consume from the
 * same position, so after writing, call ResetContentPosition before reading back. Serialize and
 * Deserialize move a command to and from a stream as type, length and content bytes, and Clone
 * copies a command through that round trip.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Solrotix;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.Common
{
	public class Command : CustomizeSerializable
	{
		// Constructors
		public Command()
			: this(0)
		{
		}
		public Command(byte type)
		{
			this.type = type;
			contentLength = 0;
			// The buffer is allocated at full size and wrapped by a MemoryStream that cannot grow,
			// so a write past MAX_CONTENT_LENGTH bytes throws instead of expanding the buffer.
			contentData = new byte[MAX_CONTENT_LENGTH];
			m_stream = new MemoryStream(contentData);
		}
		public Command(byte type, object value)
			: this(type)
		{
			WriteContent(value);
		}
		public Command(byte type, string value, StringType stringType)
			: this(type)
		{
			WriteString(value, stringType);
		}
		public Command(byte type, byte[] data)
			: this(type)
		{
			WriteArray(data);
		}
		// Methods
		public Command Clone()
		{
			MemoryStream stream = new MemoryStream();
			Serialize(stream);
			// 다시 처음부터 읽을 수 있게끔..
			stream.Position = 0;
			Command cmd = new Command();
			cmd.Deserialize(stream);
			return cmd;
		}
		public void Serialize(Stream stream)
		{
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(type);
			bw.Write(contentLength);
			// The wire form is one type byte, a two-byte length and then the content, so a command
			// with contentLength 10 takes 13 bytes.
			bw.Write(contentData, 0, contentLength);
		}
		public void Deserialize(Stream stream)
		{
			BinaryReader br = new BinaryReader(stream);
			byte newType = br.ReadByte();
			ushort newContentLength = br.ReadUInt16();
			// The length is checked before type or contentLength change, so a record that claims
			// 3000 bytes throws and leaves this command's fields as they were.
			if (newContentLength > contentData.Length)
				throw new InvalidDataException(string.Format("Command content length {0} exceeds maximum {1}", newContentLength, contentData.Length));
			type = newType;
			contentLength = newContentLength;
			br.Read(contentData, 0, contentLength);
			// Rewinds so that the Read methods start at the first content byte; a Write made now
			// would overwrite the content from the start.
			ResetContentPosition();
		}
		// Write methods
		public void WriteInt32(Int32 value)
		{
			WriteContent(value);
		}
		public void WriteInt16(Int16 value)
		{
			WriteContent(value);
		}
		public void WriteInt8(sbyte value)
		{
			WriteContent(value);
		}
		public void WriteUint32(UInt32 value)
		{
			WriteContent(value);
		}
		public void WriteUint16(UInt16 value)
		{
			WriteContent(value);
		}
		public void WriteUint8(byte value)
		{
			WriteContent(value);
		}
		public void WriteFloat(float value)
		{
			WriteContent(value);
		}
		public void WriteDouble(double value)
		{
			WriteContent(value);
		}
		public void WriteBoolean(bool value)
		{
			WriteContent(value);
		}
		public void WriteString(string value, StringType stringType)
		{
			Serializer.Serialize(m_stream, value, stringType);
			// contentLength is the stream position, not a running total, so a write made after a
			// read or an OffsetPosition call sets the length to wherever the position stood.
			contentLength = (ushort)m_stream.Position;
		}
		public void WriteObject<T>(T value)
		{
			WriteContent(value);
		}
        public void WriteArray<T>(T[] values)
		{
			Serializer.Serialize(m_stream, values);
			contentLength = (ushort)m_stream.Position;
		}
        public void WriteVector<T>(List<T> values)
        {
            Serializer.Serialize(m_stream, values);
            contentLength = (ushort)m_stream.Position;
        }
        public void WriteArray(string[] values, StringType stringType)
		{
			Serializer.Serialize(m_stream, values, stringType);
			contentLength = (ushort)m_stream.Position;
		}
		// Read methods
		public Int32 ReadInt32()
		{
			Int32 value = 0;
			ReadContent(ref value);
			return value;
		}
		public Int16 ReadInt16()
		{
			Int16 value = 0;
			ReadContent(ref value);
			return value;
		}
		public sbyte ReadInt8()
		{
			sbyte value = 0;
			ReadContent(ref value);
			return value;
		}
		public UInt32 ReadUint32()
		{
			UInt32 value = 0;
			ReadContent(ref value);
			return value;
		}
		public UInt16 ReadUint16()
		{
			UInt16 value = 0;
			ReadContent(ref value);
			return value;
		}
		public byte ReadUint8()
		{
			byte value = 0;
			ReadContent(ref value);
			return value;
		}
		public float ReadFloat()
		{
			float value = 0.0f;
			ReadContent(ref value);
			return value;
		}
		public double ReadDouble()
		{
			double value = 0.0;
			ReadContent(ref value);
			return value;
		}
		public bool ReadBoolean()
		{
			bool value = false;
			ReadContent(ref value);
			return value;
		}
		public string ReadString(StringType stringType)
		{
			string value = string.Empty;
			Serializer.Deserialize(m_stream, ref value, stringType);
			return value;
		}
		public T ReadObject<T>() where T : new()
		{
			T value = new T();
			ReadContent(ref value);
			return value;
		}
        public T[] ReadArray<T>(int size) where T : new()
		{
			T[] values = new T[size];
			Serializer.Deserialize(m_stream, ref values);
			return values;
		}
        public List<T> ReadVector<T>() where T : new()
        {
            List<T> values = new List<T>();
            Serializer.Deserialize(m_stream, ref values);
            return values;
        }
        public string[] ReadArray(int size, StringType stringType)
		{
			string[] values = new string[size];
			Serializer.Deserialize(m_stream, ref values, stringType);
			return values;
		}
		// Utility methods
		public void ResetContentPosition()
		{
			m_stream.Position = 0;
		}
		public void OffsetPosition(int offset)
		{
			// Moves the shared read and write position, for example to skip content bytes without
			// decoding them.
			m_stream.Position += offset;
		}
		// Helper methods
		void WriteContent<T>(T value)
		{
			Serializer.Serialize(m_stream, value);
			contentLength = (ushort)m_stream.Position;
		}
		void ReadContent<T>(ref T value) where T : new()
		{
			Serializer.Deserialize(m_stream, ref value);
		}
		// Properties
		public byte type { get; private set; }
		/// <summary>
		/// Counts the valid bytes at the start of contentData; only these bytes are serialized, and
		/// any bytes after them are ignored.
		/// </summary>
		public ushort contentLength { get; private set; }
		public byte[] contentData { get; private set; }
		// Constants
        public const ushort MAX_CONTENT_LENGTH = 2056;
		// Fields
		private MemoryStream m_stream;
	}
}
