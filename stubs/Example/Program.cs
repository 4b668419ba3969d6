// Example beside the stand-in game servers: a game's login. Start the stand-in first
// (dotnet run --project stubs/StandIn), then
//
//   dotnet run --project stubs/Example -- [USER PASSWORD]
//
// It loads WebConfig from iplist.xml (the stand-in's ports), logs in with LoginModel.DirectLogin,
// hands the central status to a user client and prints the user's nickname and money.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using Bralefen;
using Bralefen.Serialization;
using Bralefen.Types;
using Bralefen.User;
using Bralefen.User.Login;

namespace Example
{
    public static class Program
    {
        private class Callbacks : IUserClientCallbacks
        {
            public void OnFoundThemes(string gameName, List<ThemeInfo> themes) { }
            public void OnQueryCareerStats(CareerStats careerStats) { }
            public void OnLaunchWebPage(WebPageKind kind, string url) { Console.WriteLine(url); }
        }

        public static int Main(string[] args)
        {
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
            var iplist = new XmlDocument();
            iplist.Load(Path.Combine(AppContext.BaseDirectory, "iplist.xml"));
            WebConfig.instance.defaultXmlFile = iplist;
            WebConfig.instance.LoadFile(WebEnvironmentProductionType.TESTING);
            DateTime deadline = DateTime.UtcNow.AddSeconds(15);
            while (!WebConfig.instance.loaded && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
            }

            IUserClient client = null;
            bool failed = false;
            var login = new LoginModel(new LoginModelDesc { gameKind = 1 });
            login.OnAccessDeniedEvent += () => failed = true;
            login.OnConnectFailedByGt1LoginEvent += () => failed = true;
            login.OnFoundCentralStatusEvent += desc =>
            {
                client = UserClientFactory.CreateUserClient(new Callbacks());
                client.Connect(new ConnectParameters
                {
                    userName = desc.username,
                    password = desc.password,
                    checkKey = desc.checkKey,
                    ipEndpoint = new IPEndPoint(IPAddress.Parse(desc.centralStatus.ip), desc.centralStatus.port),
                });
            };
            login.DirectLogin(new ConnectParameters
            {
                userName = args.Length > 1 ? args[0] : "alice",
                password = args.Length > 1 ? args[1] : "alicepw",
                ipEndpoint = WebConfig.instance.loginIpEndpoint,
            });

            while (!failed && DateTime.UtcNow < deadline.AddSeconds(10))
            {
                login.MainProcess();
                if (client != null)
                {
                    client.MainProcess();
                    if (client.IsConnected() && client.nickname.Length > 0)
                    {
                        Console.WriteLine("{0} has {1}", client.nickname, client.money);
                        client.Disconnect();
                        return 0;
                    }
                    failed = client.IsDisconnected();
                }
                Thread.Sleep(5);
            }
            Console.WriteLine("login failed: {0} {1}", login.accessDeniedReason, client == null ? "" : client.disconnectReason + " " + client.accessDenyReason);
            return 1;
        }
    }
}
