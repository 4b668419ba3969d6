/*
 * Wraps one sent message with an ExpiredTime of 5000 started at construction, so expired becomes
 * true once that time has passed after sending.
 */
using Solrotix;

namespace Bralefen.User.Chatroom
{
    /// <summary>
    /// 自分が書きこんだ内容
    /// チャットテロ判定に使用
    /// </summary>
    class SentChatMessage
    {
        public SentChatMessage(string message)
        {
            time = new ExpiredTime(5000);
            this.message = message;
        }

        public bool expired { get { return time.IsExpired(); } }

        ExpiredTime time { get; set; }
        public string message { get; private set; }
    }
}
