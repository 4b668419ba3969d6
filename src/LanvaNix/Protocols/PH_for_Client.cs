/*
 * Picture and code-submission records for verification. HsEncodePic carries four EsPic images of
 * raw pixel bytes, and HsEncode carries a user name with a numeric code.
 */
using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
    // ==========================================================================================================
	// encode picture 圖片
	public class EsPic : GtSerializable
	{
		public const uint WIDTH = 16;
		public const uint HEIGHT = 24;
		/// <summary>
		/// 16 × 24 gives 384 bytes per picture, which is the fixed count GetObjectData writes.
		/// </summary>
		public const uint PIXELS = WIDTH * HEIGHT;

		public byte[] pixels { get; private set; }
		public EsPic()
		{
			pixels = new byte[PIXELS];
		}

		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => pixels, (short)PIXELS);
		}
	}

	// hs encode picture 驗證碼的圖片
	public class HsEncodePic : GtSerializable
	{
		public const uint MAX_PICTURES = 4;
		public EsPic[] pictures { get; private set; }
		public HsEncodePic()
		{
			pictures = new EsPic[MAX_PICTURES];
		}

		public void GetObjectData(SerializationInfo info)
		{
			// Writes a fixed count of four pictures; the constructor only creates the array, so
			// its slots start as null.
			info.AddValue(() => pictures, (short)MAX_PICTURES);
		}
	}


	// ==========================================================================================================
	// hs encode
	public class HsEncode : GtSerializable
	{
		public string userName { get; set; }
		public uint code { get; set; }
		public HsEncode()
		{
			userName = string.Empty;
			code = 0;
		}

		public void GetObjectData(SerializationInfo info)
		{
			// The user name is written as a narrow string in a 21-unit field, before the code.
			info.AddValue(() => userName, StringType.NARROW, (short)ConstValue.USER_NAME_LENGTH);
			info.AddValue(() => code);
		}
	}
}
