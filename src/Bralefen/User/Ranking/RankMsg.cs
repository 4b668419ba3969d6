/*
 * RankingModel keeps the most recent ranking payload of each kind received from the game. It
 * echoes most of them into the game chatroom as yellow broadcast lines under "競賽訊息". OnCommand
 * stores each payload in a field that the getter methods read, so a getter should be called only
 * after its matching command has arrived or m_topPlayerInfo has been set. Score descriptions from
 * WIN_SCORE are queued for PopWinScoreMsg. Outgoing ranking commands are wrapped in PASS_COMMAND
 * and sent to this game. HaveRankingMsg and PlayMessage are payloads whose field order defines
 * their wire layout.
 */
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User.Detail;
using System;
using System.Collections.Generic;

namespace Bralefen.User.Ranking
{
    /// <summary>
    /// 競賽模型。
    /// </summary>
    public class RankingModel
    {
        private IUserClientSealed m_userClient;
        private IGameClient m_gameClient;
        
        /// <summary>
        /// Becomes true when a current score arrives and false when a result arrives.
        /// </summary>
        private Boolean m_hasRanking;
        private HaveRankingMsg m_haveRankingMsg;
        private PlayMessage m_playMessage;
        private ResultInfo m_resultInfo;
        private TopPlayerInfo m_topPlayerInfo;
        private ScoreWithDescription m_scoreWithDescription;

        /// <summary>
        /// First-in, first-out queue of WIN_SCORE descriptions, drained by PopWinScoreMsg.
        /// </summary>
        private List<String> m_winScoreQueue = new List<string>();

        public RankingModel(IUserClientSealed userClient, IGameClient gameClient)
        {
            m_userClient = userClient;
            m_gameClient = gameClient;
            this.currentScore = 0;
        }

        public void OnCommand(Command command)
        {
            // Types not listed below fall through the switch with no effect.
            RankingToUserCommandType commandType = (RankingToUserCommandType)command.type;
            switch (commandType)
            {
                case RankingToUserCommandType.HAVE_RANKING:
                    m_haveRankingMsg = command.ReadObject<HaveRankingMsg>();

                    // The ranking name and the begin message are joined by a single space.
                    OnReceiveRankingMessage(m_haveRankingMsg.rankName + " " + m_haveRankingMsg.beginMessage);
                    break;
                case RankingToUserCommandType.MESSAGE:
                    m_playMessage = command.ReadObject<PlayMessage>();

                    OnReceiveRankingMessage(m_playMessage.message);
                    break;
                case RankingToUserCommandType.RESULT:
                    m_resultInfo = command.ReadObject<ResultInfo>();
                    m_hasRanking = false;

                    OnReceiveRankingMessage(m_resultInfo.message);
                    
                    {
                        // Joins the three prize messages, adding "，" before each later entry that
                        // is not empty. For example, "A", "" and "C" give "A" after index 0, stay
                        // "A" at index 1, and become "A，C" at index 2. At least three entries are
                        // expected.
                        string message = m_resultInfo.prizeMesssage[0];
                        for (uint i = 1; i < 3; ++i)
                        {
                            if (m_resultInfo.prizeMesssage[i].Length > 0)
                            {
                                message += "，";
                            }
                            message += m_resultInfo.prizeMesssage[i];
                        }
                        OnReceiveRankingMessage(message);
                    }
                    
                    break;
                case RankingToUserCommandType.TOP3:
                    m_topPlayerInfo = command.ReadObject<TopPlayerInfo>();
                    break;
                case RankingToUserCommandType.USER_CURRENT_SCORE:
                    m_scoreWithDescription = command.ReadObject<ScoreWithDescription>();
                    // The server score replaces the running total, and later WIN_SCORE values add
                    // to it.
                    currentScore = m_scoreWithDescription.score;
                    string returnMessage = "目前積分 : " + currentScore.ToString();
                    m_hasRanking = true;
                    OnReceiveRankingMessage(returnMessage);
                    break;
                case RankingToUserCommandType.WIN_SCORE:
                    m_scoreWithDescription = command.ReadObject<ScoreWithDescription>();
                    // Adds to the running total instead of replacing it; the description is queued
                    // rather than shown in chat.
                    currentScore += m_scoreWithDescription.score;
                    m_winScoreQueue.Add(m_scoreWithDescription.desc);
                    break;
            }
        }

        /// <summary>
        /// Removes and returns the oldest queued description. With an empty queue, message is set
        /// to an empty string and false is returned.
        /// </summary>
        public Boolean PopWinScoreMsg(ref String message)
        {
            if (m_winScoreQueue.Count == 0)
            {
                message = String.Empty;
                return false;
            }

            message = new String(m_winScoreQueue[0].ToCharArray());
            m_winScoreQueue.RemoveAt(0);

            return true;
        }       

        /// <summary>
        /// Only the command type is sent; it goes to the game wrapped in PASS_COMMAND.
        /// </summary>
        public void SendRankingCommand(UserToRankingCommandType commandType)
        {
            Command sendCommand = new Command((Byte)commandType);

            SendPassCommandToGame(sendCommand);
        }

        public String GetRankingName()
        {
            return m_haveRankingMsg.rankName;
        }

        public String GetBeginMessage()
        {
            return m_haveRankingMsg.beginMessage;
        }

        public String GetMessage()
        {
            return m_playMessage.message;
        }

        public String GetResultInfo()
        {
            return m_resultInfo.message;
        }   

        /// <summary>
        /// Appends exactly three PlayerInfo entries to the caller's list after raising its
        /// capacity. The first three topPlayer entries must exist.
        /// </summary>
        public void GetTopPlayerInfo(List<PlayerInfo> topPlayerInfo)
        {
            topPlayerInfo.Capacity = topPlayerInfo.Count + 3;
            for (UInt32 i = 0; i < 3; ++i)
            {
                topPlayerInfo.Add(new PlayerInfo(m_topPlayerInfo.topPlayer[i]));
            }
        }

        public String GetRankingDesc()
        {
            return m_scoreWithDescription.desc;
        }

        /// <summary>
        /// Falls back to a fixed default address when the received link is empty.
        /// </summary>
        public String GetWebLink()
        {
            if (m_haveRankingMsg.webLink.Length == 0)
            {
                return "www.gameportal.example";
            }
            return m_haveRankingMsg.webLink;
        }

        public Boolean HasRanking()
        {
            return m_hasRanking;
        }

        /// <summary>
        /// Every ranking text shown in chat goes through here, with a yellow colour, BROADCAST type
        /// and ThemeId 0.
        /// </summary>
        public void OnReceiveRankingMessage(String message)
        {
            ThemeChat themeChat = new ThemeChat(
                "競賽訊息", Color.YELLOW, 1, ChatType.BROADCAST, message, new ThemeId(0u));

            m_gameClient.chatroomModel.AddChatMessage(themeChat);
        }

        /// <summary>
        /// Replaces the top-player data locally without any server message; GetTopPlayerInfo reads
        /// it.
        /// </summary>
        public void SetTopPlayersScore(List<PlayerInfo> topPlayers)
        {
            m_topPlayerInfo = new TopPlayerInfo(topPlayers);
        }

        public UInt32 currentScore
        {
            get;
            set;
        }
 
        /// <summary>
        /// The ranking command is written as the payload of PASS_COMMAND and sent with this game's
        /// index.
        /// </summary>
        private void SendPassCommandToGame(Command command)
        {
            Command passCommand = new Command((Byte)GameToUserCommandType.PASS_COMMAND);
            passCommand.WriteObject(command);
            
            m_userClient.SendPassCommandToGame(m_gameClient.gameIndex, passCommand);
        }
    }

    /// <summary>
    /// The ranking announcement payload: rankName and beginMessage are wide strings and webLink is
    /// narrow, in that order.
    /// </summary>
    public class HaveRankingMsg : Serializable
    {
        public String rankName { get; set; }
        public String beginMessage { get; set; }
        public String webLink { get; set; }

        /// <summary>
        /// Resets the same three fields, to the same empty values, as the constructor.
        /// </summary>
        public void clear()
        {
            rankName = String.Empty;
            beginMessage = String.Empty;
            webLink = String.Empty;
        }

        public HaveRankingMsg()
        {
            rankName = String.Empty;
            beginMessage = String.Empty;
            webLink = String.Empty;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<String>(() => rankName, StringType.WIDE);
            info.AddValue<String>(() => beginMessage, StringType.WIDE);
            info.AddValue<String>(() => webLink, StringType.NARROW);
        }
    }

    /// <summary>
    /// A single wide-string message shown during play.
    /// </summary>
    public class PlayMessage : Serializable
    {
        public String message { get; set; }

        public void clear()
        {
            message = String.Empty;
        }

        public PlayMessage()
        {
            message = String.Empty;
        }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue<String>(() => message, StringType.WIDE);
        }
    }

}
