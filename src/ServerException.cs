/*
 * Exception carrying an ErrorCode beside its message, used by the server calls to tag which step
 * failed; the message is "error" when none is given.
 */
using System;

public class ServerException : Exception
{
    public ErrorCode errorCode;

    public ServerException(ErrorCode errorCode, string message = "error") : base(message)
    {
        this.errorCode = errorCode;
    }

    public enum ErrorCode
    {
        OtherError,
        ConnectionError,
        LoginError,
        GetProfileError,
        GetWalletError,
        GetInventoryError,
        GetShopItemsError,
        MakeOrJoinMatchError,
        CancleMatchError,
        SendMatchDataError,
        SendMathcMessageError,
        LeaveMatchError,
        GetLeaderbord,
        UpdateDisplayNameError
    }
}
