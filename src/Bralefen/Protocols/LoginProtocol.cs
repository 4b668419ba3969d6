namespace Bralefen.Protocols
{
    /// <summary>
    /// Login port 2594 sits one above 2593 in LoginUserProtocol; keep the two distinct.
    /// </summary>
    public class LoginProtocol
    {
        /// <summary>
        /// 登录服务器协议端口 : Login Server Protocol Port
        /// </summary>
        public const ushort DEFAULT_LOGIN_SERVER_GT_USER_PORT = 2594;    
    }
}
