/*
 * Runs the client side of a login handshake over a Transmitter. A constructor stores the game
 * kind, an optional resume game kind and the endpoint, and subscribes to the transmitter's
 * command, connect and access-denied events. Connect or ConnectWithCheckKey then stores the encode
 * result and opens an encrypted connection. Received commands go to OnCommand: a server status is
 * cached, a payment-type reply triggers sending either a login result or a resume request, and
 * permission replies become the public events. The steps share the cached central status, the
 * stored encode result and the credentials held by the transmitter.
 */
using LanvaNix.Network;
using LanvaNix.Protocols;
using Bralefen.Common;
using Bralefen.Types;
using Bralefen.User;
using Solrotix;
using System;

namespace LanvaNix
{
    public class Gt1LoginTransceiver
    {
        /// <summary>
        /// Takes the deny reason. It is raised from the transmitter's access-denied path and from
        /// rejected permission replies in OnCommand.
        /// </summary>
        public delegate void DeniedHandler(AccessDenyReason accessDenyReason);
        public delegate void Gt1LoginAccountTransferedEventHandler(string userName, string permitMessage);
        public delegate void Gt1LoginFailEventHandler(string description);
        public delegate void Gt1LoginFoundCentralStatusEventHandler(Gt1LoginTransceiverEventDesc desc);
        public delegate void Gt1LoginResumePlayFailureEventHandler();

        #region MEMBER_VALUES

        /// <summary>
        /// Created once per instance. Initialize subscribes to its three events, so each
        /// constructor wires the handlers once.
        /// </summary>
        private Transmitter m_transmitter = new Transmitter();
        private short m_gameKind;
        private UserClientType m_userClientType;
        /// <summary>
        /// Zero means no resume. Any other value makes the payment-type reply send a resume request
        /// instead of a plain login result.
        /// </summary>
        private short m_resumeGameKind;
        /// <summary>
        /// Holds the last reason set by OnAccessDenied and stays UNKNOWN until the transmitter
        /// reports a denial.
        /// </summary>
        private AccessDenyReason m_accessDenyReason = AccessDenyReason.UNKNOWN;
        private ConnectParameters m_connectParams = new ConnectParameters();

        /// <summary>
        /// Replaced only by a server status whose name matches. Otherwise it stays a default
        /// instance, and that default is what the events carry.
        /// </summary>
        private CentralServerStatus m_centralStatus = new CentralServerStatus();
        /// <summary>
        /// Replaced by Connect or ConnectWithCheckKey. Its type and result fields are copied into
        /// the login result sent after a payment-type reply.
        /// </summary>
        private HsEncodeResult m_hsEncodeResult = new HsEncodeResult();
        private string m_gameVersion = "";
        private string m_macAddress = "";

        /// <summary>
        /// Filled from a resume-play failure reply before OnResumePlayFailure fires.
        /// </summary>
        private string m_resumeGameTitle = "";

        public event DeniedHandler OnAccessDeniedEvent;
        public event Gt1LoginFoundCentralStatusEventHandler OnFoundCentralStatus;
        public event Gt1LoginFailEventHandler OnTransferFailedNoNickname;
        public event Gt1LoginFailEventHandler OnTransferFailedVersionInvaild;
        public event Gt1LoginResumePlayFailureEventHandler OnResumePlayFailure;
        public event Gt1LoginAccountTransferedEventHandler OnAccountTransfered;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Uses the configured login endpoint and no resume game kind (0).
        /// </summary>
        public Gt1LoginTransceiver(short gameKind)
        {
            Initialize(gameKind, 0);
        }

        public Gt1LoginTransceiver(short gameKind, short resumeGameKind)
        {
            Initialize(gameKind, resumeGameKind);
        }

        /// <summary>
        /// Uses the given endpoint instead of the configured one.
        /// </summary>
        public Gt1LoginTransceiver(short gameKind, System.Net.IPEndPoint ipEndPoint)
        {
            Initialize(gameKind, 0, ipEndPoint);
        }

        public Gt1LoginTransceiver(short gameKind, short resumeGameKind, System.Net.IPEndPoint ipEndPoint)
        {
            Initialize(gameKind, resumeGameKind, ipEndPoint);
        }

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// The encode result's code is sent as the check key alongside the password. A null result
        /// throws before anything is sent.
        /// </summary>
        public bool Connect(string userName, string password, HsEncodeResult result, byte clientId)
        {
            SetHsEncodeResult(result);
            return DoConnect(userName, password, result.code, clientId);
        }

        /// <summary>
        /// Sends an empty password with the caller's check key. The encode result is still stored
        /// for the later login result.
        /// </summary>
        public bool ConnectWithCheckKey(string userName, uint checkKey, HsEncodeResult result, byte clientId)
        {
            SetHsEncodeResult(result);
            return DoConnect(userName, String.Empty, checkKey, clientId);
        }

        /// <summary>
        /// Forwards to the transmitter's own MainProcess.
        /// </summary>
        public void MainProcess()
        {
            m_transmitter.MainProcess();
        }

        #endregion

        #region ACCESSORS

        public bool isReady
        {
            get { return m_transmitter.isReady; }
        }

        public bool isConnected
        {
            get { return m_transmitter.isConnected; }
        }

        public bool isClosed
        {
            get { return m_transmitter.isClosed; }
        }

        public string resumeGameTitle
        {
            get { return m_resumeGameTitle; }
        }

        public UserClientType userClientType
        {
            set { m_userClientType = value; }
        }

        public string gameVersion
        {
            set { m_gameVersion = value; }
        }

        public string macAddress
        {
            set { m_macAddress = value; }
        }

        #endregion

        #region PRIVATE_METHODS

        private void SetHsEncodeResult(HsEncodeResult result)
        {
            if (result == null)
            {
                // Checked here because the payment-type handler later reads this object's type and
                // result fields.
                throw new Exception("HsEncodeResult == null");
            }
            m_hsEncodeResult = result;
        }

        private bool DoConnect(string userName, string password, uint checkKey, byte clientId)
        {
            // The endpoint and credentials are set on the transmitter before Connect. The OK
            // branch of the permit-transfer reply later reads userName, password and checkKey back
            // from it.
            m_transmitter.SetRemoteAddress(m_connectParams.ipEndpoint);
            m_transmitter.userName = userName;
            m_transmitter.password = password;
            m_transmitter.checkKey = checkKey;
            m_transmitter.clientId = clientId;

            // These fixed settings replace the defaults: encryption on, minor version 1 instead of
            // 0, buffer 30, and a 10000 ms timeout instead of 0.
            TransmitterConnectParameters parameters = new TransmitterConnectParameters();
            parameters.isEncrypt = true;
            parameters.minorVersion = 1;
            parameters.bufferSize = 30;
            parameters.timeoutms = 10000;

            // Returns true only when the transmitter reports IGS_SUCCESS. Any other status returns
            // false without raising an event here.
            return IgsStatus.IGS_SUCCESS == m_transmitter.Connect(parameters);
        }

        private void OnConnect()
        {
            Tracer.WriteVerbose("OnConnect");
        }

        /// <summary>
        /// Logs the permission type and keeps it as the deny reason by its numeric value. Handlers
        /// of OnAccessDeniedEvent are called after the switch has logged any extra detail.
        /// </summary>
        private void OnAccessDenied(PERMISSION_TYPE permissionType)
        {
            Tracer.WriteWarn("AccessDenied by login L1, permission type: " + permissionType);
            m_accessDenyReason = (AccessDenyReason)permissionType;
            switch (permissionType)
            {
                case PERMISSION_TYPE.VERSION_FAILED:
                    // Logs the minor version the transmitter is using.
                    Tracer.WriteWarn("current protocol version: " + m_transmitter.minorVersion);
                    break;

                case PERMISSION_TYPE.USER_IP_IS_NOT_ALLOWED:
                    Tracer.WriteWarn("user IP is not allowed");
                    break;

                case PERMISSION_TYPE.ACCOUNT_DISABLE:
                    Tracer.WriteWarn("account banned");
                    break;

                case PERMISSION_TYPE.ACCOUNT_HK:
                    Tracer.WriteWarn("HK account, need transfer");
                    break;

                case PERMISSION_TYPE.NOT_SOBER:
                    Tracer.WriteWarn("not sober");
                    break;

                default:
                    break;
            }

            if (OnAccessDeniedEvent != null)
            {
                OnAccessDeniedEvent(m_accessDenyReason);
            }
        }

        private void OnCommand(Command command)
        {
            // The command type is read as a Gt1LoginProtocol value. Types not listed only produce
            // a warning.
            switch ((Gt1LoginProtocol)command.type)
            {
                case Gt1LoginProtocol.L2C_SERVER_STATUS:
                    CentralServerStatus serverStatus = command.ReadObject<CentralServerStatus>();
                    // A status is kept only if its name is exactly this string. Any other status
                    // is read and dropped.
                    if (serverStatus.name == "GameTower2")
                    {
                        m_centralStatus = serverStatus;
                        return;
                    }
                    break;

                case Gt1LoginProtocol.L2C_PAYMENT_TYPE:
                    PaymentStatus status = command.ReadObject<PaymentStatus>();
                    // comeFromNo is fixed to 1. The type and result fields come from the stored
                    // encode result.
                    NmEncodeLoginResult loginResult = new NmEncodeLoginResult();
                    loginResult.comeFromNo = 1;
                    loginResult.type = m_hsEncodeResult.type;
                    loginResult.result = m_hsEncodeResult.result;
                    // With no resume game kind, the login result goes out as command type 11.
                    // Otherwise it is wrapped with the resume game kind in command type 30.
                    if (m_resumeGameKind == 0)
                    {
                        Command command1 = new Command((byte)11);
                        command1.WriteObject<NmEncodeLoginResult>(loginResult);
                        m_transmitter.SendCommand(command1);
                    }
                    else
                    {
                        ResumePlayInfo resume = new ResumePlayInfo();
                        resume.encodeResult = loginResult;
                        resume.gameKind = m_resumeGameKind;
                        Command command1 = new Command((byte)30);
                        command1.WriteObject<ResumePlayInfo>(resume);
                        m_transmitter.SendCommand(command1);
                    }
                    break;

                case Gt1LoginProtocol.L2C_CONNECTION_TRANSFER_ACK:
                    LoginPermissionData permissionData = command.ReadObject<LoginPermissionData>();
                    // On OK, the transmitter's own permission data is sent back as command type
                    // 12. Handlers get the credentials carried in the reply, not the ones used to
                    // connect.
                    if (permissionData.permission == (byte)PERMISSION_TYPE.OK)
                    {
                        Command command1 = new Command((byte)12);
                        command1.WriteObject<LoginPermissionData>(m_transmitter.loginPermissionData);
                        m_transmitter.SendCommand(command1);

                        Gt1LoginTransceiverEventDesc desc = new Gt1LoginTransceiverEventDesc();
                        desc.username = permissionData.userName;
                        desc.password = permissionData.password;
                        desc.checkKey = permissionData.checkkey;
                        desc.centralStatus = m_centralStatus;
                        if (OnFoundCentralStatus != null)
                        {
                            OnFoundCentralStatus(desc);
                        }
                    }
                    else
                    {
                        if (OnAccessDeniedEvent != null)
                        {
                            // Any permission byte other than OK is passed on as a deny reason by
                            // its numeric value.
                            OnAccessDeniedEvent((AccessDenyReason)permissionData.permission);
                        }
                    }
                    break;

                case Gt1LoginProtocol.L2C_PERMIT_TRANSFER:
                    LoginTransferPermission transferPermission = command.ReadObject<LoginTransferPermission>();
                    // Each listed permission maps to its own event. Unlisted values go to
                    // OnAccessDeniedEvent.
                    switch (transferPermission.permission)
                    {
                        case PERMISSION_TYPE.NO_NICKNAME:
                            if (OnTransferFailedNoNickname != null)
                            {
                                OnTransferFailedNoNickname(transferPermission.content);
                            }
                            break;

                        case PERMISSION_TYPE.ACCOUNT_HK:
                            if (OnAccountTransfered != null)
                            {
                                // Passes the user name the connection used, together with the
                                // server's message.
                                OnAccountTransfered(m_transmitter.userName, transferPermission.content);
                            }
                            break;

                        case PERMISSION_TYPE.VERSION_FAILED:
                            if (OnTransferFailedVersionInvaild != null)
                            {
                                OnTransferFailedVersionInvaild(transferPermission.content);
                            }
                            break;

                        case PERMISSION_TYPE.OK:
                            // Sends the same type 12 command as the transfer acknowledgement. Here
                            // the event carries the transmitter's stored credentials plus the
                            // permit message.
                            Command command1 = new Command((byte)12);
                            command1.WriteObject<LoginPermissionData>(m_transmitter.loginPermissionData);
                            m_transmitter.SendCommand(command1);

                            Gt1LoginTransceiverEventDesc desc = new Gt1LoginTransceiverEventDesc();
                            desc.username = m_transmitter.userName;
                            desc.password = m_transmitter.password;
                            desc.checkKey = m_transmitter.checkKey;
                            desc.centralStatus = m_centralStatus;
                            desc.permitMessage = transferPermission.content;
                            if (OnFoundCentralStatus != null)
                            {
                                OnFoundCentralStatus(desc);
                            }
                            break;

                        default:
                            if (OnAccessDeniedEvent != null)
                            {
                                OnAccessDeniedEvent((AccessDenyReason)transferPermission.permission);
                            }
                            break;
                    }
                    break;

                case Gt1LoginProtocol.L2C_RESUME_PLAY_FAILURE:
                    ResumePlayFailure failure = command.ReadObject<ResumePlayFailure>();
                    m_resumeGameTitle = failure.gameTitle;
                    if (OnResumePlayFailure != null)
                    {
                        OnResumePlayFailure();
                    }
                    break;

                default:
                    // The raw numeric type is logged.
                    Tracer.WriteWarn("Recive UnProcess Command(" + command.type + ")");
                    break;
            }
        }

        private void Initialize(short gameKind, short resumeGameKind)
        {
            // Reads the default login endpoint from WebConfig.instance.
            Initialize(gameKind, resumeGameKind, WebConfig.instance.loginIpEndpoint);
        }

        private void Initialize(short gameKind, short resumeGameKind, System.Net.IPEndPoint ipEndPoint)
        {
            m_gameKind = gameKind;
            m_resumeGameKind = resumeGameKind;
            m_connectParams.ipEndpoint = ipEndPoint;
            // After these subscriptions, every command the transmitter raises is handled by
            // OnCommand, and its denials by OnAccessDenied.
            m_transmitter.OnCommandEvent += new Transmitter.CommandHandler(this.OnCommand);
            m_transmitter.OnConnectEvent += new Transmitter.EventHandler(this.OnConnect);
            m_transmitter.OnAccessDeniedEvent += new Transmitter.DeniedHandler(this.OnAccessDenied);
        }

        #endregion

    }
}
