/*
 * Byte command codes passed between a user and the login side, plus the result code for a transfer
 * request.
 */
namespace Bralefen.Protocols {
    public enum LoginToUserCommandType : byte {
        BEGIN = 16,
        PERMIT_TRANSFER = 17,
        TRANSFER_TIME_OUT = 19,
        COMPLETE_TRANSFER = 20,
    }

    public enum UserToLoginCommandType : byte {
        BEGIN = 16,
        REQUEST_TRANSFER = 17,
    }

    /// <summary>
    /// ALLOWED is 0 and every other result is nonzero, with UNDEF at 255, the top of the byte
    /// range.
    /// </summary>
    public enum TransferResult : byte {
        ALLOWED = 0,
        DENIED_BUSY = 1,
        DENIED_FULL = 2,
        DENIED_DUPLICATE = 3,
        DENIED_NO_BASE = 4,
        DENIED_TIMEOUT = 5,
        ALREADY_TRANSFERING = 6,
        ALREADY_TRANSFERED = 7,
        UNDEF = 255,
    }
}
