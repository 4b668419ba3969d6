/*
 * Base class that wraps a LanvaNix Transmitter and tracks the connection through a small state
 * machine. The constructor subscribes to the transmitter's access-denied, connect, ready,
 * disconnect and command events. Connect copies credentials, check key and address into the
 * transmitter and starts it, moving from INITIAL or DISCONNECTED to either CONNECTING or
 * CONNECT_FAILED. From CONNECTING, OnReady gives CONNECTED, OnAccessDenied gives ACCESS_DENIED,
 * and a disconnect gives CONNECT_FAILED. SendCommand and the base OnCommand expect CONNECTED,
 * subclasses override OnCommand and Connect, and MainProcess passes each call on to the
 * transmitter.
 */
using System.Diagnostics.Contracts;
using LanvaNix.Network;
using Solrotix;
using Bralefen.Common;
using Bralefen.Protocols;
using Bralefen.Serialization;
using Bralefen.Types;
using Transmitter = LanvaNix.Network.Transmitter;

namespace Bralefen.User.Transceiver
{
    public class Transceiver
    {
        private enum ConnectState
        {
            INITIAL,
            CONNECT_FAILED,
            CONNECTING,
            ACCESS_DENIED,
            CONNECTED,
            DISCONNECTED,
        }

        private Transmitter m_transmitter = new Transmitter();

        private ConnectState connectState { get; set; }
        /// <summary>
        /// Stays UNDEF unless the transmitter reports a denial.
        /// </summary>
        public AccessDenyReason accessDenyReason { get; private set; }

        public bool isConnectFailed { get { return ConnectState.CONNECT_FAILED == this.connectState; } }
        public bool isAccessDenied { get { return ConnectState.ACCESS_DENIED == this.connectState; } }
        public bool isConnected { get { return ConnectState.CONNECTED == this.connectState; } }
        public bool isDisconnected { get { return ConnectState.DISCONNECTED == this.connectState; } }
        public uint checkKey { get { return m_transmitter.checkKey; } }

        public Transceiver()
        {
            this.accessDenyReason = AccessDenyReason.UNDEF;
            this.connectState = ConnectState.INITIAL;

            m_transmitter.OnAccessDeniedEvent += this.OnAccessDenied;
            m_transmitter.OnConnectEvent      += this.OnConnected;
            m_transmitter.OnReadyEvent        += this.OnReady;
            m_transmitter.OnDisconnectEvent   += this.OnDisconnect;
            m_transmitter.OnCommandEvent      += this.OnCommand;
        }

        #region Event Handlers

        private void OnConnectFailed()
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTING == this.connectState; });

            this.connectState = ConnectState.CONNECT_FAILED;
        }

        private void OnAccessDenied(PERMISSION_TYPE permissionType)
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTING == this.connectState; });

            // The enum cast keeps the numeric value, so AccessDenyReason members must use the same
            // numbers as the matching PERMISSION_TYPE values.
            this.accessDenyReason = (AccessDenyReason)permissionType;

            this.connectState = ConnectState.ACCESS_DENIED;
        }

        /// <summary>
        /// Only asserts. The state stays CONNECTING until OnReady, so SendCommand is not expected
        /// between the two events.
        /// </summary>
        private void OnConnected()
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTING == this.connectState; });
        }
        private void OnReady()
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTING == this.connectState; });

            this.connectState = ConnectState.CONNECTED;
        }
        private void OnDisconnect()
        {
            // A drop while CONNECTING ends as CONNECT_FAILED, and a drop while CONNECTED ends as
            // DISCONNECTED. In INITIAL, CONNECT_FAILED, ACCESS_DENIED or DISCONNECTED the state is
            // left unchanged.
            switch (this.connectState)
            {
                case ConnectState.CONNECTED:
                    this.connectState = ConnectState.DISCONNECTED;
                    break;
                case ConnectState.CONNECTING:
                    this.connectState = ConnectState.CONNECT_FAILED;
                    break;
                default:
                    return;
            }
        }
        public virtual void OnCommand(Command command)
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTED == this.connectState; });
        }

        #endregion Event Handlers

        #region Command

        public void SendCommand(Command command)
        {
            Assert.IsTrue(() => { return ConnectState.CONNECTED == this.connectState; });

            m_transmitter.SendCommand(command);
        }

        #endregion Command

        public void MainProcess()
        {
            m_transmitter.MainProcess();
        }

        #region Connect/Disconnect

        public virtual void Connect(ConnectParameters connectParameter)
        {
            // A connect is expected only from INITIAL or DISCONNECTED, not from CONNECT_FAILED or
            // ACCESS_DENIED.
            Assert.IsTrue(() => { return ConnectState.INITIAL == this.connectState || ConnectState.DISCONNECTED == this.connectState; });

            m_transmitter.userName = connectParameter.userName;
            m_transmitter.password = connectParameter.password;
            m_transmitter.checkKey = connectParameter.checkKey;
            m_transmitter.SetRemoteAddress(connectParameter.ipEndpoint);
            // These transmitter settings are the same for every connection made through this
            // class.
            TransmitterConnectParameters transmitterConnectParams = new TransmitterConnectParameters()
            {
                isEncrypt = true,
                minorVersion = 16,
                bufferSize = 30,
                timeoutms = 10000,
            };
            // A non-success status fails the attempt at once. On success the final state arrives
            // later through the subscribed events.
            if (IgsStatus.IGS_SUCCESS == m_transmitter.Connect(transmitterConnectParams))
            {
                this.connectState = ConnectState.CONNECTING;
            }
            else
            {
                this.connectState = ConnectState.CONNECT_FAILED;
            }
        }

        public void Disconnect()
        {
            m_transmitter.Disconnect();
        }

        #endregion Connect/Disconnect
    }
}
