/*
 * Checks that WebConfig refuses to build URLs before it is loaded and, once loaded, exposes
 * endpoints and builds URLs as expected. A module initializer makes one builder call before any
 * test can trigger loading and stores the outcome for a later assertion. The other test reads the
 * loaded endpoints and compares built URLs with fixed strings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using Bralefen.User;
using Xunit;

namespace Bralefen.Tests
{
    public class WebConfigTests
    {
        /// <summary>
        /// Holds whatever the pre-load builder call threw, or null if it did not throw.
        /// </summary>
        private static Exception s_builtBeforeLoad;

        /// <summary>WebConfig loads once per process: this runs before any test code can load it.</summary>
        [ModuleInitializer]
        internal static void BuildBeforeAnyLoad()
        {
            // Record.Exception catches the exception instead of letting module initialization
            // fail.
            s_builtBeforeLoad = Record.Exception(() => WebConfig.instance.BuildTorvaRenUrl("a", null, null));
        }

        [Fact]
        public void LoadsIplistOfTheStandInAndBuildsUrls()
        {
            // Accesses StandInFixture.host before WebConfig.instance is read, so any
            // initialization that access triggers runs first.
            StandInFixture.host.ToString();
            WebConfig config = WebConfig.instance;
            Assert.Equal(WebConfigDownloadStatus.LOADED_BY_DEFAULT, config.status);
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, StandInFixture.Port("legacyLogin")), config.loginIpEndpoint);
            Assert.Equal(StandInFixture.Port("verify2"), config.secondVerifyIpEndpoint.Port);
            Assert.Equal(IPAddress.Parse("127.0.0.9"), config.iOSTestLoginIP);
            Assert.Equal(StandInFixture.Port("base"), config.webServiceIpEndpoint.Port);
            // Query pairs appear in dictionary order, joined by '&' after a '?'.
            Assert.Equal("http://www.testportal.example/a/b?x=1&y=2",
                config.BuildTorvaRenUrl("a/b", null, new Dictionary<string, string> { { "x", "1" }, { "y", "2" } }));
            Assert.Equal("https://ex.testportal.example/common/al.aspx?lc=L&re=p",
                config.BuildTorvaRenUrlWithLc("p", "L", WebConfig.SUBDOMAIN_EX, null));
            Assert.EndsWith("t_poker/?a=1", config.BuildFacebookAppUrl("poker", new Dictionary<string, string> { { "a", "1" } }));
        }

        [Fact]
        public void BuilderBeforeLoadingThrows()
        {
            // If nothing was thrown, reading Message on null throws NullReferenceException and
            // fails the test.
            Assert.Contains("Please load config file", s_builtBeforeLoad.Message);
        }
    }
}
