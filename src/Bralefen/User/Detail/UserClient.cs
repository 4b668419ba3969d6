/*
 * Runs the user's session as a state machine that MainProcess advances. Connect either opens the
 * base link at once or opens a login link, asks it for a transfer to a game, then opens the base
 * link with the parameters the login server returned. The login link is closed once the base is
 * connected and the transfer is complete; End closes both links and stays in DISCONNECTING until
 * each is over. OnBaseCommand stores user data, passes game commands to every game client and
 * service commands to the message client and to the matching service clients. Sends are dropped
 * while the base is not connected.
 */
using System;
using System.Collections.Generic;
using Solrotix;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User.Message;
using Bralefen.User.Transceiver;

namespace Bralefen.User.Detail
{
    /// <summary>
    /// The user's session: the login server transfers it to the base server, and the base server
    /// then carries the user data and the commands of every service.
    /// </summary>
    public sealed class UserClient : IUserClientSealed
    {
        /// <summary>
        /// IsConnecting tests the range CONNECTING_LOGIN to CONNECTING_BASE, so a new connecting
        /// state must be placed between those two.
        /// </summary>
        private enum State
        {
            UNCONNECTED,
            CONNECTING_LOGIN,
            REQUESTING_TRANSFER,
            CONNECTING_BASE,
            CONNECTED,
            DISCONNECTING,
            DISCONNECTED,
        }

        private readonly IUserClientCallbacks m_callbacks;
        private State m_state = State.UNCONNECTED;
        /// <summary>
        /// Replaced by a copy of the caller's parameters on each Connect.
        /// </summary>
        private ConnectParameters m_cp = new ConnectParameters();
        private LoginTransceiver m_login;
        private BaseTransceiver m_base;
        /// <summary>
        /// Set by SetGameNameAndID; while it is empty, the transfer request and new game clients
        /// use the initial game name from the connect parameters.
        /// </summary>
        private string m_gameName = string.Empty;
        private ExceptionHandler m_exceptionHandler;
        private readonly List<ServiceClientForUser> m_serviceClients = new List<ServiceClientForUser>();
        private readonly List<GameClient> m_gameClients = new List<GameClient>();
        /// <summary>
        /// These hold defaults until the base sends them, and each later base command replaces the
        /// whole object.
        /// </summary>
        private List<ServiceInfo> m_services = new List<ServiceInfo>();
        private UserProfile m_profile = new UserProfile();
        private UserStatus m_status = new UserStatus();
        private UserCredit m_credit = new UserCredit();
        /// <summary>
        /// Null until the base sends DAILY_REFILL; TakeDailyRefillResult hands it out once and
        /// clears it.
        /// </summary>
        private DailyRefillResult m_refill;
        private MessageClient m_messageClient;

        public UserClient(IUserClientCallbacks callbacks)
        {
            m_callbacks = callbacks;
            // Built here as well as in Connect, so messageClient is not null before the first
            // connection.
            m_messageClient = new MessageClient(this);
        }

        #region Connect/Disconnect

        public void Connect(ConnectParameters parameters)
        {
            // Precondition: only a client that never connected or has fully disconnected may
            // connect; a client still in DISCONNECTING fails this assert.
            Assert.IsTrue(() => { return State.UNCONNECTED == m_state || State.DISCONNECTED == m_state; });

            // The previous session's reasons are cleared, so they read UNDEF and NONE until End
            // sets them again.
            accessDenyReason = AccessDenyReason.UNDEF;
            disconnectReason = UserDisconnectReason.NONE;
            m_cp = new ConnectParameters(parameters);
            m_login = null;
            m_base = null;
            // Game clients send through the base link they were made on.
            m_gameClients.Clear();
            // A new session's mail, friends and mute state start afresh.
            m_messageClient = new MessageClient(this);
            // In direct mode m_login stays null, and CONNECTING_BASE then waits only for the base
            // link to connect.
            if (DirectlyConnectToBase)
            {
                ConnectBase(m_cp);
                return;
            }
            // A fresh transceiver each time: a failed one cannot connect again.
            m_login = new LoginTransceiver();
            m_login.Connect(m_cp);
            m_state = State.CONNECTING_LOGIN;
        }

        private void ConnectBase(ConnectParameters parameters)
        {
            m_base = new BaseTransceiver();
            m_base.OnCommandEvent += OnBaseCommand;
            m_base.Connect(parameters);
            m_state = State.CONNECTING_BASE;
        }

        public void Disconnect()
        {
            // Calling this while idle does nothing, so disconnectReason keeps its earlier value.
            if (State.UNCONNECTED == m_state || State.DISCONNECTED == m_state)
            {
                return;
            }
            End(UserDisconnectReason.DISCONNECTED_BY_USER, null);
        }

        /// <summary>
        /// Ends both links; the reason of a denial comes from the link that was denied.
        /// </summary>
        private void End(UserDisconnectReason reason, Transceiver.Transceiver denied)
        {
            // Only a denied link overrides the reason; for example, a login link that reports
            // isAccessDenied turns CONNECT_FAILED into ACCESS_DENIED and supplies its deny reason.
            if (null != denied && denied.isAccessDenied)
            {
                accessDenyReason = denied.accessDenyReason;
                reason = UserDisconnectReason.ACCESS_DENIED;
            }
            disconnectReason = reason;
            if (null != m_login)
            {
                m_login.Disconnect();
            }
            if (null != m_base)
            {
                m_base.Disconnect();
            }
            // MainProcess moves on to DISCONNECTED only once both links are over.
            m_state = State.DISCONNECTING;
        }

        private static bool IsOver(Transceiver.Transceiver transceiver)
        {
            // A null link counts as over, so in direct mode DISCONNECTING waits for the base link
            // alone.
            return null == transceiver || transceiver.isDisconnected || transceiver.isConnectFailed || transceiver.isAccessDenied;
        }

        public void MainProcess()
        {
            // Both transceivers are pumped before the state is checked, so the checks below see
            // this call's updates.
            if (null != m_login)
            {
                m_login.MainProcess();
            }
            if (null != m_base)
            {
                m_base.MainProcess();
            }

            switch (m_state)
            {
                case State.CONNECTING_LOGIN:
                    if (m_login.isConnected)
                    {
                        // A game name set by SetGameNameAndID takes precedence over the initial
                        // game name.
                        m_login.RequestTransfer(string.IsNullOrEmpty(m_gameName) ? m_cp.initialGameName : m_gameName);
                        m_state = State.REQUESTING_TRANSFER;
                    }
                    else if (IsOver(m_login))
                    {
                        End(UserDisconnectReason.CONNECT_FAILED, m_login);
                    }
                    break;
                case State.REQUESTING_TRANSFER:
                    // On a permit the login link stays open; CONNECTING_BASE waits for the login
                    // side to report the transfer complete.
                    if (m_login.isTransferPermitted)
                    {
                        ConnectBase(m_login.baseConnectParameters);
                    }
                    else if (m_login.isTransferRejected || !m_login.isConnected)
                    {
                        // A login link that closes before it answers is treated as a rejection as
                        // well.
                        End(UserDisconnectReason.TRANSFER_REJECTED, null);
                    }
                    break;
                case State.CONNECTING_BASE:
                    // The checks run in this order: a canceled transfer, a login link lost before
                    // the transfer completed, a failed base link, and then success. Each failure
                    // ends the session with its own reason.
                    if (null != m_login && m_login.isTransferCanceled)
                    {
                        End(UserDisconnectReason.TRANSFER_TIME_OUT, null);
                    }
                    else if (null != m_login && !m_login.isConnected && !m_login.isTransferComplete)
                    {
                        End(UserDisconnectReason.CONNECTION_LOST, null);
                    }
                    else if (IsOver(m_base))
                    {
                        // Passing m_base lets End report a denial from the base server.
                        End(UserDisconnectReason.CONNECT_FAILED, m_base);
                    }
                    else if (m_base.isConnected && (null == m_login || m_login.isTransferComplete))
                    {
                        // The transfer is complete: the login link has done its part.
                        if (null != m_login)
                        {
                            m_login.Disconnect();
                        }
                        m_state = State.CONNECTED;
                    }
                    break;
                case State.CONNECTED:
                    // Once connected, only the base link is watched, because the login link has
                    // already been closed.
                    if (!m_base.isConnected)
                    {
                        End(UserDisconnectReason.CONNECTION_LOST, null);
                    }
                    break;
                case State.DISCONNECTING:
                    if (IsOver(m_login) && IsOver(m_base))
                    {
                        m_state = State.DISCONNECTED;
                    }
                    break;
            }
        }

        public bool IsUnconnected()     { return State.UNCONNECTED == m_state; }
        public bool IsConnecting()      { return State.CONNECTING_LOGIN <= m_state && m_state <= State.CONNECTING_BASE; }
        public bool IsConnected()       { return State.CONNECTED == m_state; }
        public bool IsDisconnecting()   { return State.DISCONNECTING == m_state; }
        public bool IsDisconnected()    { return State.DISCONNECTED == m_state; }
        /// <summary>
        /// Disconnecting does not count as active.
        /// </summary>
        public bool IsActive()          { return IsConnecting() || IsConnected(); }

        public bool DirectlyConnectToBase { get; set; }
        public ConnectParameters connectParameters { get { return m_cp; } }
        public UserDisconnectReason disconnectReason { get; private set; }
        public AccessDenyReason accessDenyReason { get; private set; }

        /// <summary>
        /// Only the name is stored; it applies to the next transfer request and to game clients
        /// created afterwards.
        /// </summary>
        public void SetGameNameAndID(string sGameName, short iGameID)
        {
            m_gameName = sGameName;
        }

        #endregion Connect/Disconnect

        #region Commands

        /// <summary>
        /// Every send below checks this first, so a command sent while connecting or after a drop
        /// is discarded without an error.
        /// </summary>
        private bool isBaseConnected { get { return null != m_base && m_base.isConnected; } }

        // for diagnosis only
        public void SendCommandToBase(Command command)
        {
            if (isBaseConnected)
            {
                m_base.SendCommand(command);
            }
        }

        public void SendCommandToService(ServiceType serviceType, Command command)
        {
            if (isBaseConnected)
            {
                m_base.SendCommandToService(serviceType, command);
            }
        }

        public void SendPassCommandToService(ServiceType serviceType, Command command)
        {
            if (isBaseConnected)
            {
                m_base.SendPassCommandToService(serviceType, command);
            }
        }

        public void SendPassCommandToGame(uint gameIndex, Command command)
        {
            if (isBaseConnected)
            {
                m_base.SendPassCommandToGame(gameIndex, command);
            }
        }

        public void FindThemes(string gameName)
        {
            SendCommandToBase(new Command((byte)UserToBaseCommandType.FIND_THEMES, gameName, StringType.NARROW));
        }

        public void QueryCareerStats(string gameName)
        {
            SendCommandToBase(new Command((byte)UserToBaseCommandType.QUERY_CAREER_STATS, gameName, StringType.NARROW));
        }

        public void LaunchWebPage(WebPageKind kind, uint flag)
        {
            var parameters = new Dictionary<string, string>();
            parameters["flag"] = flag.ToString();
            // The page kind's lower-case name and the flag go into the URL that WebConfig builds;
            // the URL reaches the caller through OnLaunchWebPage, and nothing is opened here.
            string url = WebConfig.instance.BuildTorvaRenUrl(kind.ToString().ToLower(), null, parameters);
            m_callbacks.OnLaunchWebPage(kind, url);
        }

        /// <summary>
        /// Every command the base server sends; add a case for each new kind.
        /// </summary>
        private void OnBaseCommand(Command command)
        {
            switch ((BaseToUserCommandType)command.type)
            {
                case BaseToUserCommandType.REDIRECT_FROM_SERVICE:
                    // The redirect's index carries the service type.
                    RedirectContent redirect = RedirectCommand.InputRedirectCommand(command.contentData);
                    OnServiceCommand((ServiceType)redirect.index, redirect.packageCommand);
                    break;
                case BaseToUserCommandType.GAME_INDEX:
                case BaseToUserCommandType.REDIRECT_FROM_GAME:
                    // The loop runs over a copy, so a callback that creates a game client does not
                    // disturb it; each game client picks out its own commands by name or by index.
                    foreach (GameClient gameClient in m_gameClients.ToArray())
                    {
                        gameClient.OnBaseCommand(command);
                    }
                    break;
                case BaseToUserCommandType.USER_PROFILE:
                    // The new profile replaces the old object, so a caller that still holds the
                    // old object keeps stale data.
                    m_profile = command.ReadObject<UserProfile>();
                    break;
                case BaseToUserCommandType.USER_STATUS:
                    m_status = command.ReadObject<UserStatus>();
                    break;
                case BaseToUserCommandType.USER_CREDIT:
                    m_credit = command.ReadObject<UserCredit>();
                    break;
                case BaseToUserCommandType.SERVICE_LIST:
                    // IsServiceEnabled checks only this latest list.
                    m_services = command.ReadVector<ServiceInfo>();
                    break;
                case BaseToUserCommandType.THEMES:
                    // The name is read first because the content places it before the theme list.
                    string gameName = command.ReadString(StringType.NARROW);
                    m_callbacks.OnFoundThemes(gameName, command.ReadVector<ThemeInfo>());
                    break;
                case BaseToUserCommandType.CAREER_STATS:
                    m_callbacks.OnQueryCareerStats(command.ReadObject<CareerStats>());
                    break;
                case BaseToUserCommandType.DAILY_REFILL:
                    m_refill = command.ReadObject<DailyRefillResult>();
                    break;
                default:
                    Tracer.WriteWarn(string.Format("Unknown base command: {0}", command.type));
                    break;
            }
        }

        /// <summary>
        /// Every client of the service gets every command of it; a handler that throws reaches the
        /// exception handler, if one is set, and the link stays up.
        /// </summary>
        private void OnServiceCommand(ServiceType serviceType, Command command)
        {
            if (ServiceType.MESSAGE == serviceType || ServiceType.ADMIN == serviceType)
            {
                // The message client sees MESSAGE and ADMIN commands before any service client
                // does, outside the try, so an exception it throws is not caught here.
                m_messageClient.OnServiceCommand(serviceType, command);
            }
            // The loop runs over a copy, so a handler can create service clients without
            // disturbing it.
            foreach (ServiceClientForUser serviceClient in m_serviceClients.ToArray())
            {
                if (serviceClient.type != serviceType || null == serviceClient.handler)
                {
                    continue;
                }
                try
                {
                    // The content is rewound before each handler, so each one reads it from the
                    // start even if an earlier handler has already read it.
                    command.ResetContentPosition();
                    serviceClient.handler(command);
                }
                catch (Exception e) when (null != m_exceptionHandler)
                {
                    // When no handler is set, the when filter is false and the exception leaves
                    // OnServiceCommand, so the remaining clients are skipped.
                    m_exceptionHandler(e);
                }
            }
        }

        public void SetExceptionHandler(ExceptionHandler handler)
        {
            m_exceptionHandler = handler;
        }

        public IServiceClientForUser CreateServiceClient(ServiceType type, CommandHandler handler)
        {
            var serviceClient = new ServiceClientForUser(this, type, handler);
            // Service clients are only ever removed together, by DestroyAllServiceClient.
            m_serviceClients.Add(serviceClient);
            return serviceClient;
        }

        public void DestroyAllServiceClient()
        {
            m_serviceClients.Clear();
        }

        public bool IsServiceEnabled(ServiceType type)
        {
            return m_services.Exists(service => service.serviceType == type);
        }

        public IGameClient CreateGameClient(IGameClientCallbacks callbacks)
        {
            // The game client is bound to the base link as it is now and to the same game name as
            // the transfer request; Connect clears the list because a new session brings a new
            // link.
            var gameClient = new GameClient(m_base, string.IsNullOrEmpty(m_gameName) ? m_cp.initialGameName : m_gameName, callbacks);
            m_gameClients.Add(gameClient);
            return gameClient;
        }

        #endregion Commands

        #region User data

        /// <summary>
        /// Hands the refill out once: a second call returns false until the base sends another
        /// DAILY_REFILL.
        /// </summary>
        public bool TakeDailyRefillResult(ref DailyRefillResult refill)
        {
            if (null == m_refill)
            {
                return false;
            }
            refill = m_refill;
            m_refill = null;
            return true;
        }

        public MessageClient messageClient { get { return m_messageClient; } }
        public string userName { get { return m_profile.userName; } }
        public string nickname { get { return m_profile.nickname; } }
        public AccountId accountId { get { return m_profile.accountId; } }
        public UserProfile userProfile { get { return m_profile; } }
        public UserStatus userStatus { get { return m_status; } }
        public int money { get { return m_credit.money; } }
        public CurrencyType currency { get { return m_credit.currencyType; } }
        public WebDomainType comeFromDomain { get { return m_profile.domainInfo.type; } }

        public uint GetNetworkQuality()
        {
            // Returns 0 before any base link exists.
            return null == m_base ? 0 : m_base.networkQuality;
        }

        #endregion User data
    }

    /// <summary>
    /// One handler for one service's commands; the user client holds it until it is destroyed.
    /// </summary>
    internal sealed class ServiceClientForUser : IServiceClientForUser
    {
        private readonly UserClient m_owner;

        public ServiceClientForUser(UserClient owner, ServiceType type, CommandHandler handler)
        {
            m_owner = owner;
            this.type = type;
            this.handler = handler;
        }

        public ServiceType type { get; private set; }
        public CommandHandler handler { get; private set; }
        public IUserClient userClient { get { return m_owner; } }

        public void SendCommand(Command command)
        {
            // Sends go through the owner, so they share its check that the base is connected.
            m_owner.SendCommandToService(type, command);
        }

        public void RemoveCommandHandler(CommandHandler handler)
        {
            // Removing the last handler leaves null, and OnServiceCommand then skips this client.
            this.handler -= handler;
        }
    }
}
