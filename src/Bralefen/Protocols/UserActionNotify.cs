using Bralefen.Serialization;
using Bralefen.Types;

namespace Bralefen.Protocols
{
    /// <summary>
    /// A friend's login or logout as the message service sends it, and as MessageClient hands it to
    /// the friend list.
    /// </summary>
    public sealed class UserActionNotify : Serializable
    {
        public UserActionNotify()
            : this(string.Empty, new AccountId(), 0)
        {
        }

        public UserActionNotify(string nickname, AccountId accountId, byte result)
        {
            this.nickname = nickname;
            this.accountId = new AccountId(accountId.id);
            this.result = result;
        }

        public string nickname { get; private set; }
        public AccountId accountId { get; private set; }
        public byte result { get; private set; }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => this.nickname, StringType.WIDE);
            info.AddValue(() => this.accountId);
            info.AddValue(() => this.result);
        }
    }
}
