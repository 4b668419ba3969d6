/*
 * Holds the settings passed to Transmitter.Connect. Defaults are unencrypted, minor version 0,
 * buffer 30, timeout 0, tracing not quieted.
 */
namespace LanvaNix.Network
{
    public class TransmitterConnectParameters
    {
        #region MEMBER_VALUES

        public bool isEncrypt { get; set; }
        public short minorVersion { get; set; }

        public int bufferSize { get; set; }
        public int timeoutms { get; set; }
        /// <summary>
        /// The setter is private, so outside code cannot change it and it keeps the constructor's
        /// false.
        /// </summary>
        public bool quietTrace { get; private set; }

        #endregion

        #region CONSTRUCTORS

        public TransmitterConnectParameters()
        {
            isEncrypt = false;
            minorVersion = 0;
            bufferSize = 30;
            timeoutms = 0;
            quietTrace = false;
        }

        #endregion
    }
}
