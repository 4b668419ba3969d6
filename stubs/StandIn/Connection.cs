// Stand-in game servers: one client's link, speaking what the library's Transmitter speaks
// (type/length framing, content encryption, LOGIN/PERMISSION/READY handshake, ALIVE).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Bralefen.Common;
using Bralefen.Serialization;
using LanvaNix.Network;
using LanvaNix.Protocols;

namespace StandIn
{
    public class Connection
    {
        private readonly Server m_server;
        private readonly Socket m_socket;
        private readonly object m_sendLock = new object();
        private bool m_ready;

        public Connection(Server server, Socket socket)
        {
            m_server = server;
            m_socket = socket;
        }

        /// <summary>What the client sent at LOGIN, with the permission the server answered.</summary>
        public LoginPermissionData login { get; private set; }
        /// <summary>The account the server matched at LOGIN, if any.</summary>
        public Account account { get; set; }
        public bool isOpen { get; private set; }

        public void Start()
        {
            isOpen = true;
            var thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Send(Command command)
        {
            Command encrypted = command.Clone();
            for (int i = 0; i < encrypted.contentLength; ++i)
            {
                encrypted.contentData[i] = (byte)((0xff - encrypted.contentData[i] + encrypted.type) % 0x100);
            }
            var frame = new MemoryStream();
            Serializer.Serialize(frame, encrypted);
            lock (m_sendLock)
            {
                try
                {
                    m_socket.Send(frame.ToArray());
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            if (!isOpen)
            {
                return;
            }
            isOpen = false;
            try
            {
                m_socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            m_socket.Close();
        }

        private void Run()
        {
            try
            {
                Command command;
                while ((command = Receive()) != null)
                {
                    lock (m_server.host.sync)
                    {
                        Handle(command);
                    }
                }
            }
            catch (Exception e)
            {
                if (isOpen)
                {
                    Console.Error.WriteLine("[stand-in {0}] {1}", m_server.name, e);
                }
            }
            Close();
            lock (m_server.host.sync)
            {
                m_server.OnClosed(this);
            }
        }

        private void Handle(Command command)
        {
            if ((byte)PROTOCOL_CLIENT.ALIVE == command.type)
            {
                Send(new Command((byte)PROTOCOL_SERVER.ALIVE, command.ReadUint32()));
                return;
            }
            if (login == null)
            {
                if ((byte)PROTOCOL_CLIENT.LOGIN != command.type)
                {
                    Close();
                    return;
                }
                LoginPermissionData reply = m_server.OnLogin(this, command.ReadObject<LoginPermissionData>());
                login = reply;
                var permission = new Command((byte)PROTOCOL_SERVER.PERMISSION);
                permission.WriteObject(reply);
                Send(permission);
                if ((byte)PERMISSION_TYPE.OK != reply.permission)
                {
                    Close();
                }
                return;
            }
            if (!m_ready)
            {
                if ((byte)PROTOCOL_CLIENT.READY == command.type)
                {
                    m_ready = true;
                    m_server.OnReady(this);
                }
                return;
            }
            m_server.OnCommand(this, command);
        }

        private Command Receive()
        {
            byte[] header = ReadExactly(3);
            if (header == null)
            {
                return null;
            }
            int length = header[1] | (header[2] << 8);
            byte[] content = ReadExactly(length);
            if (content == null)
            {
                return null;
            }
            for (int i = 0; i < length; ++i)
            {
                content[i] = (byte)((0xff - content[i] + header[0]) % 0x100);
            }
            var stream = new MemoryStream();
            stream.Write(header, 0, 3);
            stream.Write(content, 0, length);
            stream.Position = 0;
            var command = new Command();
            command.Deserialize(stream);
            return command;
        }

        private byte[] ReadExactly(int length)
        {
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int size = m_socket.Receive(buffer, read, length - read, SocketFlags.None);
                if (size == 0)
                {
                    return null;
                }
                read += size;
            }
            return buffer;
        }
    }
}
