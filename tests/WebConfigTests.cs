using System.Collections.Generic;
using System.Net;
using Bralefen.User;
using Xunit;

namespace Bralefen.Tests
{
    public class WebConfigTests
    {
        [Fact]
        public void LoadsIplistOfTheStandInAndBuildsUrls()
        {
            StandInFixture.host.ToString();
            WebConfig config = WebConfig.instance;
            Assert.Equal(WebConfigDownloadStatus.LOADED_BY_DEFAULT, config.status);
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, StandInFixture.Port("base")), config.webServiceIpEndpoint);
            Assert.Equal("http://www.testportal.example/a/b?x=1&y=2",
                config.BuildTorvaRenUrl("a/b", null, new Dictionary<string, string> { { "x", "1" }, { "y", "2" } }));
            Assert.Equal("https://ex.testportal.example/common/al.aspx?lc=L&re=p",
                config.BuildTorvaRenUrlWithLc("p", "L", WebConfig.SUBDOMAIN_EX, null));
        }
    }
}
