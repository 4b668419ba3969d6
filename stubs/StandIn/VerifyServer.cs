// Stand-in game servers: a captcha verify server (WebConfig's Verify and Verify2). It answers a
// user's HS_GAME2C_ENCODE from the account's captcha code.
using Bralefen.Common;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    public class VerifyServer : Server
    {
        public VerifyServer(Host host, string name)
            : base(host, name)
        {
        }

        public override LoginPermissionData OnLogin(Connection connection, LoginPermissionData data)
        {
            return Answer(data, PERMISSION_TYPE.OK);
        }

        /// <summary>
        /// The account's captcha code passes; a code from 1 to MAX_PICTURES asks for the pictures,
        /// which show the code's digits; anything else, or an unknown user, fails.
        /// </summary>
        public override void OnCommand(Connection connection, Command command)
        {
            if ((byte)LegacyVerifyProtocol.HS_GAME2C_ENCODE != command.type)
            {
                return;
            }
            HsEncode request = command.ReadObject<HsEncode>();
            Account account = host.FindAccount(request.userName);
            if (account != null && request.code == account.captchaCode)
            {
                var result = new HsEncodeResult { type = 1, code = account.captchaCode, result = "hs-" + account.userName };
                var reply = new Command((byte)LegacyVerifyProtocol.HS_GAME2C_ENCODE_SUCCESS);
                reply.WriteObject(result);
                connection.Send(reply);
            }
            else if (account != null && request.code >= 1 && request.code <= HsEncodePic.MAX_PICTURES)
            {
                var pic = new HsEncodePic();
                string digits = account.captchaCode.ToString("D4");
                for (int i = 0; i < HsEncodePic.MAX_PICTURES; ++i)
                {
                    pic.pictures[i] = new EsPic();
                    for (int p = 0; p < EsPic.PIXELS; ++p)
                    {
                        pic.pictures[i].pixels[p] = (byte)digits[digits.Length - 4 + i];
                    }
                }
                var reply = new Command((byte)LegacyVerifyProtocol.HS_GAME2C_ENCODE_PIC);
                reply.WriteObject(pic);
                connection.Send(reply);
            }
            else
            {
                connection.Send(new Command((byte)LegacyVerifyProtocol.HS_GAME2C_ENCODE_FAILED));
            }
        }
    }
}
