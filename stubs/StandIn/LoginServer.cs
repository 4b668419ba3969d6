// Stand-in game servers: the login server. It checks the account and its check key, permits the
// transfer to the stand-in base on 127.0.0.1 and completes it once the user is ready there.
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    public class LoginServer : Server
    {
        private readonly List<Connection> m_permitted = new List<Connection>();

        public LoginServer(Host host)
            : base(host, "login")
        {
        }

        public override LoginPermissionData OnLogin(Connection connection, LoginPermissionData data)
        {
            return AnswerAccount(connection, data);
        }

        /// <summary>A transfer to a game the base does not have is rejected.</summary>
        public override void OnCommand(Connection connection, Command command)
        {
            if ((byte)UserToLoginCommandType.REQUEST_TRANSFER != command.type)
            {
                return;
            }
            var request = command.ReadObject<RequestTransferContent>();
            var permit = new PermitTransferContent { result = TransferResult.ALLOWED, baseAddress = "127.0.0.1", basePort = (ushort)host.baseServer.port };
            if (request.gameName.Length > 0 && !host.baseServer.HasGame(request.gameName))
            {
                permit.result = TransferResult.DENIED_NO_BASE;
            }
            else
            {
                m_permitted.Add(connection);
            }
            var reply = new Command((byte)LoginToUserCommandType.PERMIT_TRANSFER);
            reply.WriteObject(permit);
            connection.Send(reply);
        }

        /// <summary>Called by the base server when the account's user is ready there.</summary>
        public void CompleteTransfer(Account account)
        {
            foreach (Connection connection in m_permitted.FindAll(c => c.account.accountId == account.accountId))
            {
                connection.Send(new Command((byte)LoginToUserCommandType.COMPLETE_TRANSFER));
                m_permitted.Remove(connection);
            }
        }

        public override void OnClosed(Connection connection)
        {
            m_permitted.Remove(connection);
            base.OnClosed(connection);
        }
    }
}
