namespace LanvaNix.Protocols
{
	public class ConstValue
	{
		/// <summary>
		/// Each length counts the terminating null byte, so the usable text is one character
		/// shorter.
		/// </summary>
		public const uint  USER_NAME_LENGTH     = 21;	// 20 code + 1 null
		public const uint  USER_PASSWORD_LENGTH = 15;	// 14 code + 1 null
		public const uint  USER_NICKNAME_LENGTH = 15;	// 14 code + 1 null

		/// <summary>
		/// HsEncodeResult uses its own size of 66 for the result field, not this value.
		/// </summary>
		public const uint	NM_ENCODE_RESULT_SIZE	= 67;	// MAX_NICKNAME_LEN + 1;
		public const uint	MAX_MSG_TEXT			= 32;	// 遊戲過程中的文句
	}
}
