// Stand-in game servers: a game on the base server. It keeps a score table per account, answers
// the ranking requests from it, exports the table to linked observers and echoes other commands.
using System.Collections.Generic;
using System.Linq;
using Bralefen;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User.Ranking;

namespace StandIn
{
    /// <summary>The game's data file, data/ranking.json.</summary>
    public class RankingData
    {
        public string name = string.Empty;
        public string rankName = string.Empty;
        public string beginMessage = string.Empty;
        public string webLink = string.Empty;
        public string winMessage = string.Empty;
        public uint winScore;
        public string winDesc = string.Empty;
        public string result = string.Empty;
        public string[] prizes = new string[3];
        /// <summary>The score table, one row per account id.</summary>
        public List<PlayerInfo> players = new List<PlayerInfo>();
    }

    public class RankingGame : IGame
    {
        /// <summary>Sending commands of the observers: the table as an array (by row) and as a map (by account id).</summary>
        public const byte SCORE_ARRAY = 20;
        public const byte SCORE_MAP = 21;

        private readonly Host m_host;
        private readonly RankingData m_data;
        private readonly List<KeyValuePair<Connection, byte>> m_links = new List<KeyValuePair<Connection, byte>>();
        private readonly HashSet<Connection> m_told = new HashSet<Connection>();

        public RankingGame(Host host)
        {
            m_host = host;
            m_data = host.LoadData<RankingData>("ranking.json");
        }

        public string name { get { return m_data.name; } }

        public void OnCommand(Connection user, Command command)
        {
            switch (command.type)
            {
                case (byte)GameToUserCommandType.PASS_COMMAND:
                    OnRankingCommand(user, command.ReadObject<Command>());
                    break;
                case SCORE_ARRAY:
                case SCORE_MAP:
                    var link = new KeyValuePair<Connection, byte>(user, command.type);
                    m_links.Remove(link);
                    if (Observer<ushort, PlayerInfo, EmptyType>.O2S_LINK == command.ReadObject<Command>().type)
                    {
                        m_links.Add(link);
                        Send(user, Items(command.type, Observer<ushort, PlayerInfo, EmptyType>.S2O_EXPORT, m_data.players));
                        Send(user, new Command(command.type, new Command(Observer<ushort, PlayerInfo, EmptyType>.S2O_EXPORT_END)));
                    }
                    break;
                default:
                    Send(user, command);
                    break;
            }
        }

        private void OnRankingCommand(Connection user, Command command)
        {
            PlayerInfo player = m_data.players.Find(p => p.accountId == user.account.accountId);
            if (player == null)
            {
                return;
            }
            Command reply;
            switch ((UserToRankingCommandType)command.type)
            {
                case UserToRankingCommandType.QUERY_CURRENT_SCORE:
                    if (m_told.Add(user))
                    {
                        var have = new HaveRankingMsg { rankName = m_data.rankName, beginMessage = m_data.beginMessage, webLink = m_data.webLink };
                        Send(user, new Command((byte)GameToUserCommandType.PASS_COMMAND, new Command((byte)RankingToUserCommandType.HAVE_RANKING, have)));
                    }
                    reply = new Command((byte)RankingToUserCommandType.USER_CURRENT_SCORE, new ScoreWithDescription { score = player.score });
                    break;
                case UserToRankingCommandType.QUERY_WIN_SCORE:
                    player.score += m_data.winScore;
                    foreach (var link in m_links)
                    {
                        Send(link.Key, Items(link.Value, Observer<ushort, PlayerInfo, EmptyType>.S2O_UPDATE_ITEMS, new[] { player }));
                    }
                    var message = new Command((byte)RankingToUserCommandType.MESSAGE, new PlayMessage { message = m_data.winMessage });
                    Send(user, new Command((byte)GameToUserCommandType.PASS_COMMAND, message));
                    reply = new Command((byte)RankingToUserCommandType.WIN_SCORE, new ScoreWithDescription { score = m_data.winScore, desc = m_data.winDesc });
                    break;
                case UserToRankingCommandType.QUERY_TOP3:
                    // Empty rows fill the places the table lacks.
                    reply = new Command((byte)RankingToUserCommandType.TOP3, new TopPlayerInfo(m_data.players.OrderByDescending(p => p.score).Concat(Enumerable.Repeat(new PlayerInfo(), 3)).ToList()));
                    break;
                case UserToRankingCommandType.QUERY_RESULT:
                    reply = new Command((byte)RankingToUserCommandType.RESULT, new ResultInfo { message = m_data.result, prizeMesssage = m_data.prizes });
                    break;
                default:
                    return;
            }
            Send(user, new Command((byte)GameToUserCommandType.PASS_COMMAND, reply));
        }

        /// <summary>Rows as ItemUpdates: the key (row index or account id), false (no erase), the row.</summary>
        private Command Items(byte sendingCommand, byte type, IEnumerable<PlayerInfo> players)
        {
            var items = new Command(type);
            foreach (PlayerInfo player in players)
            {
                if (SCORE_ARRAY == sendingCommand)
                {
                    items.WriteUint16((ushort)m_data.players.IndexOf(player));
                }
                else
                {
                    items.WriteObject(new AccountId(player.accountId));
                }
                items.WriteBoolean(false);
                items.WriteObject(player);
            }
            return new Command(sendingCommand, items);
        }

        private void Send(Connection user, Command command)
        {
            m_host.baseServer.SendFromGame(user, this, command);
        }
    }
}
