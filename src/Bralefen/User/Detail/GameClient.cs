using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.User.Chatroom;
using Bralefen.User.Transceiver;

namespace Bralefen.User.Detail
{
    /// <summary>
    /// One game on the base server. It asks the base for the index of the game by name, sends to
    /// that index and hands the commands the base redirects from it to the game's callbacks.
    /// </summary>
    internal sealed class GameClient : IGameClient
    {
        private BaseTransceiver m_baseTransceiver;
        private IGameClientCallbacks m_callbacks;
        private string m_gameName;
        private ChatroomModel m_chatroomModel = new ChatroomModel();

        public GameClient(BaseTransceiver baseTransceiver, string gameName, IGameClientCallbacks callbacks)
        {
            m_baseTransceiver = baseTransceiver;
            m_callbacks = callbacks;
            m_gameName = gameName;
            gameIndex = uint.MaxValue;
            m_baseTransceiver.SendCommand(new Command((byte)UserToBaseCommandType.QUERY_GAME_INDEX, gameName, StringType.NARROW));
        }

        public uint gameIndex { get; private set; }
        public ChatroomModel chatroomModel { get { return m_chatroomModel; } }

        /// <summary>
        /// Dropped once the base link is down, as the user client's sends are (an observer's
        /// finalizer may still unlink then).
        /// </summary>
        public void SendCommand(Command command)
        {
            if (m_baseTransceiver.isConnected)
            {
                m_baseTransceiver.SendCommandToGame(gameIndex, command);
            }
        }

        /// <summary>
        /// Takes the base's GAME_INDEX of its game and REDIRECT_FROM_GAME; commands of other games are left.
        /// </summary>
        public void OnBaseCommand(Command command)
        {
            switch ((BaseToUserCommandType)command.type)
            {
                case BaseToUserCommandType.GAME_INDEX:
                    command.ResetContentPosition();
                    if (m_gameName == command.ReadString(StringType.NARROW))
                    {
                        gameIndex = command.ReadUint32();
                    }
                    break;
                case BaseToUserCommandType.REDIRECT_FROM_GAME:
                    var content = RedirectCommand.InputRedirectCommand(command.contentData);
                    if (gameIndex == content.index)
                    {
                        m_callbacks.OnCommand(content.packageCommand);
                    }
                    break;
            }
        }
    }
}
