// Stand-in for the licence-check client (CheckLVL) that always refuses: Check() answers NotLicensed, and no cached response is ever accepted.
using UnityEngine;

public class CheckLVL
{
    public enum ResponseCode
    {
        AwaitingResponse,
        Licensed,
        LicensedOldKey,
        NotLicensed,
        ErrorNoInternet,
        ErrorServerFailure,
        ErrorContactingServer
    }

    // Placeholder store page; no real host is named.
    private const string StoreUrl = "market://details";

    public ResponseCode Result { get; private set; }
    public bool ReceivedResult { get; private set; }

    public CheckLVL(TextAsset serviceBinder, string publicKey)
    {
        Result = ResponseCode.AwaitingResponse;
    }

    public void Check()
    {
        Result = ResponseCode.NotLicensed;
        ReceivedResult = true;
        Debug.Log("CheckLVL: licence refused (" + Result + ")");
    }

    public void ShowURL()
    {
        Application.OpenURL(StoreUrl);
    }

    public void GetEncodedMessage(out byte[] message, out byte[] signature)
    {
        message = new byte[0];
        signature = new byte[0];
    }

    // A cached response is never accepted; the retry count is left as it is.
    public bool ProcessMessage(byte[] message, byte[] signature, int code, ref int result)
    {
        return false;
    }
}
