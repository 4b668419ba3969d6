/*
 * Tests a user client's game clients against the host's ranking game. The nested Game routes each
 * command its game client delivers: a passed command is unwrapped for the RankingModel, score
 * table commands go to the array and map observers, and anything else is kept in others. Start
 * sets the game name and id, logs in, waits for the connection and for the game client's index,
 * and only then builds the RankingModel over both clients.
 */
using System.Collections.Generic;
using System.Linq;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Detail;
using Bralefen.User.Ranking;
using StandIn;
using Xunit;
using static Bralefen.Tests.UserClientSupport;

namespace Bralefen.Tests
{
    public class GameClientTests
    {
        /// <summary>What a game does with its game client's commands: hands each to its part.</summary>
        private class Game : IGameClientCallbacks
        {
            public readonly List<Command> others = new List<Command>();
            public RankingModel ranking;
            public ArrayObserver<PlayerInfo> array;
            public MapObserver<AccountId, PlayerInfo> map;

            public void OnCommand(Command command)
            {
                // A PASS_COMMAND carries a whole ranking command inside; ReadObject takes it out
                // before the ranking model sees it.
                if ((byte)GameToUserCommandType.PASS_COMMAND == command.type) ranking.OnCommand(command.ReadObject<Command>());
                else if (RankingGame.SCORE_ARRAY == command.type) array.OnCommand(command);
                else if (RankingGame.SCORE_MAP == command.type) map.OnCommand(command);
                else others.Add(command);
            }
        }

        private static IGameClient Start(string userName, string password, Game game, out IUserClient client)
        {
            client = UserClientFactory.CreateUserClient(new Callbacks());
            // Set before Connect; the game client created later asks for this game.
            client.SetGameNameAndID("ranking", 1);
            client.Connect(Parameters(userName, password));
            Assert.True(Poll(client, client.IsConnected));
            IGameClient gameClient = client.CreateGameClient(game);
            // gameIndex stays uint.MaxValue until the game's index arrives, so this waits for the
            // game client to be bound.
            Assert.True(Poll(client, () => uint.MaxValue != gameClient.gameIndex));
            // Needs the sealed view of the client and the bound game client, so it is built last.
            game.ranking = new RankingModel((IUserClientSealed)client, gameClient);
            return gameClient;
        }

        [Fact]
        public void GameClientExchangesACommandWithItsGame()
        {
            var game = new Game();
            IUserClient client;
            IGameClient gameClient = Start("alice", "alicepw", game, out client);
            // Type 77 carrying 1234. The game sends it back, and Game files it under others
            // because 77 is none of the routed types.
            gameClient.SendCommand(new Command(77, 1234u));
            Assert.True(Poll(client, () => game.others.Count == 1));
            Assert.Equal(77, game.others[0].type);
            Assert.Equal(1234u, game.others[0].ReadUint32());

            // A new session's game client; the last session's hands the game nothing more.
            client.Disconnect();
            Assert.True(Poll(client, client.IsDisconnected));
            client.Connect(Parameters("alice", "alicepw"));
            Assert.True(Poll(client, client.IsConnected));
            // A fresh game client for this session, bound the same way as in Start.
            gameClient = client.CreateGameClient(game);
            Assert.True(Poll(client, () => uint.MaxValue != gameClient.gameIndex));
            gameClient.SendCommand(new Command(78, 1u));
            // Polls for at least two, so an extra delivery from the old game client fails the
            // exact count below instead of timing out.
            Assert.True(Poll(client, () => game.others.Count >= 2));
            Assert.Equal(2, game.others.Count);
            client.Disconnect();
        }

        [Fact]
        public void EachGameClientKeepsTheIndexOfItsGame()
        {
            var game = new Game();
            IUserClient client;
            IGameClient gameClient = Start("alice", "alicepw", game, out client);
            // A name and id with no game behind them; the next game client asks for that game.
            client.SetGameNameAndID("nogame", 2);
            IGameClient other = client.CreateGameClient(new Game());
            // The game's echo comes after the base's answer to the other game client.
            gameClient.SendCommand(new Command(79, 1u));
            Assert.True(Poll(client, () => game.others.Count == 1));
            // By now the base's answer for the other client has been handled, and its index is
            // still uint.MaxValue, so it was never bound.
            Assert.Equal(uint.MaxValue, other.gameIndex);
            client.Disconnect();
        }

        [Fact]
        public void RankingModelGetsScoresTop3AndResultIntoChat()
        {
            var game = new Game();
            IUserClient client;
            IGameClient gameClient = Start("alice", "alicepw", game, out client);
            // Four queries answered in order; together they put five lines into the game client's
            // chat.
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_CURRENT_SCORE);
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_WIN_SCORE);
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_TOP3);
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_RESULT);
            Assert.True(Poll(client, () => gameClient.chatroomModel.chatMessages.Count == 5));
            Assert.Equal(new[] { "週末積分賽 競賽開始", "目前積分 : 40", "連勝加分中", "本週競賽結束", "第一名 Bob，第二名 Alice" }, gameClient.chatroomModel.chatMessages.Select(c => c.message));
            Assert.Equal("週末積分賽", game.ranking.GetRankingName());
            Assert.Equal("競賽開始", game.ranking.GetBeginMessage());
            Assert.Equal("www.ranking.example", game.ranking.GetWebLink());
            Assert.Equal("連勝加分中", game.ranking.GetMessage());
            // The chat line shows a score of 40, while currentScore holds 45 after all replies.
            Assert.Equal(45u, game.ranking.currentScore);
            string desc = null;
            // Returns true and hands the win message out through the ref argument.
            Assert.True(game.ranking.PopWinScoreMsg(ref desc));
            Assert.Equal("勝利 +5", desc);
            var top = new List<PlayerInfo>();
            game.ranking.GetTopPlayerInfo(top);
            Assert.Equal(new[] { "Bob", "Alice", "Carol" }, top.Select(p => p.nickname));
            // No ranking for this account, even though top three and result arrived.
            Assert.False(game.ranking.HasRanking());
            client.Disconnect();
        }

        [Fact]
        public void ObserversMirrorTheScoreTableUntilUnlinked()
        {
            var game = new Game();
            IUserClient client;
            IGameClient gameClient = Start("bob", "bobpw", game, out client);
            // Mirrors three slots of the table named scores; the map observer mirrors the same
            // table keyed by account id.
            game.array = new ArrayObserver<PlayerInfo>("scores", 3, gameClient, RankingGame.SCORE_ARRAY);
            game.map = new MapObserver<AccountId, PlayerInfo>("scores", gameClient, RankingGame.SCORE_MAP);
            // Both must be ready before reads; slot 1 and account 1002 are the same player, with
            // 70.
            Assert.True(Poll(client, () => game.array.IsReady() && game.map.IsReady()));
            PlayerInfo item;
            game.array.GetItemAt(1, out item);
            Assert.Equal(70u, item.score);
            Assert.Equal(3, game.map.count);
            Assert.True(game.map.TryGetValue(new AccountId(1002), out item));
            Assert.Equal(70u, item.score);

            // A win score query moves the ranking model's score to 5 and the mirrored player's
            // from 70 to 75 in both observers.
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_WIN_SCORE);
            Assert.True(Poll(client, () => 5 == game.ranking.currentScore));
            game.array.GetItemAt(1, out item);
            Assert.Equal(75u, item.score);
            game.map.TryGetValue(new AccountId(1002), out item);
            Assert.Equal(75u, item.score);

            // After Unlink the map takes no updates: the next win raises the array's copy to 80
            // while the map keeps 75.
            game.map.Unlink();
            game.ranking.SendRankingCommand(UserToRankingCommandType.QUERY_WIN_SCORE);
            Assert.True(Poll(client, () => 10 == game.ranking.currentScore));
            game.array.GetItemAt(1, out item);
            Assert.Equal(80u, item.score);
            game.map.TryGetValue(new AccountId(1002), out item);
            Assert.Equal(75u, item.score);
            game.array.Unlink();
            client.Disconnect();
        }
    }
}
