/*
 * Runs a client login as a state machine that the caller moves forward by calling MainProcess over
 * and over. The first stage is an optional verify-code exchange over a VerifyTransceiver, and the
 * second is a login over a Gt1LoginTransceiver. RequestToVerifyCode starts the verify stage, while
 * DirectLogin and DirectLoginWithCheckKey skip it and open the login connection at once.
 * DirectLoginToBase skips that connection too and passes the credentials and endpoint straight to
 * the central-status event. Transceiver callbacks come back into the model, which stores a deny or
 * failure reason in fields readable through its properties and then raises one of its public
 * events. LoginModelDesc carries the construction settings and their defaults.
 */
using System;
using System.CodeDom;
using System.Security.Cryptography;
using LanvaNix;
using LanvaNix.Protocols;
using Bralefen.Types;
using Solrotix;

namespace Bralefen.User.Login {
    /// <summary>
    /// 登入機制實做
    /// 提供 驗證碼、登入基地台(GT1)、斷線重連
    /// @date 2012-12-4
    /// </summary>
    public class LoginModel {

        // 事件
        public delegate void EventDelegate();
        public delegate void EventDelegate_AccessDenyReason(Bralefen.Types.AccessDenyReason reason);
        public delegate void EventDelegate_Gt1LoginTransceiverEventDesc(LanvaNix.Gt1LoginTransceiverEventDesc desc);
        public delegate void EventDelegate_STRING_STRING(string userName, string permitMessage);
        /// <summary>
        /// Carries no argument, so listeners read accessDeniedReason after it fires, and also
        /// lcEncodeData for the no-nickname case.
        /// </summary>
        public event EventDelegate OnAccessDeniedEvent;
        /// <summary>
        /// Raised either by the login transceiver's callback or by MainProcess itself on the
        /// direct-to-base path.
        /// </summary>
        public event EventDelegate_Gt1LoginTransceiverEventDesc OnFoundCentralStatusEvent;
        public delegate void EventVerifyDelegate(HsEncodePic hsEncodePic);
        public delegate void EventVerifyResultDelegate(HsEncodeResult hsEncodeResult);
        public event EventVerifyDelegate OnReceiveVerifyPictureEvent;
        public event EventVerifyResultDelegate OnReceiveVerifyResultEvent;
        /// <summary>
        /// Raised from OnConnectVerifyFailed when no connect attempt to the verify server succeeds.
        /// </summary>
        public event EventDelegate OnConnectFailedByVerifyEvent;
        /// <summary>
        /// Raised when the state machine enters CONNECT_FAILED or RESUME_FAILED, which includes the
        /// CONNECT_FAILED reached after a verify failure.
        /// </summary>
        public event EventDelegate OnConnectFailedByGt1LoginEvent;
        public event EventDelegate OnResumeFailed;
        public event EventDelegate_STRING_STRING OnAccountTransferedEvent;

        /**
         * 登入狀態機
         */
        internal enum LoginModelState {
            CONNECT_TO_VERIFY,                  // 連線到驗證(確認驗證碼)
            RECONNECT_TO_VERIFY_WHEN_TIMEOUT,   // 驗證連線(超時)
            RECONNECT_TO_VERIFY_WHEN_RECV_FAILED,// 驗證連線(接收失敗)
            WAITING_VERIFY_RECONNECT,           // 等待驗證重連
            VERIFY_PROCESS,                     // 驗證(確認驗證碼)

            CONNECT_TO_LOGIN,                   // 連線到登入
            LOGIN_PROCESS,                      // 登入進行中

            CONNECT_FAILED,                     // 失敗
            RESUME_FAILED,                      // 斷線重連失敗
        }

        /**
         * 登入失敗原因
         */
        private ConnectFailedReason m_connectFailedReason = ConnectFailedReason.LOGIN_FAILED;

        // 物件成員
        private Gt1LoginTransceiver m_loginTransceiver;
        /// <summary>
        /// Created once, by Init on the first RequestToVerifyCode, and reused afterward, so its
        /// event subscriptions are made only once.
        /// </summary>
        private VerifyTransceiver m_verifyTransceiver;

        /// <summary>
        /// When true, the CONNECT_TO_LOGIN step does not pump a login connection; it reports the
        /// stored endpoint as the central server and moves on to LOGIN_PROCESS.
        /// </summary>
        private bool m_bDirectlyConnectToBase;
        private ConnectParameters m_connectParams;

        /// <summary>
        /// Filled only by OnTransferFailedNoNickname with the description the login transceiver
        /// passed; read through lcEncodeData.
        /// </summary>
        private string m_lcEncode = string.Empty;
        private HsEncodeResult m_hsEncodeResult;
        private Bralefen.Types.AccessDenyReason m_accessDeniedReason;
        private HsEncodePic m_hsEncodePic;
        /// <summary>
        /// Compared with m_state.elapsed while waiting for a verify reconnect; exceeding it sends
        /// the machine back to the connect retries.
        /// </summary>
        private uint m_verifyConnectTimeout;
        /// <summary>
        /// Count of verify pictures still owed to the server; VERIFY_PROCESS zeroes it after
        /// sending, so each RequestToVerifyCode leads to at most one request.
        /// </summary>
        private uint m_verifyNum;

        // 目標遊戲
        private short m_resumeGameKind;
        /// <summary>
        /// Passed to every Gt1LoginTransceiver built here, while m_resumeGameKind is passed only by
        /// ConnectToLogin.
        /// </summary>
        private short m_gameKind;

        // 遊戲版本號
        private string m_gameVersion = string.Empty;

        // 網卡位址
        private string m_macAddress = string.Empty;

        // 登入狀態
        private FiniteState<LoginModelState> m_state;

        /**
         * 建構
         * @param lmd 登入模型描述
         */
        public LoginModel(LoginModelDesc lmd) {
            Tracer.WriteVerbose("LoginModel");
            // Only the settings this model uses are copied, so later changes to the LoginModelDesc
            // have no effect on it.
            m_gameKind = lmd.gameKind;
            m_resumeGameKind = lmd.resumeGameKind;
            m_verifyConnectTimeout = lmd.VerifyConnectTimeout;
            m_gameVersion = lmd.gameVersion;
            m_macAddress = lmd.macAddress;

            // With no login transceiver and the direct flag false, the CONNECT_TO_LOGIN branch
            // does nothing, so MainProcess idles until a request method is called.
            m_state = new FiniteState<LoginModelState>(LoginModelState.CONNECT_TO_LOGIN);
        }

        // 查詢是否無法登入
        public Bralefen.Types.AccessDenyReason accessDeniedReason { get { return m_accessDeniedReason; } }

        // 查詢連線失敗原因
        public ConnectFailedReason connectFailedReason { get { return m_connectFailedReason; } }

        // 查詢 HSCode 圖片封包
        public HsEncodePic hsEncodePic { get { return m_hsEncodePic; } }

        // 查詢登入參數
        public ConnectParameters userClientConnectParameters { get { return m_connectParams; } }

        // 查詢登入Encode
        public string lcEncodeData { get { return m_lcEncode; } }

        /**
         * 程序指定
         * @param connectParams 登入參數
         * @param verifyNum 請求的驗證碼張數
         */
        public void RequestToVerifyCode(ConnectParameters connectParams, uint verifyNum) {
            // 檢查帳號是否為空
            if (connectParams.userName == null || connectParams.userName.Length == 0) {
                // A null or empty user name fails at once: no parameters are stored, no
                // transceiver is created and the state is left unchanged.
                m_accessDeniedReason = Bralefen.Types.AccessDenyReason.USER_NAME_IS_EMPTY;
                if(null != OnAccessDeniedEvent) {
                    OnAccessDeniedEvent();
                }
                return;
            }

            m_connectParams = new ConnectParameters(connectParams);
            // The first request connects to a verify server; each request goes out once the link
            // is ready (VERIFY_PROCESS).
            if (null == m_verifyTransceiver) {
                Init();
            }
            // Set after Init, so a later call made while a transceiver already exists just queues
            // a new count and replaces any count not yet sent.
            m_verifyNum = verifyNum;
        }

        /**
         * 直接登入
         * @param connectParams 登入參數
         */
        public void DirectLogin(ConnectParameters connectParams) {
            // Clearing the flag keeps CONNECT_TO_LOGIN on the transceiver-driven branch, and a
            // default HsEncodeResult is passed because no verify step took place.
            m_bDirectlyConnectToBase = false;
            m_connectParams = new ConnectParameters(connectParams);
            ConnectToLogin(new HsEncodeResult(), false);
        }

        /**
         * 直接登入基地台
         * @param connectParams 登入參數
         */
        public void DirectLoginToBase(ConnectParameters connectParams) {
            // The flag makes the next tick in CONNECT_TO_LOGIN take its direct-to-base branch
            // instead of pumping a connection.
            m_bDirectlyConnectToBase = true;
            m_connectParams = new ConnectParameters(connectParams);

            HsEncodeResult hsEncodeResult = new HsEncodeResult();
            hsEncodeResult.type = 0xFE;  // fix
            hsEncodeResult.code = 0x0;  // fix

            // Built with the two-argument constructor, no model handlers are attached and Connect
            // is not called here; MainProcess pumps it only once LOGIN_PROCESS is reached.
            m_loginTransceiver = new Gt1LoginTransceiver(m_gameKind, m_connectParams.ipEndpoint);
            m_loginTransceiver.userClientType = m_connectParams.userClientKey.userClientType;
            m_loginTransceiver.gameVersion = m_gameVersion;
            m_loginTransceiver.macAddress = m_macAddress;
            m_hsEncodeResult = hsEncodeResult;
            m_state.Transit(LoginModelState.CONNECT_TO_LOGIN);
        }

        /**
         *  直接登入 使用檢查金鑰
         *  @param connectParams 登入參數
         */
        public void DirectLoginWithCheckKey(ConnectParameters connectParams) {
            m_bDirectlyConnectToBase = false;
            m_connectParams = new ConnectParameters(connectParams);
            // Same as DirectLogin except that ConnectToLogin sends the check key in place of the
            // password.
            ConnectToLogin(new HsEncodeResult(), true);
        }

        // 初始化登入處理器
        private void Init() {
            m_verifyTransceiver = new VerifyTransceiver();
            m_verifyTransceiver.OnReceiveHsEncodePicEvent += OnReceiveHsEncodePic;
            m_verifyTransceiver.OnReceiveHsEncodeResultEvent += OnReceiveHsEncodeResult;
            m_verifyTransceiver.OnAccessDeniedEvent += OnAccessDenied;
            // Entering CONNECT_TO_VERIFY makes the next MainProcess tick perform the connect
            // attempts.
            m_state.Transit(LoginModelState.CONNECT_TO_VERIFY);
        }

        /**
         * 進行中
         */
        public void MainProcess() {
            // Tick yields the current state, and each call does one step of that state's work,
            // pumping whichever transceiver is active.
            switch (m_state.Tick()) {
                #region 驗證連線
                case LoginModelState.CONNECT_TO_VERIFY:
                    // 驗證伺服器連線
                    if (m_state.entering) {
                        bool connected = false;
                        // Connect is retried back to back with no wait until an attempt succeeds
                        // or CanConnect reports no more attempts.
                        while (!connected && m_verifyTransceiver.CanConnect()) {
                            connected = m_verifyTransceiver.Connect();
                        }

                        // Breaking here skips the pump and the timeout and ready checks, and
                        // leaves CONNECT_FAILED to the default branch on a later tick.
                        if (!connected) {
                            OnConnectVerifyFailed();
                            break;
                        }
                        m_state.Transit(LoginModelState.VERIFY_PROCESS);
                    }
                    // Pumped on every tick in this state, including the entering tick right after
                    // a successful connect.
                    m_verifyTransceiver.MainProcess();

                    // Both checks run; when timeout and ready both hold in one tick, the transit
                    // to VERIFY_PROCESS is the later one.
                    if (m_verifyTransceiver.isConnectTimeout) {
                        m_state.Transit(LoginModelState.RECONNECT_TO_VERIFY_WHEN_TIMEOUT);
                    }
                    if (m_verifyTransceiver.isReady) {
                        m_state.Transit(LoginModelState.VERIFY_PROCESS);
                    }
                    break;
                #endregion

                #region 驗證中...
                case LoginModelState.VERIFY_PROCESS:
                    // 驗證中...
                    m_verifyTransceiver.MainProcess();
                    // The count is sent only once the link is ready and is then zeroed, so later
                    // ticks do not repeat the request until a new RequestToVerifyCode sets one.
                    if (0 != m_verifyNum && m_verifyTransceiver.isReady) {
                        m_verifyTransceiver.RequestToVerifyCode(m_connectParams.userName, m_verifyNum);
                        m_verifyNum = 0;
                    }
                    break;
                #endregion

                #region 驗證超時重連
                case LoginModelState.RECONNECT_TO_VERIFY_WHEN_TIMEOUT:
                    // 處理驗證連線超時
                    {
                        // This state has no entering guard, but every pass leaves it: to
                        // WAITING_VERIFY_RECONNECT on success, or to CONNECT_FAILED when all
                        // attempts fail.
                        bool connected = false;
                        while (!connected && m_verifyTransceiver.CanConnect()) {
                            connected = m_verifyTransceiver.Connect();
                        }

                        if (connected) {
                            m_state.Transit(LoginModelState.WAITING_VERIFY_RECONNECT);
                        } else {
                            OnConnectVerifyFailed();
                        }

                        m_verifyTransceiver.MainProcess();
                    }
                    break;
                #endregion

                #region 接收驗證失敗重連
                case LoginModelState.RECONNECT_TO_VERIFY_WHEN_RECV_FAILED:
                    // 處理重連
                    if (600 < m_state.elapsed) {
                        m_state.Transit(LoginModelState.WAITING_VERIFY_RECONNECT);
                        m_verifyTransceiver.Reconnect();
                    }
                    m_verifyTransceiver.MainProcess();
                    break;
                #endregion

                #region 等待重連
                case LoginModelState.WAITING_VERIFY_RECONNECT:
                    m_verifyTransceiver.MainProcess();

                    // Ready moves on to VERIFY_PROCESS; if elapsed exceeds m_verifyConnectTimeout
                    // (5000 by default) the connect retries run again, and when both hold in one
                    // tick the timeout transit comes last.
                    if (m_verifyTransceiver.isReady) {
                        m_state.Transit(LoginModelState.VERIFY_PROCESS);
                    }

                    if (m_verifyConnectTimeout < m_state.elapsed) {
                        m_state.Transit(LoginModelState.RECONNECT_TO_VERIFY_WHEN_TIMEOUT);
                    }
                    break;
                #endregion

                #region 連線到登入
                case LoginModelState.CONNECT_TO_LOGIN:
                    // m_loginTransceiver is null until a login request is made, so this branch
                    // does nothing on those ticks; after that it is pumped until it reports ready
                    // or closed.
                    if (!m_bDirectlyConnectToBase) {
                        if (null != m_loginTransceiver) {
                            m_loginTransceiver.MainProcess();
                        }

                        if (null != m_loginTransceiver && m_loginTransceiver.isReady) {
                            m_state.Transit(LoginModelState.LOGIN_PROCESS);
                        } else if (null != m_loginTransceiver && m_loginTransceiver.isClosed) {
                            m_state.Transit(LoginModelState.CONNECT_FAILED);
                        }
                    } else {
                        // The credentials from DirectLoginToBase are packed into an event
                        // description whose central-server address and port come from the same
                        // endpoint, with a fixed name.
                        var gt1LoginEventDesc = new Gt1LoginTransceiverEventDesc();
                        gt1LoginEventDesc.username = m_connectParams.userName;
                        gt1LoginEventDesc.password = m_connectParams.password;
                        gt1LoginEventDesc.checkKey = m_connectParams.checkKey;

                        CentralServerStatus centralStatus = new CentralServerStatus();
                        centralStatus.ip = m_connectParams.ipEndpoint.Address.ToString();
                        centralStatus.name = "GameTower2";
                        centralStatus.port = m_connectParams.ipEndpoint.Port;
                        gt1LoginEventDesc.centralStatus = centralStatus;
                        if (null != OnFoundCentralStatusEvent) {
                            OnFoundCentralStatusEvent(gt1LoginEventDesc);
                        }

                        // Leaving the state at once means this branch runs only once per
                        // direct-to-base request.
                        m_state.Transit(LoginModelState.LOGIN_PROCESS);
                    }
                    break;
                #endregion

                #region 登入中...
                case LoginModelState.LOGIN_PROCESS:
                    // No null check is needed, since this state is reached only after
                    // ConnectToLogin or DirectLoginToBase has assigned a transceiver.
                    m_loginTransceiver.MainProcess();
                    break;
                #endregion

                #region 失敗
                // The default also covers CONNECT_FAILED, so a verify connection failure, which
                // already raised OnConnectFailedByVerifyEvent, is followed by
                // OnConnectFailedByGt1LoginEvent.
                case LoginModelState.RESUME_FAILED:
                default:
                    // The failure is reported only while m_state.entering holds, not on every tick
                    // spent in this state.
                    if (m_state.entering) {
                        Tracer.WriteVerbose("登入失敗");
                        OnConnectLoginFailed();
                    }
                    break;
                #endregion
            }
        }

        // 接收到 HsEncodePic 事件
        private void OnReceiveHsEncodePic(HsEncodePic hsEncodePic) {
            // Kept so hsEncodePic can still return the picture after the event.
            m_hsEncodePic = hsEncodePic;

            if (null != OnReceiveVerifyPictureEvent) {
                OnReceiveVerifyPictureEvent(m_hsEncodePic);
            }
        }

        // 當驗證連線失敗時
        private void OnConnectVerifyFailed() {
            // The state and the reason are set before the event, so listeners that read
            // connectFailedReason see VERIFY_FAILED.
            m_state.Transit(LoginModelState.CONNECT_FAILED);
            m_connectFailedReason = ConnectFailedReason.VERIFY_FAILED;

            if (null != OnConnectFailedByVerifyEvent) {
                OnConnectFailedByVerifyEvent();
            }
        }

        /// <summary>
        /// 當伺服器拒絕連線時
        /// </summary>
        /// <param name="reason"></param>
        private void OnAccessDenied(Bralefen.Types.AccessDenyReason reason) {
            // Subscribed on both transceivers; the reason is stored first so listeners can read it
            // through accessDeniedReason.
            m_accessDeniedReason = reason;
            Tracer.WriteWarn("OnAccessDenied reason=" + reason);
            if (null != OnAccessDeniedEvent) {
                OnAccessDeniedEvent();
            }
        }

        /// <summary>
        /// On success the result goes to listeners first and is then used to open the login
        /// connection, which switches the state to CONNECT_TO_LOGIN.
        /// </summary>
        private void OnReceiveHsEncodeResult(bool isSucces, HsEncodeResult hsEncodeResult) {
            if (isSucces) {
                Tracer.WriteInfo("驗證碼正確");

                if (null != OnReceiveVerifyResultEvent) {
                    OnReceiveVerifyResultEvent(hsEncodeResult);
                }

                ConnectToLogin(hsEncodeResult, false);
            } else // 重連 + 重送
            {
                // m_verifyNum is already zero here, so after the reconnect no new picture is
                // requested until the caller calls RequestToVerifyCode again.
                m_state.Transit(LoginModelState.RECONNECT_TO_VERIFY_WHEN_RECV_FAILED);    // 送或接失敗的重連

                Tracer.WriteWarn("驗證碼失敗");
                m_accessDeniedReason = Bralefen.Types.AccessDenyReason.HS_CODE_REQUIRED;

                if (null != OnAccessDeniedEvent) {
                    OnAccessDeniedEvent();
                }
            }
        }

        // 當找到中央伺服器狀態時(GT1)
        private void OnFoundCentralStatusByGt1Login(Gt1LoginTransceiverEventDesc e) {
            Tracer.WriteVerbose("OnFoundCentralStatusByGt1Login Gt1LoginTransceiverEventDesc=" + e.permitMessage);

            if (null != OnFoundCentralStatusEvent) {
                OnFoundCentralStatusEvent(e);
            }
        }

        // 當 Gt1 登入連線失敗時
        private void OnConnectLoginFailed() {
            if (null != OnConnectFailedByGt1LoginEvent) {
                OnConnectFailedByGt1LoginEvent();
            }
        }

        // 處理各種訊息
        /// <summary>
        /// 處理一些例外錯誤
        /// </summary>
        /// <param name="desc"></param>
        private void OnTransferFailedNoNickname(string desc) {
            Tracer.WriteVerbose("OnTransferFailedNoNickname desc=" + desc);
            m_accessDeniedReason = Bralefen.Types.AccessDenyReason.NO_NICKNAME;
            // Stored before the event so a listener can read it through lcEncodeData.
            m_lcEncode = desc;
            if (null != OnAccessDeniedEvent) {
                OnAccessDeniedEvent();
            }
        }

        /// <summary>
        /// client auth fail
        /// </summary>
        /// <param name="desc"></param>
        private void OnTransferFailedVersionInvaild(string desc) {
            Tracer.WriteVerbose("OnTransferFailedVersionInvaild desc=" + desc);
            // Unlike the nickname case, the description is only traced and not stored.
            m_accessDeniedReason = Bralefen.Types.AccessDenyReason.INVALID_PROTOCOL_VERSION;
            if (null != OnAccessDeniedEvent) {
                OnAccessDeniedEvent();
            }
        }

        private void OnResumePlayFailure() {
            if (null != OnResumeFailed) {
                OnResumeFailed();
            }
        }

        /// <summary>
        /// Passes the transceiver's arguments through unchanged; the model keeps no state for
        /// transfers or resume failures.
        /// </summary>
        private void OnAccountTransfered(string userName, string permitMessage) {
            if (null != OnAccountTransferedEvent) {
                OnAccountTransferedEvent(userName, permitMessage);
            }
        }

        // 共用函式
        private void ConnectToLogin(HsEncodeResult hsEncodeResult, bool checkKeyUsed) {
            // Each call builds a new transceiver, so a later login request replaces the earlier
            // one. Subscriptions are made before Connect, so callbacks raised during Connect also
            // reach the model.
            m_loginTransceiver = new Gt1LoginTransceiver(m_gameKind, m_resumeGameKind, m_connectParams.ipEndpoint);
            m_loginTransceiver.OnFoundCentralStatus += OnFoundCentralStatusByGt1Login;
            m_loginTransceiver.OnAccountTransfered += OnAccountTransfered;
            m_loginTransceiver.OnAccessDeniedEvent += OnAccessDenied;
            m_loginTransceiver.OnTransferFailedNoNickname += OnTransferFailedNoNickname;
            m_loginTransceiver.OnTransferFailedVersionInvaild += OnTransferFailedVersionInvaild;
            m_loginTransceiver.OnResumePlayFailure += OnResumePlayFailure;

            m_loginTransceiver.userClientType = m_connectParams.userClientKey.userClientType;
            m_loginTransceiver.gameVersion = m_gameVersion;
            m_loginTransceiver.macAddress = m_macAddress;

            m_hsEncodeResult = hsEncodeResult;

            if (!checkKeyUsed) {
                // userDomain goes through Convert.ToByte, so a value that cannot convert to a byte
                // throws before any connect is made.
                m_loginTransceiver.Connect(m_connectParams.userName, m_connectParams.password, m_hsEncodeResult, Convert.ToByte(m_connectParams.userDomain));
            } else {
                m_loginTransceiver.ConnectWithCheckKey(m_connectParams.userName, m_connectParams.checkKey, m_hsEncodeResult, Convert.ToByte(m_connectParams.userDomain));
            }

            // Set after Connect, so the next MainProcess tick starts pumping the new transceiver
            // in the non-direct branch.
            m_state.Transit(LoginModelState.CONNECT_TO_LOGIN);
        }
    }

    /**
     *  登入模型描述
     */
    public class LoginModelDesc {
        /// <summary>
        /// 建構
        /// </summary>
        public LoginModelDesc() {
            // Defaults apply when the caller sets nothing: a count of one, a verify timeout of
            // 5000 measured against the state machine's elapsed value, and empty version and MAC
            // strings.
            verifyReconnectCount = 1; // 預設值為一次
            VerifyConnectTimeout = 5000;
            gameVersion = string.Empty;
            macAddress = string.Empty;
        }

        // 遊戲種類
        private short m_gameKind;
        public short gameKind {
            set { m_gameKind = value; }
            get {
                // Zero counts as unset: reading it logs an error but still returns 0, so
                // construction of LoginModel goes on.
                if (0 == m_gameKind) {
                    Solrotix.Tracer.WriteError("LoginModelDesc : game kind is not set");
                }
                return m_gameKind;
            }
        }

        /// <summary>
        /// 查詢遊戲是否為連續遊戲
        /// </summary>
        public short resumeGameKind { get; set; }

        /// <summary>
        /// 查詢 驗證碼重複次數
        /// </summary>
        public UInt32 verifyReconnectCount { get; set; }

        /// <summary>
        /// 查詢 連線逾時
        /// </summary>
        public UInt32 VerifyConnectTimeout { get; set; }

        /// <summary>
        /// 查詢 遊戲版號
        /// </summary>
        public string gameVersion { get; set; }

        /// <summary>
        /// 查詢 MAC位址
        /// </summary>
        public string macAddress { get; set; }
    }
}
