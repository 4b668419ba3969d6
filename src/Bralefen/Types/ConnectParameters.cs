/*
 * Holds what is needed to open a connection: credentials, the login domain, reconnect limits, the
 * endpoint and a client key. The parameterless constructor fills the strings with empty values and
 * leaves ipEndpoint null. The copy constructor duplicates another instance, and ToParameters
 * decodes a packed login code into a new instance.
 */
namespace Bralefen.Types
{
    using System;
    using System.Net;

    public class ConnectParameters
    {
        public string userName
        {
            get;
            set;
        }

        public string password
        {
            get;
            set;
        }

        public string initialGameName
        {
            get;
            set;
        }

        public uint checkKey
        {
            get;
            set;
        }

        public uint reconnectDelay
        {
            get;
            set;
        }

        public uint reconnectMaxTries
        {
            get;
            set;
        }

        public WebDomainType userDomain
        {
            get;
            set;
        }

        public IPEndPoint ipEndpoint
        {
            get;
            set;
        }

        public UserClientKey userClientKey
        {
            get;
            set;
        }

        public ConnectParameters()
        {
            userName = string.Empty;
            password = string.Empty;
            initialGameName = string.Empty;
            checkKey = 0;
            reconnectDelay = 0;
            reconnectMaxTries = 0;
            userDomain = WebDomainType.UNDEFINED;
            // ipEndpoint is the only member left null by default.
            ipEndpoint = null;
            userClientKey = new UserClientKey();
        }

        /// <summary>
        /// A shallow copy: ipEndpoint and userClientKey are reference types, so the copy shares
        /// those objects with rhs.
        /// </summary>
        public ConnectParameters(ConnectParameters rhs)
        {
            userName = rhs.userName;
            password = rhs.password;
            initialGameName = rhs.initialGameName;
            checkKey = rhs.checkKey;
            reconnectDelay = rhs.reconnectDelay;
            reconnectMaxTries = rhs.reconnectMaxTries;
            userDomain = rhs.userDomain;
            ipEndpoint = rhs.ipEndpoint;
            userClientKey = rhs.userClientKey;
        }

        // 登入時的規則，前面兩個字頭是平台ID，後面42碼是帳號，再後面30碼是密碼
        // 移除規則時，前面兩碼一定是UserDomainType(webdomaintype/WebServiceType),兩碼後是帳號42碼，剩下的30碼是密碼
        public static ConnectParameters ToParameters(string loginCode,bool isWebMix)
        {
             int domainPosition = 0; //第一位
             int domainLength = 2;
             int userNamePosition = domainPosition + domainLength;//==2
             int userNameLength = 42;
             int passWordPosition = userNamePosition + userNameLength;// 44
             int passWordLength = 30;
             ConnectParameters cp = new ConnectParameters();
            
            //將 domain 取出轉換後寫入cp.userDomain
            WebDomainType domainType = UserTypes.GetWebDomainType(loginCode.Substring(domainPosition, domainLength));
            // When isWebMix is true, one domain value is swapped for its web counterpart; every
            // other domain passes through unchanged.
            cp.userDomain = isWebMix && WebDomainType.GAMETOWER == domainType ? WebDomainType.GAMETOWER_WEB : domainType;
                
            string userHexString = loginCode.Substring(userNamePosition, userNameLength);
            // Each two hex digits become one character, so the 42 digits give a 21-character name.
            // For example, the pair "41" parses to 65 and becomes "A".
            for (int i = 0; i < userHexString.Length; i += 2)
            {
                int num = System.Convert.ToInt32(userHexString.Substring(i, 2), 16);
                cp.userName +=  Char.ConvertFromUtf32(num);
            }

            // The password field yields 15 characters the same way. The code must be at least 74
            // characters long or Substring throws, and a non-hex pair makes Convert.ToInt32 throw
            // FormatException.
            string passWordHexString = loginCode.Substring(passWordPosition, passWordLength);
            for (int j = 0; j < passWordHexString.Length; j += 2)
            {
                int num = System.Convert.ToInt32(passWordHexString.Substring(j, 2), 16);
                cp.password +=  Char.ConvertFromUtf32(num);
            }
            return cp;

        }
    }
}
