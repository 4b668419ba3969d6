using Bralefen.User.Detail;

namespace Bralefen.User
{
    /// <summary>User Manager 工廠
    /// </summary>
    public static class UserClientFactory
    {
        /// <summary>
        /// 產生一個User Manager
        /// </summary>
        /// <param name="callbacks">User Manager使用到的async callback</param>
        /// <returns></returns>
        public static IUserClient CreateUserClient(IUserClientCallbacks callbacks)
        {
            // Every call builds a new UserClient with the given callbacks. Nothing is cached, so
            // two calls give two separate clients.
            return new UserClient(callbacks);
        }
    }
}
