/*
 * Carries a reconnect decision and its delay; a new instance asks for no reconnect with zero
 * delay.
 */
namespace Bralefen.Types
{
    public class ReconnectParameters
    {
        public ReconnectParameters()
        {
            wantReconnect = false;
            delay = 0;
        }

        public bool wantReconnect
        {
            get;
            set;
        }

        public uint delay
        {
            get;
            set;
        }
    }
}
