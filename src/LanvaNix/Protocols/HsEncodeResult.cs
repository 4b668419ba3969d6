/*
 * Carries a verification result as a type byte, a numeric code and a narrow string in a fixed
 * 66-unit field, written in that order.
 */
using Bralefen.Serialization;

namespace LanvaNix.Protocols
{
	// hs encode result
	public class HsEncodeResult : GtSerializable
	{
		const short NM_ENCODE_RESULT_SIZE = 66;

		public byte type { get; set; }
		public uint code { get; set; }
		public string result { get; set; }
		public HsEncodeResult()
		{
			type = 0;
			code = 0;
			result = string.Empty;
		}

		public void GetObjectData(SerializationInfo info)
		{
			info.AddValue(() => type);
			info.AddValue(() => code);
			info.AddValue(() => result, StringType.NARROW, NM_ENCODE_RESULT_SIZE);
		}
	}
}
