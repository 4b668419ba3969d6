// Stand-in game servers: the legacy login server (WebConfig's Login, or a LoginModel's endpoint).
// It checks the user at LOGIN, sends the central server status and payment type, then answers
// the login result (command 11) or resume request (command 30) from the account.
using Bralefen.Common;
using Bralefen.Serialization;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    public class LegacyLoginServer : Server
    {
        /// <summary>The central server name the client accepts (Gt1LoginTransceiver compares it).</summary>
        public const string CENTRAL_NAME = "GameTower2";

        public LegacyLoginServer(Host host)
            : base(host, "legacyLogin")
        {
        }

        public override LoginPermissionData OnLogin(Connection connection, LoginPermissionData data)
        {
            return AnswerAccount(connection, data);
        }

        public override void OnReady(Connection connection)
        {
            Server central = host.FindServer("login") ?? host.baseServer;
            var status = new CentralServerStatus { name = CENTRAL_NAME, ip = "127.0.0.1", port = central.port, population = central.connections.Count };
            var command = new Command((byte)Gt1LoginProtocol.L2C_SERVER_STATUS);
            command.WriteObject(status);
            connection.Send(command);
            command = new Command((byte)Gt1LoginProtocol.L2C_PAYMENT_TYPE);
            command.WriteObject(new PaymentStatus { points = connection.account.money });
            connection.Send(command);
        }

        public override void OnCommand(Connection connection, Command command)
        {
            Account account = connection.account;
            switch (command.type)
            {
                case 11:
                    Permit(connection, account);
                    break;
                case 30:
                    // ResumePlayInfo: the 72-byte login result, then the game kind.
                    command.ReadObject<NmEncodeLoginResult>();
                    if (command.ReadInt16() == account.resumeGameKind)
                    {
                        Permit(connection, account);
                        break;
                    }
                    var failure = new Command((byte)Gt1LoginProtocol.L2C_RESUME_PLAY_FAILURE);
                    failure.WriteObject(new ResumePlayFailure { gameTitle = account.resumeGameTitle });
                    connection.Send(failure);
                    break;
                case 12:
                    // The client has taken the permit and cannot hang up itself.
                    connection.Close();
                    break;
            }
        }

        /// <summary>LoginTransferPermission: the permission, padding, then the message.</summary>
        private static void Permit(Connection connection, Account account)
        {
            PERMISSION_TYPE permission = PERMISSION_TYPE.OK;
            string content = "127.0.0.1";
            if (account.nickname.Length == 0)
            {
                permission = PERMISSION_TYPE.NO_NICKNAME;
                content = "lc" + account.accountId;
            }
            else if (account.transferMessage.Length > 0)
            {
                permission = PERMISSION_TYPE.ACCOUNT_HK;
                content = account.transferMessage;
            }
            var command = new Command((byte)Gt1LoginProtocol.L2C_PERMIT_TRANSFER);
            command.WriteUint8((byte)permission);
            command.WriteUint8(0);
            command.WriteString(content, StringType.WIDE_UTF8);
            connection.Send(command);
        }
    }
}
