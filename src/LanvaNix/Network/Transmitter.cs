using Bralefen.Common;
using Bralefen.Serialization;
using Solrotix;
using LanvaNix.Protocols;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace LanvaNix.Network
{
  /// <summary>
  /// Drives one TCP connection through login, ready and disconnect. MainProcess must be called
  /// repeatedly, because all receiving, state changes and timers happen there.
  /// </summary>
  public class Transmitter
  {
    private enum DISCONNECT_STATUS : byte
    {
      NONE_CONNECTED,
      CONNECTING,
      CONNECTED,
      DISCONNECT
    }

    public delegate void CommandHandler(Command command);
    public delegate void DeniedHandler(PERMISSION_TYPE permission);
    public delegate void EventHandler();

    public const long DEFAULT_KEEP_ALIVE_PULSE = 5000L;
    public const long DEFAULT_TIMEOUT_PULSE = 120000L;
    private const int MAX_BUFFER = 2560;
    private QueueList m_packet = new QueueList(MAX_BUFFER);
    private Socket m_socket;
    private volatile DISCONNECT_STATUS m_disconnectStatus;
    private bool m_enableTimeout;
    private uint m_alive;
    /// <summary>
    /// All timers count from this tick reading. It is refreshed only at the end of MainProcess.
    /// </summary>
    private uint m_ticks = Solrotix.Chrono.TickClock.now;
    private long m_timeoutLimit;
    private long m_timeoutPulse = DEFAULT_TIMEOUT_PULSE;
    private long m_reconn;
    private long m_reconnInterval;
    private bool m_encryption;
    private int m_receivePacketNums = 5;
    private bool m_shutdown;

    public bool isReconnectable { get; set; }
    public uint id { get; set; }
    public IPAddress hostAddress { get; set; }
    public ushort hostPort { get; set; }
    public TRANSMIT_STATUS transStatus { get; set; }
    public bool isConnected { get { return m_socket != null && isSocketConnected; } }
    public bool isReady { get { return TRANSMIT_STATUS.READY == transStatus; } }
    public bool isClosed { get { return TRANSMIT_STATUS.NULL == transStatus; } }
    public short minorVersion { get; private set; }
    public string userName { get { return loginPermissionData.userName; } set { loginPermissionData.userName = value; } }
    public string password { get { return loginPermissionData.password; } set { loginPermissionData.password = value; } }
    public uint checkKey { get { return loginPermissionData.checkkey; } set { loginPermissionData.checkkey = value; } }
    public byte clientId { get { return loginPermissionData.clientId; } set { loginPermissionData.clientId = value; } }
    public LoginPermissionData loginPermissionData { get; private set; }

    public event EventHandler OnReadyEvent;
    public event EventHandler OnDisconnectEvent;
    public event EventHandler OnConnectEvent;
    public event EventHandler OnReconnectEvent;
    public event CommandHandler OnCommandEvent;
    public event DeniedHandler OnAccessDeniedEvent;

    public Transmitter()
    {
      m_alive = m_ticks;
      m_timeoutLimit = m_ticks;
      m_reconn = m_ticks;
      transStatus = TRANSMIT_STATUS.NULL;
      minorVersion = -1;

      loginPermissionData = new LoginPermissionData();
    }

    public void SetRemoteAddress(IPEndPoint ipEndPoint)
    {
      hostAddress = ipEndPoint.Address;
      hostPort = (ushort)ipEndPoint.Port;
    }

    public IgsStatus Connect(TransmitterConnectParameters param)
    {
      if (isConnected) {
        return IgsStatus.IGS_SUCCESS;
      }

      minorVersion = (short)param.minorVersion;
      m_encryption = param.isEncrypt;
      // The socket stays blocking during Connect and becomes non-blocking only after it succeeds,
      // so this call can wait for the connection.
      m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

      try {
        m_socket.Connect(new IPEndPoint(hostAddress, hostPort));
        m_socket.Blocking = false;
      } catch (SocketException) {
        if (isReconnectable) {
          transStatus = TRANSMIT_STATUS.RECONNECT;
        }
        return IgsStatus.IGS_FAILED;
      } catch (Exception) {
        return IgsStatus.IGS_FAILED;
      }

      loginPermissionData.version = LegacyProtocol.PROTOCOL_VERSION;
      // A positive minor version travels in the permission field of the login request.
      if (minorVersion > 0) {
        loginPermissionData.permission = (byte)minorVersion;
      }

      var command = new Command((byte)PROTOCOL_CLIENT.LOGIN);
      command.WriteObject<LoginPermissionData>(loginPermissionData);
      // Login is sent before permission is reset to 1 below, so only this request carries the
      // minor version.
      DoSendCommand(command);

      // login情報
      loginPermissionData.permission = 1;

      transStatus = TRANSMIT_STATUS.LOGIN;
      m_disconnectStatus = DISCONNECT_STATUS.CONNECTING;
      // The server must answer within 60000 ticks, or TimerProcess moves to TIMEOUT.
      EnableTimeout(60000L);

      return IgsStatus.IGS_SUCCESS;
    }

    public void EnableTimeout(long delta)
    {
      m_enableTimeout = true;
      m_timeoutLimit = m_ticks + delta;
    }

    public void DisableTimeout()
    {
      m_enableTimeout = false;
    }

    public bool SendCommand(Command command)
    {
      if (TRANSMIT_STATUS.READY != transStatus) {
        return false;
      }

      return DoSendCommand(command);
    }

    private bool DoSendCommand(Command command)
    {
      if (m_socket == null) {
        return false;
      }
      if (!isSocketConnected) {
        return false;
      }

      if (m_encryption) {
        // Content is changed in place before serializing, so the caller's command is altered. The
        // type byte stays plain because it is the key for Decrypt.
        Encrypt(ref command);
      }

      // A frame is 1 type byte, then 2 length bytes, then the content. For example, 10 content
      // bytes need a 13-byte buffer.
      int buffersize = command.contentLength + 3;
      byte[] buffer = new byte[buffersize];
      var stream = new MemoryStream(buffer);
      Serializer.Serialize(stream, command);

      try {
        m_socket.Send(buffer);
      } catch (SocketException) {
        // ignore.
      }

      // Returns true even when Send threw, so true only means a send was attempted.
      return true;
    }

    private void Decrypt(ref Command command)
    {
      byte[] data = command.contentData;
      for (uint i = 0; i < command.contentLength; ++i) {
        // Inverse of Encrypt with the same type byte. With type 0x05, content 0x10 encrypts to
        // 0xf4, and 0xff - ((0xf4 + 0x100 - 0x05) % 0x100) = 0xff - 0xef = 0x10.
        data[i] = (byte)(0xff - (data[i] + 0x100 - command.type) % 0x100);
      }
    }

    private void Encrypt(ref Command command)
    {
      byte[] data = command.contentData;
      for (uint i = 0; i < command.contentLength; ++i) {
        data[i] = (byte)((0xff - data[i] + command.type) % 0x100);
      }
    }

    private void ReceivePacket()
    {
      if (!isConnected) {
        return;
      }
      if (m_socket.Available == 0) {
        return;
      }

      // Reads whatever is buffered in one call, and a frame may be split across calls. TakeCommand
      // waits until a whole frame is queued.
      byte[] buffer = new byte[m_socket.Available];

      try {
        int size = m_socket.Receive(buffer);
        // A zero-byte read means the peer closed. The flag lets TakeCommand drain the queue before
        // switching to LOGOUT.
        if (size == 0) {
          m_packet.prepareToShutdown = true;
          return;
        }

        m_packet.AddRange(buffer);
      } catch (SocketException) {
        // ignore.
      }
    }

    private void KeepAlivePulse()
    {
      // keepalive用電文.
      var command = new Command((byte)PROTOCOL_CLIENT.ALIVE);
      // Sends the tick of the previous pulse, not the current one.
      command.WriteUint32(m_alive);
      DoSendCommand(command);
    }

    public void MainProcess()
    {
      if (m_socket == null && TRANSMIT_STATUS.RECONNECT != transStatus) {
        return;
      }

      if (TRANSMIT_STATUS.RECONNECT != transStatus && !isSocketConnected) {
        // The status becomes DISCONNECT here, so OnDisconnectEvent fires once per lost connection
        // and not on every later call.
        if (m_disconnectStatus == DISCONNECT_STATUS.CONNECTED || m_disconnectStatus == DISCONNECT_STATUS.CONNECTING) {
          // 網内から切断
          if (OnDisconnectEvent != null) {
            OnDisconnectEvent();
          }
          m_disconnectStatus = DISCONNECT_STATUS.DISCONNECT;
          Close();
          transStatus = isReconnectable && !m_shutdown && TRANSMIT_STATUS.LOGOUT != transStatus ? TRANSMIT_STATUS.RECONNECT : TRANSMIT_STATUS.NULL;
        }
        return;
      }

      m_disconnectStatus = DISCONNECT_STATUS.CONNECTED;

      // Relies on TRANSMIT_STATUS ordering. States from LOGIN upward run the state machine, and
      // only those below DISCONNECT run timers.
      if (TRANSMIT_STATUS.LOGIN <= transStatus) {
        ReceivePacket();
        StatusProcess();

        if (TRANSMIT_STATUS.DISCONNECT > transStatus) {
          TimerProcess();
        }
      }

      // Updated last, so timer checks in this pass use the tick from the previous pass.
      m_ticks = Solrotix.Chrono.TickClock.now;
    }

    private void TimerProcess()
    {
      // A timeout takes precedence, so no keepalive goes out in the pass that times out.
      if (m_enableTimeout && m_ticks >= m_timeoutLimit) {
        transStatus = TRANSMIT_STATUS.TIMEOUT;
        m_enableTimeout = false;
        return;
      }

      // キープアライブ送信.
      if (m_ticks - m_alive >= DEFAULT_KEEP_ALIVE_PULSE) {
        KeepAlivePulse();
        m_alive = m_ticks;
      }
    }

    private void StatusProcess()
    {
      switch (transStatus) {
        case TRANSMIT_STATUS.LOGIN:
          DoLogin();
          break;
        case TRANSMIT_STATUS.READY:
          DoReady();
          break;
        case TRANSMIT_STATUS.DISCONNECT:
          DoDisconnect();
          break;
        case TRANSMIT_STATUS.RECV_SERVER_STATUS:
          DoReceiveServerStatus();
          break;
        case TRANSMIT_STATUS.WAIT_READY:
          DoWaitReady();
          break;
        case TRANSMIT_STATUS.RECONNECT:
          DoReconnect();
          break;
        case TRANSMIT_STATUS.TIMEOUT:
          DoTimeout();
          break;
        case TRANSMIT_STATUS.LOGOUT:
          DoLogout();
          break;
      }
    }

    private void DoLogin()
    {
      Command command;
      IgsStatus status = TakeCommand(out command);
      if (IgsStatus.IGS_FAILED == status) { return; }
      if (IgsStatus.IGS_EOF == status) { return; }

      // IGS_SUCCESS
      if ((byte)PROTOCOL_SERVER.ALIVE == command.type) {
        // Keepalive replies are skipped while waiting for the login answer.
        return;
      }

      // Any reply other than PERMISSION counts as UNKNOWN_USER and ends in LOGOUT.
      PERMISSION_TYPE permission = PERMISSION_TYPE.UNKNOWN_USER;

      // permission
      if ((byte)PROTOCOL_SERVER.PERMISSION == command.type) {
        // The server's data replaces the local login data, and with it what userName and password
        // return.
        loginPermissionData = command.ReadObject<LoginPermissionData>();
        permission = (PERMISSION_TYPE)loginPermissionData.permission;
      }

      if (PERMISSION_TYPE.OK == permission) {
        // login正常終了.
        id = loginPermissionData.checkkey;
        transStatus = TRANSMIT_STATUS.RECV_SERVER_STATUS;
        if (OnConnectEvent != null) {
          OnConnectEvent();
        }
      } else {
        transStatus = TRANSMIT_STATUS.LOGOUT;
        if (OnAccessDeniedEvent != null) {
          OnAccessDeniedEvent(permission);
        }
      }
    }

    private void DoReceiveServerStatus()
    {
      // Passes straight through; no server status is read in this state.
      transStatus = TRANSMIT_STATUS.WAIT_READY;
    }

    private void DoWaitReady()
    {
      var data = loginPermissionData.Clone();
      // READY is sent with permission 1 whatever the server returned.
      data.permission = 1;

      var command = new Command((byte)PROTOCOL_CLIENT.READY);
      command.WriteObject<LoginPermissionData>(data);
      DoSendCommand(command);

      transStatus = TRANSMIT_STATUS.READY;

      if (OnReadyEvent != null) {
        OnReadyEvent();
      }
    }

    private void DoReady()
    {
      Command command;
      // At most m_receivePacketNums commands (5 by default) are handled per pass, so a busy stream
      // cannot hold one call for long.
      int times = 0;

      do {
        IgsStatus status = TakeCommand(out command);
        if (IgsStatus.IGS_FAILED == status) { return; }
        if (IgsStatus.IGS_EOF == status) { return; }

        // Each received command pushes the timeout forward by m_timeoutPulse, 120000 ticks by
        // default.
        EnableTimeout(m_timeoutPulse);

        // ここから先(ゲーム運営への受付前/後)に書く電文はここから処理させる。
        switch ((PROTOCOL_SERVER)command.type) {
          case PROTOCOL_SERVER.ALIVE:
            // keepalive返答のため何もしない.
            break;
          case PROTOCOL_SERVER.LOGOUT:
            // ログアウト.
            break;
          default:
            if (OnCommandEvent != null) {
              try {
                OnCommandEvent(command);
              } catch (Exception e) {
                Tracer.WriteError(string.Format("OnCommandEvent Exception: cmd.Type={0}, error={1} {2}", command.type, e.Message, e.StackTrace));
                // A throwing handler ends the session through LOGOUT.
                transStatus = TRANSMIT_STATUS.LOGOUT;
              }
            }
            break;
        }

        // ここから先の電文はなし。
        if (transStatus != TRANSMIT_STATUS.READY) {
          // Stops after LOGOUT or any other state change made by a handler.
          return;
        }
      } while (++times < m_receivePacketNums);
    }

    private void DoTimeout()
    {
      transStatus = TRANSMIT_STATUS.DISCONNECT;
    }

    private void DoLogout()
    {
      // Marks the shutdown as intended, so DoDisconnect does not reconnect.
      m_shutdown = true;
      transStatus = TRANSMIT_STATUS.DISCONNECT;
      return;
    }

    private void DoDisconnect()
    {
      // Close shuts the socket down again only if it still reports connected.
      m_socket.Shutdown(SocketShutdown.Both);

      // 切断通知.
      if (OnDisconnectEvent != null) {
        OnDisconnectEvent();
      }

      if (isReconnectable && !m_shutdown) {
        Close();
        transStatus = TRANSMIT_STATUS.RECONNECT;
      } else {
        Close();

        transStatus = TRANSMIT_STATUS.NULL;
      }
    }

    private void DoReconnect()
    {
      if (!isReconnectable) {
        transStatus = TRANSMIT_STATUS.NULL;
        return;
      }

      // A new attempt is made only after more than m_reconnInterval ticks have passed since the
      // last one.
      if (m_ticks - m_reconn > m_reconnInterval) {
        m_reconn = m_ticks;

        TransmitterConnectParameters param = new TransmitterConnectParameters();
        param.isEncrypt = m_encryption;
        param.minorVersion = minorVersion;
        param.bufferSize = 30;
        param.timeoutms = 0;
        if (IgsStatus.IGS_SUCCESS == Connect(param) && OnReconnectEvent != null) {
          OnReconnectEvent();
        }
      }
    }

    private IgsStatus TakeCommand(out Command cmd)
    {
      cmd = null;
      if (0 == m_packet.Count && m_packet.prepareToShutdown) {
        transStatus = TRANSMIT_STATUS.LOGOUT;
        return IgsStatus.IGS_EOF;
      }
      // The type byte and both length bytes must be queued before the length can be read.
      if (m_packet.Count < 3) {
        return IgsStatus.IGS_FAILED;
      }

      // Length comes from bytes 1 and 2, low byte first on a little-endian host. For example,
      // 0x10, 0x01 give 272, so 275 bytes are taken.
      byte[] dataLengthBuffer = new byte[4] { (byte)m_packet[1], (byte)m_packet[2], 0, 0 };
      int dataLength = System.BitConverter.ToInt32(dataLengthBuffer, 0);
      int take = dataLength + 3/* type + length */;

      if (take > m_packet.Count) {
        return IgsStatus.IGS_FAILED;
      }

      // A frame is removed only once it is fully present, so a partial frame stays queued for the
      // next pass.
      byte[] buffer = m_packet.Dequeue(take);
      MemoryStream stream = new MemoryStream(buffer);
      cmd = new Command();
      Serializer.Deserialize(stream, ref cmd);
      cmd.ResetContentPosition();

      if (m_encryption) {
        Decrypt(ref cmd);
      }

      return IgsStatus.IGS_SUCCESS;
    }

    public void Disconnect()
    {
      // Acts only from LOGIN through READY in enum order; elsewhere the call is ignored.
      if (TRANSMIT_STATUS.LOGIN <= transStatus && transStatus <= TRANSMIT_STATUS.READY) {
        // Marks the disconnect as requested, so no reconnect follows.
        m_shutdown = true;
        transStatus = TRANSMIT_STATUS.DISCONNECT;
      }
    }

    public void Close()
    {
      if (m_socket == null) {
        return;
      }
      if (isSocketConnected) {
        m_socket.Shutdown(SocketShutdown.Both);
      }
      m_socket.Close();
      m_socket = null;
    }

    private bool isSocketConnected
    {
      get
      {
        bool disconnected = false;
        try {
          // A readable socket with nothing to peek means an orderly close. Peek leaves queued data
          // for ReceivePacket.
          if (m_socket.Poll(0, SelectMode.SelectRead)) {
            byte[] buffer = new byte[1];
            if (m_socket.Receive(buffer, SocketFlags.Peek) == 0) {
              disconnected = true;
            }
          }
        } catch (SocketException e) {
          // WouldBlock on the non-blocking socket still counts as connected. Any other socket
          // error counts as disconnected.
          disconnected = (e.ErrorCode != (int)SocketError.WouldBlock);
        }
        return !disconnected;
      }
    }
  }

  /// <summary>
  /// Holds received bytes boxed in an ArrayList, so index reads need a byte cast.
  /// </summary>
  public class QueueList : System.Collections.ArrayList
  {
    public bool prepareToShutdown { get; set; }

    public QueueList(int capacity)
        : base(capacity)
    {
      prepareToShutdown = false;
    }

    public byte[] Dequeue(int length)
    {
      byte[] buffer = new byte[length];
      // Throws if fewer than length items are queued; TakeCommand checks the count first.
      CopyTo(0, buffer, 0, length);
      RemoveRange(0, length);
      return buffer;
    }

    public byte[] Dequeue()
    {
      return Dequeue(1);
    }
  }
}
