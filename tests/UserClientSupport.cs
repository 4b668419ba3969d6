using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User;
using StandIn;

namespace Bralefen.Tests
{
    /// <summary>
    /// A stand-in started once per test process on free loopback ports, and user clients connected
    /// to it as a game connects them.
    /// </summary>
    public static class UserClientSupport
    {
        private static readonly Lazy<Host> s_host = new Lazy<Host>(() =>
        {
            var host = new Host(Path.Combine(AppContext.BaseDirectory, "data"));
            host.Start(null);
            return host;
        });

        public static Host host { get { return s_host.Value; } }

        /// <summary>Parameters for the account, aimed at the login server (or the base, if direct).</summary>
        public static ConnectParameters Parameters(string userName, string password, uint checkKey = 0, bool direct = false)
        {
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
            return new ConnectParameters
            {
                userName = userName,
                password = password,
                checkKey = checkKey,
                ipEndpoint = new IPEndPoint(IPAddress.Loopback, host.FindServer(direct ? "base" : "login").port),
            };
        }

        /// <summary>A user client of the account, connected through the login server's transfer.</summary>
        public static IUserClient Connect(string userName, string password, IUserClientCallbacks callbacks = null)
        {
            IUserClient client = UserClientFactory.CreateUserClient(callbacks ?? new Callbacks());
            client.Connect(Parameters(userName, password));
            Poll(client, client.IsConnected);
            return client;
        }

        /// <summary>Runs MainProcess until done says so (true) or 5 s pass (false).</summary>
        public static bool Poll(IUserClient client, Func<bool> done)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (!done())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                client.MainProcess();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Loads WebConfig from an iplist naming the stand-in (the testing host fails at once,
        /// so the default xml is used).</summary>
        public static void LoadWebConfig()
        {
            lock (s_host)
            {
                if (WebConfigDownloadStatus.FIRST_LOAD == WebConfig.instance.status)
                {
                    var xml = new XmlDocument();
                    xml.LoadXml("<NormeVel><testing><Login>" + Endpoint("legacyLogin") + "</Login><Verify>" + Endpoint("verify") + "</Verify><Verify2>"
                        + Endpoint("verify2") + "</Verify2><WebService>" + Endpoint("base") + "</WebService></testing></NormeVel>");
                    WebConfig.instance.defaultXmlFile = xml;
                    WebConfig.instance.LoadFile(WebEnvironmentProductionType.TESTING);
                }
            }
            DateTime deadline = DateTime.UtcNow.AddSeconds(8);
            while (!WebConfig.instance.loaded && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
            }
        }

        private static string Endpoint(string server)
        {
            return "<IP>127.0.0.1</IP><Port>" + (host.FindServer(server) ?? host.baseServer).port + "</Port>";
        }

        /// <summary>Records what the user client hands to the game.</summary>
        public class Callbacks : IUserClientCallbacks
        {
            public List<ThemeInfo> themes;
            public CareerStats careerStats;
            public string url;

            public void OnFoundThemes(string gameName, List<ThemeInfo> themes) { this.themes = themes; }
            public void OnQueryCareerStats(CareerStats careerStats) { this.careerStats = careerStats; }
            public void OnLaunchWebPage(WebPageKind kind, string url) { this.url = url; }
        }
    }
}
