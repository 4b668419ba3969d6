// Stand-in game servers: the base server. It relays service commands between the user and the
// stand-in's services.
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    /// <summary>One service the base server relays to, such as FINANCE or MESSAGE.</summary>
    public interface IService
    {
        ServiceType type { get; }
        void OnCommand(Connection user, Command command);
    }

    public class BaseServer : Server
    {
        private readonly Dictionary<ServiceType, IService> m_services = new Dictionary<ServiceType, IService>();

        public BaseServer(Host host)
            : base(host, "base")
        {
        }

        public void Register(IService service)
        {
            m_services[service.type] = service;
        }

        /// <summary>The connected user of that account, or null.</summary>
        public Connection FindUser(uint accountId)
        {
            return connections.Find(c => c.isOpen && c.account != null && c.account.accountId == accountId);
        }

        /// <summary>Sends a service's command to a user, wrapped as the base server wraps it.</summary>
        public void SendFromService(Connection user, ServiceType type, Command command)
        {
            user.Send(Wrap((byte)BaseToUserCommandType.REDIRECT_FROM_SERVICE, (uint)type, command));
        }

        public override LoginPermissionData OnLogin(Connection connection, LoginPermissionData data)
        {
            Account account = host.FindAccount(data.userName);
            if (account == null || (account.password != data.password && account.checkKey != data.checkkey))
            {
                return Answer(data, PERMISSION_TYPE.UNKNOWN_USER);
            }
            connection.account = account;
            return Answer(data, PERMISSION_TYPE.OK);
        }

        public override void OnCommand(Connection connection, Command command)
        {
            switch ((UserToBaseCommandType)command.type)
            {
                case UserToBaseCommandType.REDIRECT_TO_SERVICE:
                case UserToBaseCommandType.PASS_TO_SERVICE:
                    Command inner;
                    uint index = Unwrap(command, out inner);
                    IService service;
                    if (m_services.TryGetValue((ServiceType)index, out service))
                    {
                        service.OnCommand(connection, inner);
                    }
                    break;
            }
        }

        /// <summary>The RedirectContent layout: u32 index, then the inner command.</summary>
        public static Command Wrap(byte type, uint index, Command inner)
        {
            var command = new Command(type);
            command.WriteUint32(index);
            command.WriteObject(inner);
            return command;
        }

        public static uint Unwrap(Command command, out Command inner)
        {
            uint index = command.ReadUint32();
            inner = command.ReadObject<Command>();
            return index;
        }
    }
}
