/*
 * Base-connection transceiver that raises OnCommandEvent for each incoming command and sends
 * outgoing commands wrapped for a game or a service. Each public Send method picks one of four
 * UserToBaseCommandType values, redirect or pass, to a game or to a service. A private helper then
 * checks the target, wraps the command with RedirectCommand.OutputRedirectCommand using the target
 * as the index, and sends it through the inherited SendCommand, which expects the connection to be
 * CONNECTED.
 */
using LanvaNix.Network;
using Solrotix;
using Bralefen.Protocols;
using Bralefen.Common;
using Bralefen.Types;

namespace Bralefen.User.Transceiver
{
    internal sealed class BaseTransceiver : Transceiver
    {
        public event CommandHandler OnCommandEvent;
        public delegate void CommandHandler(Bralefen.Common.Command command);

        public override void OnCommand(Command command)
        {
            // Asserts that a subscriber exists. The null check that follows still drops the
            // command quietly if none does.
            Assert.IsNotNull(() => { return OnCommandEvent; });

            if (null != OnCommandEvent)
            {
                OnCommandEvent(command);
            }
        }

        #region Commands

        public uint networkQuality                                  { get { return 4; } }

        public void SendCommandToGame(uint gameIndex, Command command)
        {
            SendRedirectOrPassCommandToGame(UserToBaseCommandType.REDIRECT_TO_GAME, gameIndex, command);
        }

        public void SendPassCommandToGame(uint gameIndex, Command command)
        {
            SendRedirectOrPassCommandToGame(UserToBaseCommandType.PASS_TO_GAME, gameIndex, command);
        }

        private void SendRedirectOrPassCommandToGame(UserToBaseCommandType commandType, uint gameIndex, Command command)
        {
            // The game index is expected to be within 0 to 63 before it becomes the redirect's
            // index.
            Assert.IsTrue(() => { return 0 <= gameIndex && gameIndex <= 63; });

            Command redirectCommand = RedirectCommand.OutputRedirectCommand((byte)commandType, gameIndex, command);
            SendCommand(redirectCommand);
        }

        public void SendCommandToService(ServiceType serviceType, Command command)
        {
            SendRedirectOrPassCommandToService(UserToBaseCommandType.REDIRECT_TO_SERVICE, serviceType, command);
        }

        public void SendPassCommandToService(ServiceType serviceType, Command command)
        {
            SendRedirectOrPassCommandToService(UserToBaseCommandType.PASS_TO_SERVICE, serviceType, command);
        }

        private void SendRedirectOrPassCommandToService(UserToBaseCommandType commandType, ServiceType serviceType, Command command)
        {
            Assert.IsTrue(() => { return ServiceType.MAX != serviceType; });

            // The service type is cast to byte and then passed as the uint index, so it travels in
            // the same slot a game index uses.
            Command redirectCommand = RedirectCommand.OutputRedirectCommand((byte)commandType, (byte)serviceType, command);
            SendCommand(redirectCommand);
        }

        #endregion Commands
    }
}
