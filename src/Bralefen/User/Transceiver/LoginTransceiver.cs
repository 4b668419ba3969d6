/*
 * Runs the transfer handshake on a login connection and records where the next connection should
 * go. After Connect stores the login parameters, RequestTransfer sends REQUEST_TRANSFER for a
 * named game and moves the state from INITIAL to REQUESTING. OnCommand then dispatches the
 * PERMIT_TRANSFER, TRANSFER_TIME_OUT and COMPLETE_TRANSFER replies. A permit either sets REJECTED,
 * or fills baseConnectParameters with the returned address, port and check key and sets PERMITTED.
 * From PERMITTED, a timeout gives CANCELED and completion gives COMPLETE. Callers read the four
 * is… properties to learn the outcome.
 */
using System.Net;
using LanvaNix.Network;
using Solrotix;
using Bralefen.Protocols;
using Bralefen.Common;
using Bralefen.Types;

namespace Bralefen.User.Transceiver
{
    internal sealed class LoginTransceiver : Transceiver
    {
        private enum TransferState
        {
            INITIAL,
            REQUESTING,
            REJECTED,
            PERMITTED,
            CANCELED,
            COMPLETE,
        }

        private TransferState m_transferState;
        /// <summary>
        /// Given a value here so baseConnectParameters is set before Connect runs. Connect replaces
        /// it with the login connection's parameters.
        /// </summary>
        private ConnectParameters m_baseConnectParams = new ConnectParameters();

        public bool isTransferPermitted { get { return TransferState.PERMITTED == m_transferState; } }
        public bool isTransferRejected  { get { return TransferState.REJECTED  == m_transferState; } }
        public bool isTransferCanceled  { get { return TransferState.CANCELED  == m_transferState; } }
        public bool isTransferComplete  { get { return TransferState.COMPLETE  == m_transferState; } }

        public ConnectParameters baseConnectParameters { get { return m_baseConnectParams; } }

        public void RequestTransfer(string gameName)
        {
            // Nothing in this class returns the state to INITIAL, so a transfer can be requested
            // once per instance.
            Assert.IsTrue(() => { return TransferState.INITIAL == m_transferState; });

            var content = new RequestTransferContent(uint.MaxValue, gameName);
            var command = new Command((byte)UserToLoginCommandType.REQUEST_TRANSFER);
            command.WriteObject(content);

            SendCommand(command);

            m_transferState = TransferState.REQUESTING;
        }

        public override void Connect(ConnectParameters connectParameter)
        {
            base.Connect(connectParameter);

            // Stored after base.Connect so the login connection's user name and password stay in
            // baseConnectParameters. A permit later overwrites only the endpoint and the check
            // key.
            m_baseConnectParams = connectParameter;
        }

        public override void OnCommand(Command command)
        {
            switch ((LoginToUserCommandType)command.type)
            {
                case LoginToUserCommandType.PERMIT_TRANSFER:
                    var permitContent = command.ReadObject<PermitTransferContent>();
                    this.OnReceivePermitTransfer(permitContent);
                    break;
                case LoginToUserCommandType.TRANSFER_TIME_OUT:
                    this.OnReceiveTransferTimeout();
                    break;
                case LoginToUserCommandType.COMPLETE_TRANSFER:
                    this.OnReceiveCompleteTransfer();
                    break;
                default:
                    Tracer.WriteError(string.Format("Unknown command: {0}", command.type));
                    break;
            }
        }

        #region Permit Transfer

        private void OnReceivePermitTransfer(PermitTransferContent permitContent)
        {
            Assert.IsTrue(() => { return TransferState.REQUESTING == m_transferState; });

            if (TransferResult.ALLOWED != permitContent.result)
            {
                Tracer.WriteWarn(string.Format("Transfer rejected. Result: {0}", permitContent.result));
                m_transferState = TransferState.REJECTED;
                return;
            }
            // IPAddress.Parse throws FormatException if baseAddress is not valid address text.
            // basePort is cast to int for the IPEndPoint constructor.
            m_baseConnectParams.ipEndpoint = new IPEndPoint(
                IPAddress.Parse(permitContent.baseAddress), (int)permitContent.basePort);
            // This is the login transmitter's check key, read through the base-class property.
            m_baseConnectParams.checkKey = this.checkKey;

            m_transferState = TransferState.PERMITTED;
        }

        private void OnReceiveTransferTimeout()
        {
            Assert.IsTrue(() => { return TransferState.PERMITTED == m_transferState; });
                
            m_transferState = TransferState.CANCELED;
        }

        private void OnReceiveCompleteTransfer()
        {
            Assert.IsTrue(() => { return TransferState.PERMITTED == m_transferState; });

            m_transferState = TransferState.COMPLETE;
        }

        #endregion Permit Transfer
    }
}
