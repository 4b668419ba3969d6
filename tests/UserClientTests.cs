using Bralefen.Common;
using Bralefen.Types;
using Bralefen.User;
using StandIn;
using Xunit;
using static Bralefen.Tests.UserClientSupport;

namespace Bralefen.Tests
{
    public class UserClientTests
    {
        [Fact]
        public void ConnectsThroughTransferWithCheckKey()
        {
            IUserClient client = UserClientFactory.CreateUserClient(new Callbacks());
            client.Connect(Parameters("alice", "", 7001));
            Assert.True(client.IsConnecting());
            Assert.True(Poll(client, client.IsConnected));
            Assert.Equal(host.baseServer.port, client.connectParameters.ipEndpoint.Port);
            client.Disconnect();
        }
    }
}
