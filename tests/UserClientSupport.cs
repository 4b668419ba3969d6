using System;
using System.Collections.Generic;
using System.Net;
using Bralefen.Types;
using Bralefen.User;
using StandIn;

namespace Bralefen.Tests
{
    /// <summary>
    /// User clients connected to the test process's stand-in as a game connects them.
    /// </summary>
    public static class UserClientSupport
    {
        /// <summary>The stand-in of StandInFixture (started once per test process, WebConfig loaded).</summary>
        public static Host host { get { return StandInFixture.host; } }

        /// <summary>Parameters for the account, aimed at the login server (or the base, if direct).</summary>
        public static ConnectParameters Parameters(string userName, string password, uint checkKey = 0, bool direct = false)
        {
            return new ConnectParameters
            {
                userName = userName,
                password = password,
                checkKey = checkKey,
                ipEndpoint = new IPEndPoint(IPAddress.Loopback, host.FindServer(direct ? "base" : "login").port),
            };
        }

        /// <summary>A user client of the account, connected through the login server's transfer, once
        /// the base has sent the user's data (the profile comes last).</summary>
        public static IUserClient Connect(string userName, string password, IUserClientCallbacks callbacks = null)
        {
            IUserClient client = UserClientFactory.CreateUserClient(callbacks ?? new Callbacks());
            client.Connect(Parameters(userName, password));
            Poll(client, () => client.IsConnected() && client.nickname.Length > 0);
            return client;
        }

        /// <summary>Runs MainProcess until done says so (true) or 5 s pass (false).</summary>
        public static bool Poll(IUserClient client, Func<bool> done)
        {
            return StandInFixture.Poll(done, client.MainProcess);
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
