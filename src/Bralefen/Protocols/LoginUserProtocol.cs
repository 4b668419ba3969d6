namespace Bralefen.Protocols
{
    /// <summary>
    /// Port 2593 is a const, so changing it requires recompiling every assembly that uses it.
    /// </summary>
    public class LoginUserProtocol
    {
        /// <summary>
        /// 登录服务器UserServer侦听ServerGT的端口 : Login Server User Port
        /// </summary>
        public const ushort DEFAULT_LOGIN_SERVER_USER_PORT = 2593;
    }
}
