// Stand-in game servers: the base server. It relays service commands between the user and the
// stand-in's services.
using System.Collections.Generic;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    /// <summary>
    /// One part of a service the base server relays to, such as FINANCE or MESSAGE. Every part
    /// registered for a type gets every command of that type and answers those it knows.
    /// </summary>
    public interface IService
    {
        ServiceType type { get; }
        void OnCommand(Connection user, Command command);
    }

    /// <summary>A game on the base server; its index is its place in the base's game list.</summary>
    public interface IGame
    {
        string name { get; }
        void OnCommand(Connection user, Command command);
    }

    public class BaseServer : Server
    {
        private readonly List<IService> m_services = new List<IService>();
        private readonly List<IGame> m_games = new List<IGame>();

        public BaseServer(Host host)
            : base(host, "base")
        {
        }

        public void Register(IService service)
        {
            m_services.Add(service);
        }

        public void Register(IGame game)
        {
            m_games.Add(game);
        }

        public List<IGame> games
        {
            get { return m_games; }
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

        /// <summary>Sends a game's command to a user, wrapped with the game's index.</summary>
        public void SendFromGame(Connection user, IGame game, Command command)
        {
            user.Send(Wrap((byte)BaseToUserCommandType.REDIRECT_FROM_GAME, (uint)m_games.IndexOf(game), command));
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
            Command inner;
            switch ((UserToBaseCommandType)command.type)
            {
                case UserToBaseCommandType.REDIRECT_TO_SERVICE:
                case UserToBaseCommandType.PASS_TO_SERVICE:
                    ServiceType type = (ServiceType)Unwrap(command, out inner);
                    foreach (IService service in m_services.FindAll(s => s.type == type))
                    {
                        service.OnCommand(connection, inner);
                    }
                    break;
                case UserToBaseCommandType.REDIRECT_TO_GAME:
                case UserToBaseCommandType.PASS_TO_GAME:
                    uint index = Unwrap(command, out inner);
                    if (index < m_games.Count)
                    {
                        m_games[(int)index].OnCommand(connection, inner);
                    }
                    break;
                case UserToBaseCommandType.QUERY_GAME_INDEX:
                    string name = command.ReadString(StringType.NARROW);
                    connection.Send(new Command((byte)BaseToUserCommandType.GAME_INDEX, (uint)m_games.FindIndex(g => g.name == name)));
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
