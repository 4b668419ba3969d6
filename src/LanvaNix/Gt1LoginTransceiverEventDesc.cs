/*
 * Carries the input for a login exchange: credentials, a check key, a central server status and a
 * permit message. The constructor gives every field a non-null default.
 */
using LanvaNix.Protocols;

namespace LanvaNix
{
    public class Gt1LoginTransceiverEventDesc
    {
        public string username { get; set; }
        public string password { get; set; }

        //1代表從已登入改變到UserInfo log in;IUserService.Login第一次呼叫為0
        public uint checkKey { get; set; }

        //Central狀態
        public CentralServerStatus centralStatus { get; set; }

        //login前有可能先查驗帳號,決定是否允許
        public string permitMessage { get; set; }

        public Gt1LoginTransceiverEventDesc()
        {
            username = string.Empty;
            password = string.Empty;
            checkKey = 0;
            // A status object is always created, so readers never get null here unless a caller
            // assigns it.
            centralStatus = new CentralServerStatus();
            permitMessage = string.Empty;
        }
    }
}
