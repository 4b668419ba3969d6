/*
 * Tests the login model, the verify and login transceivers, and the transmitter against the host's
 * verify and login servers. Each test gets a model for game kind 1 whose central status and access
 * denied events fill m_found and m_denied. Poll runs the model's MainProcess until a condition
 * holds. Cp builds GAMETOWER connect parameters aimed at the configured login endpoint, which some
 * tests redirect.
 */
using System.Net;
using System.Net.Sockets;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Login;
using LanvaNix;
using LanvaNix.Network;
using LanvaNix.Protocols;
using StandIn;
using Xunit;

namespace Bralefen.Tests
{
    public class LoginModelTests
    {
        private readonly LoginModel m_model;
        private Gt1LoginTransceiverEventDesc m_found;
        private bool m_denied;

        public LoginModelTests()
        {
            // The result is discarded; the call only evaluates StandInFixture.host before any
            // model is built.
            StandInFixture.host.ToString();
            m_model = NewModel(0);
        }

        private LoginModel NewModel(short resumeGameKind)
        {
            // resumeGameKind is 0 for the shared model; the resume test builds one with 9.
            var model = new LoginModel(new LoginModelDesc { gameKind = 1, resumeGameKind = resumeGameKind });
            model.OnFoundCentralStatusEvent += desc => m_found = desc;
            model.OnAccessDeniedEvent += () => m_denied = true;
            return model;
        }

        private static ConnectParameters Cp(string userName, string password, uint checkKey = 0)
        {
            return new ConnectParameters { userName = userName, password = password, checkKey = checkKey, userDomain = WebDomainType.GAMETOWER, ipEndpoint = WebConfig.instance.loginIpEndpoint };
        }

        private bool Poll(System.Func<bool> done)
        {
            return StandInFixture.Poll(done, m_model.MainProcess);
        }

        [Fact]
        public void CaptchaPicturesThenRightCodeLeadToTheCentralStatus()
        {
            HsEncodePic pic = null;
            HsEncodeResult result = null;
            m_model.OnReceiveVerifyPictureEvent += p => pic = p;
            m_model.OnReceiveVerifyResultEvent += r => result = r;
            // A code of 4 gets pictures back instead of a login, and the model keeps the same
            // object as hsEncodePic.
            m_model.RequestToVerifyCode(Cp("alice", "alicepw"), 4);
            Assert.True(Poll(() => pic != null));
            Assert.Same(pic, m_model.hsEncodePic);
            Assert.Equal((byte)'4', pic.pictures[0].pixels[0]);
            // The right code, 4321, is reported in the verify result, and the login goes on to the
            // central status for alice.
            m_model.RequestToVerifyCode(Cp("alice", "alicepw"), 4321);
            Assert.True(Poll(() => m_found != null));
            Assert.Equal(4321u, result.code);
            Assert.Equal("alice", m_found.username);
        }

        [Fact]
        public void CaptchaWrongCodeOrEmptyUserIsDenied()
        {
            // An empty user name is refused at once, before any poll.
            m_model.RequestToVerifyCode(Cp("", "x"), 4);
            Assert.Equal(AccessDenyReason.USER_NAME_IS_EMPTY, m_model.accessDeniedReason);
            // One more frame, and no connect parameters are stored for the refused request.
            m_model.MainProcess();
            Assert.Null(m_model.userClientConnectParameters);
            // A wrong code, 99, ends as HS_CODE_REQUIRED.
            m_model.RequestToVerifyCode(Cp("bob", "bobpw"), 99);
            Assert.True(Poll(() => m_model.accessDeniedReason == AccessDenyReason.HS_CODE_REQUIRED));
        }

        [Fact]
        public void NoVerifyServerFailsTheCaptcha()
        {
            // Both verify servers are stopped so no fallback remains.
            Server[] servers = { StandInFixture.host.FindServer("verify"), StandInFixture.host.FindServer("verify2") };
            bool failed = false;
            m_model.OnConnectFailedByVerifyEvent += () => failed = true;
            try
            {
                foreach (Server server in servers)
                {
                    server.Stop();
                }
                m_model.RequestToVerifyCode(Cp("alice", "alicepw"), 4);
                Assert.True(Poll(() => failed));
                Assert.Equal(ConnectFailedReason.VERIFY_FAILED, m_model.connectFailedReason);
            }
            finally
            {
                // Restarted on their old ports in finally, so later tests still reach them even if
                // an assertion here fails.
                foreach (Server server in servers)
                {
                    server.Start(server.port);
                }
            }
        }

        [Fact]
        public void VerifyTransceiverKeepsThePictures()
        {
            // Used without a login model: connect, wait until ready, then ask for pictures for bob
            // with code 4.
            var verify = new VerifyTransceiver();
            Assert.True(verify.Connect());
            Assert.True(StandInFixture.Poll(() => verify.isReady, verify.MainProcess));
            verify.RequestToVerifyCode("bob", 4);
            Assert.True(StandInFixture.Poll(() => verify.hsEncodePic != null, verify.MainProcess));
            Assert.Equal((byte)'1', verify.hsEncodePic.pictures[0].pixels[0]);
        }

        /// <summary>
        /// A server hang-up reconnects a reconnectable transmitter and closes any other; closing
        /// a closed transmitter does nothing.
        /// </summary>
        [Fact]
        public void TransmitterReconnectsOrClosesWhenTheServerHangsUp()
        {
            Server server = StandInFixture.host.FindServer("verify");
            // Reconnectable at first. The user name marks its connection so hangUp can find it
            // among the server's connections.
            var transmitter = new Transmitter { isReconnectable = true, userName = "hangup" };
            int readies = 0;
            transmitter.OnReadyEvent += () => ++readies;
            transmitter.SetRemoteAddress(new IPEndPoint(IPAddress.Loopback, server.port));
            // Encrypted link with minor version 1, bufferSize 30 and a 10000 ms timeout.
            transmitter.Connect(new TransmitterConnectParameters { isEncrypt = true, minorVersion = 1, bufferSize = 30, timeoutms = 10000 });
            System.Action hangUp = () =>
            {
                lock (StandInFixture.host.sync)
                {
                    // Closes the open connection logged in as hangup, under host.sync because the
                    // host's connection list is read.
                    server.connections.Find(c => c.isOpen && c.login != null && c.login.userName == "hangup").Close();
                }
            };
            // Ready once on connect; after the hang-up, the reconnect raises ready a second time.
            Assert.True(StandInFixture.Poll(() => readies == 1, transmitter.MainProcess));
            hangUp();
            Assert.True(StandInFixture.Poll(() => readies == 2, transmitter.MainProcess));
            transmitter.isReconnectable = false;
            hangUp();
            Assert.True(StandInFixture.Poll(() => transmitter.isClosed, transmitter.MainProcess));
            transmitter.Close();
        }

        [Fact]
        public void DirectLoginsFindTheCentralServer()
        {
            m_model.DirectLogin(Cp("alice", "alicepw"));
            Assert.True(Poll(() => m_found != null));
            Assert.Equal(LegacyLoginServer.CENTRAL_NAME, m_found.centralStatus.name);
            Assert.Equal("127.0.0.1", m_found.centralStatus.ip);
            Assert.Equal(StandInFixture.Port("login"), m_found.centralStatus.port);
            Assert.Equal("alicepw", m_found.password);
            Assert.Equal(7001u, m_found.checkKey);
            m_found = null;
            // With a check key the password may be empty; the key 7002 comes back in the status.
            m_model.DirectLoginWithCheckKey(Cp("bob", "", 7002));
            Assert.True(Poll(() => m_found != null));
            Assert.Equal("bob", m_found.username);
            Assert.Equal(7002u, m_found.checkKey);
        }

        [Fact]
        public void DirectLoginToBaseBuildsTheStatusFromItsEndpointAndALaterLoginConnects()
        {
            var cp = Cp("alice", "alicepw");
            cp.ipEndpoint = new IPEndPoint(IPAddress.Loopback, 4567);
            // The status port comes from the given endpoint, 4567.
            m_model.DirectLoginToBase(cp);
            Assert.True(Poll(() => m_found != null));
            Assert.Equal(4567, m_found.centralStatus.port);
            m_found = null;
            // A later login reports the login server's port again, so the base endpoint is not
            // kept.
            m_model.DirectLoginWithCheckKey(Cp("bob", "", 7002));
            Assert.True(Poll(() => m_found != null));
            Assert.Equal(StandInFixture.Port("login"), m_found.centralStatus.port);
        }

        [Theory]
        [InlineData("alice", "wrong", AccessDenyReason.UNKNOWN_USER)]
        [InlineData("carol", "carolpw", AccessDenyReason.NO_NICKNAME)]
        public void LegacyLoginDenies(string userName, string password, AccessDenyReason reason)
        {
            m_model.DirectLogin(Cp(userName, password));
            Assert.True(Poll(() => m_denied));
            Assert.Equal(reason, m_model.accessDeniedReason);
            // Only the NO_NICKNAME denial carries lcEncodeData; a wrong password leaves it empty.
            Assert.Equal(reason == AccessDenyReason.NO_NICKNAME ? "lc1003" : string.Empty, m_model.lcEncodeData);
        }

        [Fact]
        public void AccountDueForTransferIsReported()
        {
            string message = null;
            // The event passes the user name and the transfer text, joined here for one assertion.
            m_model.OnAccountTransferedEvent += (user, text) => message = user + ": " + text;
            m_model.DirectLogin(Cp("dave", "davepw"));
            Assert.True(Poll(() => message != null));
            Assert.Equal("dave: moved to region 2", message);
        }

        [Fact]
        public void NoServerListeningFailsTheLogin()
        {
            // Port 0 gets a free port. Stopping the listener leaves nothing listening there, so
            // the login's connect fails.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var cp = Cp("alice", "alicepw");
            cp.ipEndpoint = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();
            bool failed = false;
            m_model.OnConnectFailedByGt1LoginEvent += () => failed = true;
            m_model.DirectLogin(cp);
            Assert.True(Poll(() => failed));
        }

        [Fact]
        public void ResumeFailureReachesTheGame()
        {
            bool failed = false;
            // resumeGameKind 9; for erin the resume is reported as failed.
            LoginModel model = NewModel(9);
            model.OnResumeFailed += () => failed = true;
            model.DirectLogin(Cp("erin", "erinpw"));
            Assert.True(StandInFixture.Poll(() => failed, model.MainProcess));

            // The login transceiver used on its own, with game kinds 1 and 9, receives the title
            // of the game to resume.
            var login = new Gt1LoginTransceiver(1, 9);
            login.Connect("erin", "erinpw", new HsEncodeResult(), 1);
            Assert.True(StandInFixture.Poll(() => login.resumeGameTitle.Length > 0, login.MainProcess));
            Assert.Equal("Mahjong 16", login.resumeGameTitle);
        }
    }
}
