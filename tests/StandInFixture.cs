/*
 * Starts one StandIn Host for the whole test process the first time any test reads host, and
 * points WebConfig at its servers. Start copies the data files into a fresh temp folder that is
 * deleted at process exit, starts the host, and builds a TESTING config whose Login, Verify,
 * Verify2 and WebService ports come from the host's servers by name. It then waits up to 15
 * seconds for WebConfig to report loaded. Poll is the shared loop that other test helpers use to
 * drive a client until a condition holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using Bralefen.Serialization;
using Bralefen.User;
using StandIn;

namespace Bralefen.Tests
{
    /// <summary>
    /// One stand-in Host per test process, started on free loopback ports from a temp copy of
    /// stubs/StandIn/data, with WebConfig loaded (TESTING) from an iplist naming its ports.
    /// </summary>
    public static class StandInFixture
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so Start runs only once even when test classes run
        /// in parallel.
        /// </summary>
        private static readonly Lazy<Host> s_host = new Lazy<Host>(Start);

        public static Host host
        {
            get { return s_host.Value; }
        }

        public static int Port(string serverName)
        {
            return PortOf(host, serverName);
        }

        /// <summary>Calls tick until done holds or the deadline passes; returns done.</summary>
        public static bool Poll(Func<bool> done, Action tick, int timeoutMs = 5000)
        {
            var watch = Stopwatch.StartNew();
            // done is checked before every tick and once more after the loop, so a condition met
            // on the last tick still counts.
            while (!done() && watch.ElapsedMilliseconds < timeoutMs)
            {
                tick();
                Thread.Sleep(5);
            }
            return done();
        }

        private static Host Start()
        {
            // Set before the host starts, so the host and the tests both use Big5 strings.
            Serializer.stringEncoding = SerializationStringEncoding.BIG5;
            // A GUID folder name keeps concurrent test processes apart; the host works on this
            // copy.
            string data = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(data, true);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            var started = new Host(data);
            started.Start(null);

            var xml = new XmlDocument();
            // Any server that FindServer does not find is written as port 0.
            xml.LoadXml(string.Format(
                "<NormeVel><production><Login><IOSTestIP>127.0.0.8</IOSTestIP></Login></production>" +
                "<testing><Login><IP>127.0.0.1</IP><Port>{0}</Port><IOSTestIP>127.0.0.9</IOSTestIP></Login>" +
                "<Verify><IP>127.0.0.1</IP><Port>{1}</Port></Verify>" +
                "<Verify2><IP>127.0.0.1</IP><Port>{2}</Port></Verify2>" +
                "<WebService><IP>127.0.0.1</IP><Port>{3}</Port></WebService></testing></NormeVel>",
                PortOf(started, "legacyLogin"), PortOf(started, "verify"), PortOf(started, "verify2"), PortOf(started, "base")));
            WebConfig.instance.defaultXmlFile = xml;
            // loaded can turn true after LoadFile returns, hence the wait; after 15 seconds the
            // host is returned whether or not loading has finished.
            WebConfig.instance.LoadFile(WebEnvironmentProductionType.TESTING);
            var watch = Stopwatch.StartNew();
            while (!WebConfig.instance.loaded && watch.ElapsedMilliseconds < 15000)
            {
                Thread.Sleep(10);
            }
            return started;
        }

        private static int PortOf(Host started, string serverName)
        {
            Server server = started.FindServer(serverName);
            return server == null ? 0 : server.port;
        }
    }
}
