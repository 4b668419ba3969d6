// Stand-in game servers: the base server. It relays service commands between the user and the
// stand-in's services, sends the user's data when the user is ready, and answers themes, career
// stats and the daily refill from data/base.json.
using System.Collections.Generic;
using System.Text;
using Bralefen;
using Bralefen.Serialization;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Transceiver;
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

    /// <summary>A part of a service that is told when a user comes on and when the user's link ends.</summary>
    public interface IUserNotice
    {
        void OnUserReady(Connection user);
        void OnUserClosed(Connection user);
    }

    /// <summary>A game on the base server; its index is its place in the base's game list.</summary>
    public interface IGame
    {
        string name { get; }
        void OnCommand(Connection user, Command command);
    }

    /// <summary>A theme of a game, as data/base.json lists it.</summary>
    public class Theme
    {
        public string name = string.Empty;
        public string title = string.Empty;
        public string desc = string.Empty;
        public uint maxPlayers;
        public uint numPlayers;
        public uint maxRooms;
        public uint numPlayingRooms;
    }

    /// <summary>data/base.json: themes by game name; career stats and refills by account id.</summary>
    public class BaseData
    {
        public Dictionary<string, List<Theme>> themes = new Dictionary<string, List<Theme>>();
        public Dictionary<uint, Dictionary<string, string>> careerStats = new Dictionary<uint, Dictionary<string, string>>();
        public Dictionary<uint, DailyRefillResult> refills = new Dictionary<uint, DailyRefillResult>();
    }

    public class BaseServer : Server
    {
        private readonly List<IService> m_services = new List<IService>();
        private readonly List<IGame> m_games = new List<IGame>();
        private readonly BaseData m_data;

        public BaseServer(Host host)
            : base(host, "base")
        {
            m_data = host.LoadData<BaseData>("base.json");
        }

        /// <summary>Whether the base has the game, in its data or registered.</summary>
        public bool HasGame(string name)
        {
            return m_data.themes.ContainsKey(name) || m_games.Exists(g => g.name == name);
        }

        public void Register(IService service)
        {
            m_services.Add(service);
        }

        public void Register(IGame game)
        {
            m_games.Add(game);
        }

        public List<IService> services
        {
            get { return m_services; }
        }

        /// <summary>The connected user of that account, or null.</summary>
        public Connection FindUser(uint accountId)
        {
            return connections.Find(c => c.isOpen && c.account != null && c.account.accountId == accountId);
        }

        /// <summary>Sends a service's command to a user, wrapped as the base server wraps it.</summary>
        public void SendFromService(Connection user, ServiceType type, Command command)
        {
            user.Send(RedirectCommand.OutputRedirectCommand((byte)BaseToUserCommandType.REDIRECT_FROM_SERVICE, (uint)type, command));
        }

        /// <summary>Sends a game's command to a user, wrapped with the game's index.</summary>
        public void SendFromGame(Connection user, IGame game, Command command)
        {
            user.Send(RedirectCommand.OutputRedirectCommand((byte)BaseToUserCommandType.REDIRECT_FROM_GAME, (uint)m_games.IndexOf(game), command));
        }

        public override LoginPermissionData OnLogin(Connection connection, LoginPermissionData data)
        {
            Account account = host.FindAccount(data.userName);
            if (account == null || account.checkKey != data.checkkey)
            {
                return Answer(data, PERMISSION_TYPE.UNKNOWN_USER);
            }
            connection.account = account;
            return Answer(data, PERMISSION_TYPE.OK);
        }

        /// <summary>Sends the user's status, credit, the services, any refill and the profile, then tells
        /// the login server the transfer is complete.</summary>
        public override void OnReady(Connection connection)
        {
            Account account = connection.account;
            connection.Send(new Command((byte)BaseToUserCommandType.USER_STATUS, new UserStatus { vipLevel = account.vipLevel }));
            connection.Send(new Command((byte)BaseToUserCommandType.USER_CREDIT, new UserCredit { money = account.money }));
            var services = new List<ServiceInfo>();
            foreach (IService service in m_services)
            {
                if (!services.Exists(s => s.serviceType == service.type))
                {
                    services.Add(new ServiceInfo(service.type, ServiceUserState.NONE));
                }
            }
            var list = new Command((byte)BaseToUserCommandType.SERVICE_LIST);
            list.WriteVector(services);
            connection.Send(list);
            DailyRefillResult refill;
            if (m_data.refills.TryGetValue(account.accountId, out refill))
            {
                connection.Send(new Command((byte)BaseToUserCommandType.DAILY_REFILL, refill));
            }
            // The profile goes last: a user client that knows its nickname has the rest.
            var profile = new Command((byte)BaseToUserCommandType.USER_PROFILE);
            profile.WriteString(account.userName, StringType.NARROW);
            profile.WriteString(account.nickname, StringType.WIDE);
            profile.WriteObject(new AccountId(account.accountId));
            profile.WriteUint8((byte)Zodiac.ARIES);
            profile.WriteUint8((byte)Gender.FEMALE);
            profile.WriteUint8(account.domain);
            profile.WriteString(account.userName, StringType.NARROW);
            connection.Send(profile);
            var login = host.FindServer("login") as LoginServer;
            if (login != null)
            {
                login.CompleteTransfer(account);
            }
            foreach (IUserNotice notice in m_services.FindAll(s => s is IUserNotice))
            {
                notice.OnUserReady(connection);
            }
        }

        public override void OnClosed(Connection connection)
        {
            base.OnClosed(connection);
            if (connection.account != null)
            {
                foreach (IUserNotice notice in m_services.FindAll(s => s is IUserNotice))
                {
                    notice.OnUserClosed(connection);
                }
            }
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
                    var answer = new Command((byte)BaseToUserCommandType.GAME_INDEX, name, StringType.NARROW);
                    answer.WriteUint32((uint)m_games.FindIndex(g => g.name == name));
                    connection.Send(answer);
                    break;
                case UserToBaseCommandType.FIND_THEMES:
                    string game = command.ReadString(StringType.NARROW);
                    List<Theme> themes;
                    if (!m_data.themes.TryGetValue(game, out themes))
                    {
                        themes = new List<Theme>();
                    }
                    var reply = new Command((byte)BaseToUserCommandType.THEMES, game, StringType.NARROW);
                    reply.WriteInt16((short)themes.Count);
                    foreach (Theme theme in themes)
                    {
                        // The ThemeInfo layout.
                        reply.WriteString(theme.name, StringType.NARROW);
                        reply.WriteString(theme.desc, StringType.WIDE);
                        reply.WriteString(theme.title, StringType.WIDE);
                        reply.WriteUint32(theme.maxPlayers);
                        reply.WriteUint32(theme.numPlayers);
                        reply.WriteUint32(theme.maxRooms);
                        reply.WriteUint32(theme.numPlayingRooms);
                        reply.WriteUint8((byte)GameServerType.UNDEF);
                        reply.WriteUint16(0);
                    }
                    connection.Send(reply);
                    break;
                case UserToBaseCommandType.QUERY_CAREER_STATS:
                    var stats = new CareerStats { gameName = command.ReadString(StringType.NARROW) };
                    Dictionary<string, string> byGame;
                    string text;
                    if (m_data.careerStats.TryGetValue(connection.account.accountId, out byGame) && byGame.TryGetValue(stats.gameName, out text))
                    {
                        stats.data.Write(Encoding.UTF8.GetBytes(text));
                    }
                    connection.Send(new Command((byte)BaseToUserCommandType.CAREER_STATS, stats));
                    break;
            }
        }

        public static uint Unwrap(Command command, out Command inner)
        {
            RedirectContent content = RedirectCommand.InputRedirectCommand(command.contentData);
            inner = content.packageCommand;
            return content.index;
        }
    }
}
