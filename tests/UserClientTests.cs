/*
 * Drives IUserClient instances against the StandIn Host through UserClientSupport: each test
 * connects or fails to connect, then runs MainProcess through Poll until a state or callback shows
 * up. Covers transfer through the login server, check-key denial, refused connections, unknown
 * games, direct base connections, user data, service command routing and the exception handler,
 * base queries, web-page launching and disconnecting. The expected values are those the host's
 * copied data files give for each account.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Types;
using Bralefen.User;
using Xunit;
using static Bralefen.Tests.UserClientSupport;

namespace Bralefen.Tests
{
    public class UserClientTests
    {
        /// <summary>The stand-in INVENTORY service's request for the name of vitem 26.</summary>
        private static Command VitemRequest()
        {
            // The INVENTORY service answers a VITEM_ATTRIBUTE request with a VITEM_ATTRIBUTE
            // reply, which the tests use to watch routing.
            var request = new Command((byte)InventoryUserToServiceCommandType.VITEM_ATTRIBUTE);
            request.WriteVector(new List<uint> { 26 });
            return request;
        }

        [Fact]
        public void ConnectsThroughTransferWithCheckKey()
        {
            IUserClient client = UserClientFactory.CreateUserClient(new Callbacks());
            client.Connect(Parameters("alice", "", 7001));
            // Right after Connect, before any MainProcess call, the client already reports
            // connecting and active.
            Assert.True(client.IsConnecting() && client.IsActive());
            Assert.True(Poll(client, client.IsConnected));
            // After the transfer, connectParameters now holds the base server's endpoint, not the
            // login server's.
            Assert.Equal(host.baseServer.port, client.connectParameters.ipEndpoint.Port);
            client.Disconnect();
        }

        [Fact]
        public void WrongCheckKeyIsDeniedAndNoServerFailsToConnect()
        {
            IUserClient client = UserClientFactory.CreateUserClient(new Callbacks());
            // The account with check key 7999 is refused as UNKNOWN_USER.
            client.Connect(Parameters("alice", "", 7999));
            Assert.True(Poll(client, client.IsDisconnected));
            Assert.Equal(AccessDenyReason.UNKNOWN_USER, client.accessDenyReason);
            Assert.Equal(UserDisconnectReason.ACCESS_DENIED, client.disconnectReason);

            // Binding port 0 gets a free port; stopping the listener leaves nothing listening
            // there, so the connect fails.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ConnectParameters parameters = Parameters("alice", "alicepw");
            parameters.ipEndpoint = (IPEndPoint)listener.LocalEndpoint;
            listener.Stop();
            // The same client is reused; accessDenyReason goes back to UNDEF instead of keeping
            // the earlier denial.
            client.Connect(parameters);
            Assert.True(Poll(client, client.IsDisconnected));
            Assert.Equal(AccessDenyReason.UNDEF, client.accessDenyReason);
            Assert.Equal(UserDisconnectReason.CONNECT_FAILED, client.disconnectReason);
        }

        [Fact]
        public void TransferToUnknownGameIsRejected()
        {
            IUserClient client = UserClientFactory.CreateUserClient(new Callbacks());
            // With a game name the host does not know, the login server's transfer is rejected.
            client.SetGameNameAndID("nosuchgame", 1);
            client.Connect(Parameters("bob", "bobpw"));
            Assert.True(Poll(client, client.IsDisconnected));
            Assert.Equal(UserDisconnectReason.TRANSFER_REJECTED, client.disconnectReason);
        }

        [Fact]
        public void ConnectsDirectlyToBase()
        {
            IUserClient client = UserClientFactory.CreateUserClient(new Callbacks());
            client.DirectlyConnectToBase = true;
            // Both DirectlyConnectToBase and the direct parameters aim the client at the base
            // port.
            client.Connect(Parameters("bob", "", 7002, true));
            Assert.True(Poll(client, client.IsConnected));
            client.Disconnect();
        }

        [Fact]
        public void UserDataMatchesTheAccount()
        {
            IUserClient client = Connect("alice", "alicepw");
            Assert.Equal("alice", client.userName);
            Assert.Equal("Alice", client.nickname);
            Assert.Equal(1001u, client.accountId.id);
            Assert.Equal(500, client.money);
            Assert.Equal(3, client.userStatus.vipLevel);
            Assert.Equal(WebDomainType.GAMETOWER, client.comeFromDomain);
            Assert.True(client.IsServiceEnabled(ServiceType.INVENTORY));
            // MAX is not a real service, so it is never enabled.
            Assert.False(client.IsServiceEnabled(ServiceType.MAX));
            Assert.Equal(4u, client.GetNetworkQuality());
            client.Disconnect();
        }

        [Fact]
        public void ServiceAnswerReachesItsHandler()
        {
            IUserClient client = Connect("bob", "bobpw");
            Command received = null;
            IServiceClientForUser service = client.CreateServiceClient(ServiceType.INVENTORY, command => received = command);
            service.SendCommand(VitemRequest());
            Assert.True(Poll(client, () => received != null));
            Assert.Equal((byte)InventoryServiceToUserCommandType.VITEM_ATTRIBUTE, received.type);
            client.Disconnect();
        }

        [Fact]
        public void EveryClientOfTheServiceGetsItAndAThrowReachesTheExceptionHandler()
        {
            IUserClient client = Connect("bob", "bobpw");
            Exception caught = null;
            client.SetExceptionHandler(e => caught = e);
            int seen = 0;
            CommandHandler removed = command => seen += 100;
            // If removing the handler failed, seen would reach 100 or more and the counts below
            // would not match.
            client.CreateServiceClient(ServiceType.INVENTORY, removed).RemoveCommandHandler(removed);
            client.CreateServiceClient(ServiceType.INVENTORY, command => throw new InvalidOperationException());
            client.CreateServiceClient(ServiceType.FINANCE, command => throw new Exception("other service"));
            client.CreateServiceClient(ServiceType.INVENTORY, command => seen++);
            ((Bralefen.User.Detail.UserClient)client).SendCommandToService(ServiceType.INVENTORY, VitemRequest());
            // The counting handler is added after the throwing one, so seen == 1 shows the later
            // handlers still ran after the throw, and the throw went to the exception handler.
            Assert.True(Poll(client, () => seen == 1));
            Assert.IsType<InvalidOperationException>(caught);
            ((Bralefen.User.Detail.UserClient)client).SendPassCommandToService(ServiceType.INVENTORY, VitemRequest());
            Assert.True(Poll(client, () => seen == 2));
            Assert.True(client.IsConnected());
            client.DestroyAllServiceClient();
            client.Disconnect();
        }

        [Fact]
        public void BaseAnswersThemesCareerStatsAndDailyRefill()
        {
            var callbacks = new Callbacks();
            IUserClient client = Connect("alice", "alicepw", callbacks);
            client.FindThemes("poker");
            client.QueryCareerStats("poker");
            Assert.True(Poll(client, () => callbacks.themes != null && callbacks.careerStats != null));
            Assert.Equal("Poker Hall", Assert.Single(callbacks.themes).themeTitle);
            Assert.Equal(200u, callbacks.themes[0].maxPlayers);
            // The career stats bytes are read as UTF-8 text.
            Assert.Equal("wins=7;losses=2", System.Text.Encoding.UTF8.GetString(callbacks.careerStats.data.ToArray()));
            var refill = new DailyRefillResult();
            Assert.True(client.TakeDailyRefillResult(ref refill));
            Assert.Equal(200, refill.refilledAmount);
            // The refill result can be taken only once; a second call returns false.
            Assert.False(client.TakeDailyRefillResult(ref refill));
            client.Disconnect();
        }

        [Fact]
        public void LaunchWebPageHandsTheUrlToTheGame()
        {
            // Reading host starts the fixture, which loads WebConfig; no connection is needed for
            // LaunchWebPage.
            Assert.NotNull(host); // the stand-in's start loads WebConfig
            var callbacks = new Callbacks();
            UserClientFactory.CreateUserClient(callbacks).LaunchWebPage(WebPageKind.MEMBER_CENTER, 5);
            Assert.Equal("http://www." + WebConfig.instance.domainName + "/member_center?flag=5", callbacks.url);
        }

        [Fact]
        public void DisconnectEndsTheSession()
        {
            IUserClient client = Connect("bob", "bobpw");
            client.Disconnect();
            // Disconnect only starts the shutdown; the client reaches disconnected through
            // MainProcess.
            Assert.True(client.IsDisconnecting());
            Assert.True(Poll(client, client.IsDisconnected));
            Assert.Equal(UserDisconnectReason.DISCONNECTED_BY_USER, client.disconnectReason);
            // A disconnected client can connect again with new parameters.
            client.Connect(Parameters("bob", "bobpw"));
            Assert.True(Poll(client, client.IsConnected));
            client.Disconnect();
        }
    }
}
