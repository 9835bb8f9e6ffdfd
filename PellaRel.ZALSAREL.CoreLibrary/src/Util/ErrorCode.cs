namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    /// <summary>
    /// Result codes of the COM and service interfaces, under the names their callers use; the
    /// numbers are those of COMCodes: a failure is the exception code -2, and a request the
    /// interface does not serve is the wrong-GUID code 101.
    /// </summary>
    public enum ErrorCode
    {
        FAILURE = -2,
        FAILED = -2,
        SUCCESS = 0,
        NOT_IMPLEMENTED = 101,
        NOT_SUPPORTED = 101,
    }
}
