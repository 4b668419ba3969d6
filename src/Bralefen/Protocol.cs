namespace Bralefen
{
    /// <summary>
    /// Command limit is 512 * 4 = 2048; broadcast limit is 256 * 4 = 1024, exactly half.
    /// </summary>
    public class Protocol
    {
		/// <summary>
		/// 网关协议开始标志
		/// Gateway Protocol Begin
		/// </summary>
		public const uint BRALEFEN_PROTOCOL_BEGIN = 16;

		/// <summary>
		/// 命令内容最大长度
		/// Max Command Content Length
		/// </summary>
		public const uint MAX_COMMAND_CONTENT_LENGTH = 512 * 4;

		/// <summary>
		/// 广播内容最大长度
		/// Max Broadcast Content Length (BC comand return)
		/// </summary>
		public const uint MAX_BROADCAST_CONTENT_LENGTH = 256 * 4;    
    }
}
