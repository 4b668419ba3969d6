/*
 * Declares the two chat records. UserSendMessage has a settable nickname and message.
 * UserReceivedMessage adds a numeric id, and its properties can be set only inside the class. Both
 * list their fields for serialization in the order nickname, message, then id, with the strings as
 * wide strings.
 */
using System;
using Solrotix;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.Common;
using Bralefen.Protocols;

namespace Bralefen.Protocols
{
	// UserSendMessage
    public sealed class UserSendMessage : Serializable
	{
		// Constructors
		public UserSendMessage()
		{
			nickname = string.Empty;
			message = string.Empty;
		}
		// Properties
		public string nickname { get; set; }
		public string message { get; set; }
		// Methods
		public void GetObjectData(SerializationInfo info)
		{
            info.AddValue(() => this.nickname, StringType.WIDE);
            info.AddValue(() => this.message, StringType.WIDE);
		}
	}

	// UserReceivedMessage
    public sealed class UserReceivedMessage : Serializable
	{
		// Constructors
		public UserReceivedMessage()
			: this(string.Empty, string.Empty, 0)
		{
		}
		/// <summary>
		/// The parameterless constructor passes empty strings and id 0 here.
		/// </summary>
		public UserReceivedMessage(string nickname, string message, uint id)
		{
			this.nickname = nickname;
			this.message = message;
			this.id = id;
		}
		// Properties
		public string nickname { get; private set; }
		public string message { get; private set; }
		public uint id { get; private set; }
		// Methods
		public void GetObjectData(SerializationInfo info)
		{
            info.AddValue(() => this.nickname, StringType.WIDE);
            info.AddValue(() => this.message, StringType.WIDE);
            info.AddValue(() => this.id);
		}
	}
}
