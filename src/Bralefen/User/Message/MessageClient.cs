/*
 * Routes incoming message-service and admin-service commands into friend-list, mail-list, mute and
 * service-master state, and sends outgoing message commands. OnServiceCommand picks a handler by
 * service type. A message command of type ICALLCALL_COMMAND carries a nested command, which
 * ReceiveICallCallCommand dispatches. Outgoing commands from SendCommand are wrapped in the same
 * ICALLCALL_COMMAND envelope. Whispers from either service are appended to whisperData, and the
 * whole accumulated list is passed to OnReceiveICCWhisperEvent each time. A flag makes OpenMail
 * request the mail count at most once per instance.
 */
using Bralefen.User.Detail;
using Bralefen.User.Admin;
using LanvaNix.Protocols;
using Solrotix;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using System.Collections.Generic;

namespace Bralefen.User.Message
{
    public class MessageClient
    {
        public delegate void OnReceiveICCWhisper(List<TalkData> whisperData);
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does nothing.
        /// </summary>
        public event OnReceiveICCWhisper OnReceiveICCWhisperEvent = (whisperData) => { };

        IUserClientSealed m_userClient;
        /// <summary>
        /// Set by OpenMail the first time it runs and never cleared in this class, so the MAILCOUNT
        /// request goes out at most once.
        /// </summary>
        bool m_isReqMailCount;

        private ServiceMasterInfo m_serviceMaster = new ServiceMasterInfo();
        private MuteInfo m_muteInfo = new MuteInfo();
        private PlayerBaseData m_playerData = new PlayerBaseData();

        private MailListModel m_mailListModel;

        /// <summary>
        /// whisperData is created before the models. FriendListModel receives SendCommand, so the
        /// commands it sends are wrapped in ICALLCALL_COMMAND.
        /// </summary>
        public MessageClient(IUserClientSealed userClient)
        {
            m_userClient = userClient;
            
            whisperData = new List<TalkData>();

            m_mailListModel = new MailListModel(this);
            this.friendListModel = new FriendListModel(userClient, SendCommand);
        }

        public FriendListModel friendListModel { get; private set; }

        public MailListModel mailListModel
        {
            get { return m_mailListModel; }
        }

        public IUserClientSealed userClient
        {
            get { return m_userClient; }
        }

        public ServiceMasterInfo serviceMasterInfo
        {
            get { return m_serviceMaster; }
        }

        public MuteInfo muteInfo
        {
            get { return m_muteInfo; }
        }

        /// <summary>
        /// Only MESSAGE and ADMIN commands are handled; any other service type is logged and
        /// dropped.
        /// </summary>
        public void OnServiceCommand(ServiceType serviceType, Command cmd)
        {
            if (ServiceType.MESSAGE == serviceType)
            {
                OnMessageCommand(cmd);
            }
            else if (ServiceType.ADMIN == serviceType)
            {
                OnAdminCommand(cmd);
            }
            else
            {
                Tracer.WriteError("Error: Invalid service type");
                Tracer.WriteVerbose("serviceType: " + serviceType
                  + ", commandType: " + cmd.type);
                return;
            }
        }

        private void OnMessageCommand(Command command)
        {
            switch ((MessageServiceToUserCommandType)command.type)
            {
                case MessageServiceToUserCommandType.FRIEND_LOGIN_NOTIFY:
                    var newLoginNotify = command.ReadObject<UserActionNotify>();
                    friendListModel.NotifyLogin(newLoginNotify);
                    break;

                case MessageServiceToUserCommandType.FRIEND_LOGOUT_NOTIFY:
                    var newLogoutNotify = command.ReadObject<UserActionNotify>();
                    friendListModel.NotifyLogout(newLogoutNotify);
                    break;

                case MessageServiceToUserCommandType.UNMUTE:
                    m_muteInfo.ResetMute();
                    break;

                case MessageServiceToUserCommandType.MUTE_DEADLINE:
                    // Carries the mute's duration in milliseconds.
                    m_muteInfo.SetMute(new ExpiredTime(command.ReadUint32()));
                    break;

                // The payload is itself a Command, which is unpacked here and handed to the nested
                // dispatcher.
                case MessageServiceToUserCommandType.ICALLCALL_COMMAND:
                    var newCommand = command.ReadObject<Command>();
                    ReceiveICallCallCommand(newCommand);
                    break;

                default:
                    Tracer.WriteError("Unknown command");
                    Tracer.WriteVerbose("commandType: " + command.type
                      + ", contentLength: " + command.contentLength);
                    break;
            }
        }

        public void SendCommand(Command command)
        {
            // Every outgoing command is nested inside ICALLCALL_COMMAND before it goes to
            // the message service.
            var newCommand = new Command((byte)MessageUserToServiceCommandType.ICALLCALL_COMMAND, command);

            m_userClient.SendCommandToService(ServiceType.MESSAGE, newCommand);
        }

        private void ReceiveICallCallCommand(Command command)
        {
            switch ((GtMessageServiceToUserCommandType)command.type)
            {
                case GtMessageServiceToUserCommandType.PLAYER_LOGIN:
                    var loginData = command.ReadObject<GtUserActionNotify>();
                    // Notifications with a nonzero result are ignored without logging.
                    if(loginData.result == 0)
                    {
                        // A login that matches both this client's nickname and its accountId is
                        // the player's own, and it starts the mail list. Any other login is
                        // converted into the same UserActionNotify form that FRIEND_LOGIN_NOTIFY
                        // delivers.
                        if(loginData.friend.nickname == m_userClient.nickname 
                            && loginData.friend.accountId == m_userClient.accountId )
                        {
                            m_mailListModel.PlayerLogin();
                        }
                        else
                        {
                            var newLoginData = new UserActionNotify(loginData.friend.nickname, 
                                loginData.friend.accountId, loginData.result);
                            friendListModel.NotifyLogin(newLoginData);
                        }
                    }
                    break;

                case GtMessageServiceToUserCommandType.PLAYER_LOGOUT:
                    var logoutData = command.ReadObject<GtUserActionNotify>();
                    if(logoutData.result == 0)
                    {
                        var newLogoutData = new UserActionNotify(logoutData.friend.nickname, 
                            logoutData.friend.accountId, logoutData.result);
                        friendListModel.NotifyLogout(newLogoutData);
                    }
                    break;

                case GtMessageServiceToUserCommandType.PLAYER_BASE_DATA:
                    // The stored player data is replaced, and the mail list is started as it is
                    // for the player's own login.
                    m_playerData = command.ReadObject<PlayerBaseData>();
                    m_mailListModel.PlayerLogin();
                    break;

                case GtMessageServiceToUserCommandType.FRIEND_LIST:
                    var friendList = command.ReadObject<FriendList>();
                    friendListModel.NotifyList(friendList);
                    break;

                case GtMessageServiceToUserCommandType.ADD_FRIEND:
                    var addPermit = command.ReadObject<AddRelationPermit>();
                    friendListModel.PermitAddRelation(addPermit);
                    break;

                case GtMessageServiceToUserCommandType.CHANGE_RELATION:
                    var changePermit = command.ReadObject<ChangeRelation>();
                    friendListModel.PermitChangeRelation(changePermit);
                    break;

                case GtMessageServiceToUserCommandType.SEND_MAIL_LIST:
                    m_mailListModel.OnReceiveMailList(command);
                    break;

                case GtMessageServiceToUserCommandType.SEND_MAIL_CONTENT:
                    m_mailListModel.OnReceiveMailContent(command);
                    break;

                case GtMessageServiceToUserCommandType.SEND_MAIL_COUNT:
                    // After the mail base arrives, OpenMail requests MAILCOUNT, but only on the
                    // first pass because of m_isReqMailCount.
                    m_mailListModel.OnReceiveMailBase(command);
                    OpenMail();
                    break;

                case GtMessageServiceToUserCommandType.SEND_MAIL_NEW:
                    m_mailListModel.OnReceiveNewMail(command);
                    break;

                case GtMessageServiceToUserCommandType.MAIL_ERROR:
                case GtMessageServiceToUserCommandType.MAIL_SUCCESS:
                    m_mailListModel.OnReceiveMailResult(command);
                    break;

                case GtMessageServiceToUserCommandType.SEND_WHISPER:
                    var whisperTalk = command.ReadObject<TalkData>();
                    friendListModel.NotifyWhisper(whisperTalk);
                    // The list keeps growing and is not cleared here; subscribers get every
                    // whisper received so far, not only the new one.
                    whisperData.Add(whisperTalk);
                    if (this.OnReceiveICCWhisperEvent != null)
                    {
                        this.OnReceiveICCWhisperEvent(whisperData);
                    }
                    break;

                case GtMessageServiceToUserCommandType.WHISPER:
                    var stranger = command.ReadObject<GtUserActionNotify>();
                    // A WHISPER reply removes the named stranger from the friend list.
                    friendListModel.RemoveStranger(stranger.friend.nickname);
                    break;

                case GtMessageServiceToUserCommandType.GROUP_LIST:
                case GtMessageServiceToUserCommandType.HAVE_MAIL:
                case GtMessageServiceToUserCommandType.FRIEND_MEMO_LIST:
                case GtMessageServiceToUserCommandType.QUERY_ADD_FRIEND:
                case GtMessageServiceToUserCommandType.CREATE_GROUP:
                case GtMessageServiceToUserCommandType.DELETE_GROUP:
                case GtMessageServiceToUserCommandType.RENAME_GROUP:
                case GtMessageServiceToUserCommandType.MAINTAIN_GROUP_MEMBER:
                case GtMessageServiceToUserCommandType.SEND_MAIL:
                case GtMessageServiceToUserCommandType.CHANGE_STATE:
                    // These known types are logged as unhandled, and their payloads are not read.
                    Tracer.WriteError("有未處理的命令：" + command.type);
                    break;

                default:
                    Tracer.WriteError(string.Format("Unknown command. commandType: {0}", command.type));
                    // Unrecognised types are logged first and then reported through
                    // Assert.InvalidArgument.
                    Assert.InvalidArgument();
                    break;
            }
        }

        private void OnAdminCommand(Command cmd)
        {
            switch ((AdminServiceToUserCommandType)cmd.type)
            {
                // Both responses start the service session with the master's nickname taken from
                // the payload.
                case AdminServiceToUserCommandType.RESPONSE_GAME_MASTER:
                case AdminServiceToUserCommandType.MASTER_CONNECT_USER:
                    MasterInfo masterInfo = cmd.ReadObject<MasterInfo>();
                    m_serviceMaster.StartService(masterInfo.masterNickname);
                    break;

                case AdminServiceToUserCommandType.WHISPER:
                    UserReceivedMessage receivedMessage = cmd.ReadObject<UserReceivedMessage>();
                    TalkData whisperTalk = new TalkData();
                    // An admin whisper carries only a nickname, so the sender gets
                    // AccountId.INVALID, and the recipient is the current user.
                    whisperTalk.fromUser = new UserName(receivedMessage.nickname, AccountId.INVALID);
                    whisperTalk.content = receivedMessage.message;
                    whisperTalk.toUser = new UserName(m_userClient.nickname, m_userClient.accountId);
                    whisperData.Add(whisperTalk);
                    if (this.OnReceiveICCWhisperEvent != null)
                    {
                        this.OnReceiveICCWhisperEvent(whisperData);
                    }

                    // The whisper id is acknowledged back to the admin service directly, not
                    // through SendCommand, so there is no ICALLCALL_COMMAND wrapping.
                    Command sendResult = new Command((byte)AdminServiceCommandType.SET_WHISPER_RESULT, receivedMessage.id);
                    m_userClient.SendCommandToService(ServiceType.ADMIN, sendResult);
                    break;

                case AdminServiceToUserCommandType.WHISPER_MISS:
                    UserSendMessage sendMessage = cmd.ReadObject<UserSendMessage>();
                    Tracer.WriteWarn(string.Format("Whisper missed ({0}): {1} ",
                      sendMessage.nickname, sendMessage.message));
                    break;

                case AdminServiceToUserCommandType.MASTER_DISCONNECT:
                    m_serviceMaster.EndService();
                    break;

                case AdminServiceToUserCommandType.MASTER_BUSY:
                    string masterName = cmd.ReadString(StringType.WIDE);
                    m_serviceMaster.StartBusy(masterName);
                    break;

                case AdminServiceToUserCommandType.MASTER_FREE:
                    m_serviceMaster.EndBusy();
                    break;

                case AdminServiceToUserCommandType.LOUD_USER:
                    // SetLoud is given 60000u, and SET_USER_LOUD is then reported back to the
                    // admin service.
                    m_muteInfo.SetLoud(60000u);
                    Command setLoud = new Command((byte)AdminServiceCommandType.SET_USER_LOUD);

                    m_userClient.SendCommandToService(ServiceType.ADMIN, setLoud);
                    break;

                case AdminServiceToUserCommandType.WHISPER_REJECT:
                    RejectReason reason = cmd.ReadObject<RejectReason>();
                    Tracer.WriteInfo("Whisper reject by admin (REASON=" + reason + ")");
                    break;

                case AdminServiceToUserCommandType.MASTER_MUTE_USER:
                    string nickname = cmd.ReadString(StringType.WIDE);
                    Tracer.WriteVerbose("User was muted by GM " + nickname);
                    // Only records who applied the mute; SetMute is not called here.
                    m_muteInfo.muteByMaster = nickname;
                    break;

                // Accepted with no action, so it does not reach the unknown-command log.
                case AdminServiceToUserCommandType.MASTER_NOT_FOUND:
                    break;

                default:
                    Tracer.WriteError("Unknown command");
                    Tracer.WriteInfo("commandType: " + cmd.type
                        + ", contentLength: " + cmd.contentLength);
                    break;
            }
        }

        /// <summary>
        /// The guard makes repeated calls, including the one from SEND_MAIL_COUNT, send a single
        /// MAILCOUNT request.
        /// </summary>
        public void OpenMail()
        {
            if (!m_isReqMailCount)
            {
                m_isReqMailCount = true;
                m_mailListModel.GetMailBaseREQ(IntDataType.MAILCOUNT);
            }
        }

        public void GetMailContent(int mailIndex)
        {
            m_mailListModel.RequestMailContent(mailIndex);
        }

        /// <summary>
        /// Every whisper received from either service accumulates here, in arrival order.
        /// </summary>
        public List<TalkData> whisperData { get; private set; }
    }
}
