// Stand-in game servers: a listener on 127.0.0.1 that hands each client to a Connection.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanvaNix.Network;
using LanvaNix.Protocols;
using Bralefen.Common;

namespace StandIn
{
    public abstract class Server
    {
        private TcpListener m_listener;

        protected Server(Host host, string name)
        {
            this.host = host;
            this.name = name;
            connections = new List<Connection>();
        }

        public Host host { get; private set; }
        public string name { get; private set; }
        public int port { get; private set; }
        public List<Connection> connections { get; private set; }

        public void Start(int requestedPort)
        {
            m_listener = new TcpListener(IPAddress.Loopback, requestedPort);
            m_listener.Start();
            port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            var thread = new Thread(Accept) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (host.sync)
            {
                foreach (var connection in connections.ToArray())
                {
                    connection.Close();
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    Socket socket = m_listener.AcceptSocket();
                    var connection = new Connection(this, socket);
                    lock (host.sync)
                    {
                        connections.Add(connection);
                    }
                    connection.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
        }

        /// <summary>Answers the client's LOGIN: the returned data goes back as PERMISSION.</summary>
        public abstract LoginPermissionData OnLogin(Connection connection, LoginPermissionData data);

        public virtual void OnReady(Connection connection)
        {
        }

        public abstract void OnCommand(Connection connection, Command command);

        public virtual void OnClosed(Connection connection)
        {
            connections.Remove(connection);
        }

        /// <summary>
        /// A login carries the account's password, or with an empty password its check key; the
        /// reply hands the client the account's check key.
        /// </summary>
        protected LoginPermissionData AnswerAccount(Connection connection, LoginPermissionData data)
        {
            Account account = host.FindAccount(data.userName);
            if (account == null || (data.password.Length > 0 ? account.password != data.password : account.checkKey != data.checkkey))
            {
                return Answer(data, PERMISSION_TYPE.UNKNOWN_USER);
            }
            connection.account = account;
            LoginPermissionData reply = Answer(data, PERMISSION_TYPE.OK);
            reply.checkkey = account.checkKey;
            return reply;
        }

        /// <summary>The client's own data echoed with the given permission.</summary>
        protected static LoginPermissionData Answer(LoginPermissionData data, PERMISSION_TYPE permission)
        {
            LoginPermissionData reply = data.Clone();
            reply.permission = (byte)permission;
            return reply;
        }
    }
}
