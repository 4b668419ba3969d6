// Stand-in game servers: one account of data/accounts.json.
namespace StandIn
{
    public class Account
    {
        public string userName = string.Empty;
        public string password = string.Empty;
        public string nickname = string.Empty;
        public uint accountId;
        public int money;
        /// <summary>The captcha answer the verify server expects for this user.</summary>
        public uint captchaCode;
        /// <summary>The check key a login with this key instead of a password must carry.</summary>
        public uint checkKey;
        /// <summary>Non-empty for an account due for transfer: the legacy login's message.</summary>
        public string transferMessage = string.Empty;
        /// <summary>The game the account can resume (legacy login command 30), and its title.</summary>
        public short resumeGameKind;
        public string resumeGameTitle = string.Empty;
        /// <summary>The user's VIP level and the domain (WebDomainType) the user came from.</summary>
        public byte vipLevel;
        public byte domain;
    }
}
