/*
 * Login request record holding version, user name, password and zone index, then a client-computed
 * check key, client id and permission byte. GetObjectData writes the fields in exactly that order.
 */
using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
	public class LoginPermissionData : GtSerializable
	{
		// 版本
		public short version { get; set; }
		// user id
		public string userName { get; set; }
		// user password
		public string password { get; set; }
		// zone id
		public int idx { get; set; }

		// client 自己算出來的 checkkey
		public uint checkkey { get; set; }
		// client id
		public byte clientId { get; set; }
		// 權限（是否可登入 ? 可否提升 player 程度 ?）
		public byte permission { get; set; }

		public LoginPermissionData()
		{
			// Defaults to PROTOCOL_VERSION (17), so a new record carries that version unless a
			// caller overwrites it.
			version = LegacyProtocol.PROTOCOL_VERSION;
			userName = string.Empty;
			password = string.Empty;
			idx = 0;

			checkkey = 0;
			clientId = 0;
			permission = 0;
		}

		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => version);
			// Name and password go out as fixed char arrays of 21 and 15 units, each leaving room
			// for a terminating null.
			info.AddValue(() => userName, StringType.CHAR_ARRAY, (short)ConstValue.USER_NAME_LENGTH);
			info.AddValue(() => password, StringType.CHAR_ARRAY, (short)ConstValue.USER_PASSWORD_LENGTH);
			info.AddValue(() => idx);

			info.AddValue(() => checkkey);
			info.AddValue(() => clientId);
			info.AddValue(() => permission);
		}

		public LoginPermissionData Clone()
		{
			return new LoginPermissionData()
			{
				version = this.version,
				userName = this.userName,
				password = this.password,
				idx = this.idx,
				checkkey = this.checkkey,
				clientId = this.clientId,
				permission = this.permission
			};
		}
	}
}
