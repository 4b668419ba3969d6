using Bralefen.Common;
using Bralefen.Serialization;
using LanvaNix.Protocols;
using Xunit;

namespace Bralefen.Tests
{
    public class SerializationTests
    {
        public SerializationTests()
        {
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
        }

        [Fact]
        public void LoginPermissionDataRoundTripsThroughCommand()
        {
            var data = new LoginPermissionData { version = 17, userName = "player1", password = "pw", idx = 3, checkkey = 77, clientId = 9, permission = 1 };
            var command = new Command(1);
            command.WriteObject(data);
            command.ResetContentPosition();
            var back = command.ReadObject<LoginPermissionData>();
            Assert.Equal(50, command.contentLength);
            Assert.Equal("player1", back.userName);
            Assert.Equal(77u, back.checkkey);
            Assert.Equal(9, back.clientId);
        }
    }
}
