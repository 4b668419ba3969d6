using Bralefen.Serialization;

namespace Bralefen.Protocols
{
    /// <summary>
    /// User to login server: the game the user wants to be transferred to.
    /// </summary>
    public sealed class RequestTransferContent : Serializable
    {
        public RequestTransferContent()
            : this(uint.MaxValue, string.Empty)
        {
        }

        public RequestTransferContent(uint gameId, string gameName)
        {
            this.gameId = gameId;
            this.gameName = gameName;
        }

        public uint gameId { get; private set; }
        public string gameName { get; private set; }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => this.gameId);
            info.AddValue(() => this.gameName, StringType.NARROW);
        }
    }

    /// <summary>
    /// Login server to user: the answer to a transfer request and the base server to go to.
    /// </summary>
    public sealed class PermitTransferContent : Serializable
    {
        public PermitTransferContent()
        {
            result = TransferResult.UNDEF;
            baseAddress = string.Empty;
        }

        public TransferResult result { get; set; }
        public string baseAddress { get; set; }
        public ushort basePort { get; set; }

        public void GetObjectData(SerializationInfo info)
        {
            info.AddValue(() => this.result);
            info.AddValue(() => this.baseAddress, StringType.NARROW);
            info.AddValue(() => this.basePort);
        }
    }
}
