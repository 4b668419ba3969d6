/*
 * Chat message record sent between users. It holds sender and receiver names, state, type and
 * color bytes, then the text with its length in front. TalkData serializes by hand so the length
 * byte can precede the text. Deserialize reads the same fields in the same order and uses that
 * byte to size the text buffer. GtUserActionNotify is a fixed record of two names and a result
 * byte.
 */
using Bralefen.Serialization;
using Bralefen.Types;

namespace LanvaNix.Protocols
{
	// 傳送給他人的訊息內容
	public sealed class TalkData : CustomizeSerializable
	{
		public UserName fromUser { get; set; }
		public UserName toUser { get; set; }
		public UserState state { get; set; }
		public byte type { get; set; }
		public byte color { get; set; }
		private string m_content;

		public byte contentLength
		{
			// The length counts the Big5 bytes written; over 255 bytes it wraps.
			get { return (byte)(Big5Converter.ToBig5(m_content).Length); }
			private set { /* nothing */ }
		}

		public string content
		{
			get { return m_content; }
			set
			{
				contentLength = (byte)(value.Length);
				m_content = value;
			}
		}

		public TalkData()
		{
			fromUser = new UserName();
			toUser = new UserName();
			state = UserState.NONE;
			type = 0;
			color = 0;
			content = string.Empty;
		}

		/// <summary>
		/// Field order here must match Deserialize exactly; each write is preceded by an alignment
		/// step for that field's type.
		/// </summary>
		public void Serialize(System.IO.Stream stream)
		{
			Serializer.AdjustGtAlignment(stream, fromUser);
			Serializer.Serialize(stream, fromUser);
			Serializer.AdjustGtAlignment(stream, toUser);
			Serializer.Serialize(stream, toUser);

			Serializer.AdjustGtAlignment(stream, state);
			Serializer.Serialize(stream, state);
			Serializer.AdjustGtAlignment(stream, type);
			Serializer.Serialize(stream, type);
			Serializer.AdjustGtAlignment(stream, color);
			Serializer.Serialize(stream, color);

			// The length byte is written before the text so the reader can size its buffer. It
			// comes from the getter, which recomputes it from the current content each time.
			Serializer.AdjustGtAlignment(stream, contentLength);
			Serializer.Serialize(stream, contentLength);

			char[] content_c = content.ToCharArray();
			Serializer.AdjustGtAlignment(stream, content);
			Serializer.Serialize(stream, content_c, StringType.NARROW);
		}

		public void Deserialize(System.IO.Stream stream)
		{
			var fromUserTemp = new UserName();
			Serializer.AdjustGtAlignment(stream, fromUserTemp);
			Serializer.Deserialize(stream, ref fromUserTemp);
			fromUser = fromUserTemp;

			var toUserTemp = new UserName();
			Serializer.AdjustGtAlignment(stream, toUserTemp);
			Serializer.Deserialize(stream, ref toUserTemp);
			toUser = toUserTemp;

			UserState stateTemp = UserState.NONE;
			Serializer.AdjustGtAlignment(stream, stateTemp);
			Serializer.Deserialize(stream, ref stateTemp);
			state = stateTemp;

			byte typeTemp = 0;
			Serializer.AdjustGtAlignment(stream, typeTemp);
			Serializer.Deserialize(stream, ref typeTemp);
			type = typeTemp;

			byte colorTemp = 0;
			Serializer.AdjustGtAlignment(stream, colorTemp);
			Serializer.Deserialize(stream, ref colorTemp);
			color = colorTemp;

			byte contentLength_ = 0;
			Serializer.AdjustGtAlignment(stream, contentLength_);
			Serializer.Deserialize(stream, ref contentLength_);

			// Allocates exactly the number of characters the length byte announced; a length of 0
			// gives an empty string.
			char[] tempContent = new char[contentLength_];
			Serializer.AdjustGtAlignment(stream, tempContent);
			Serializer.Deserialize(stream, ref tempContent, StringType.NARROW);
			// Assigning through the property keeps m_content as the only stored text.
			content = new string(tempContent);
		}
	}

	// Server 回應自己是否接受請求
    // ----------------------------------------------------------------------
	// token 回應如何
	public sealed class GtUserActionNotify : GtSerializable
	{
		public UserName user { get; private set; }
		public UserName friend { get; private set; }
		public byte result { get; private set; }

		public GtUserActionNotify() : this(new UserName(), new UserName(), 0)
		{
		}
		public GtUserActionNotify(UserName user, UserName friend, byte result)
		{
			this.user = user;
			this.friend = friend;
			this.result = result;
		}

		/// <summary>
		/// Written in the order user, friend, result; a reader must use the same order.
		/// </summary>
		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => user);
			info.AddValue(() => friend);
			info.AddValue(() => result);
		}
	}
}
