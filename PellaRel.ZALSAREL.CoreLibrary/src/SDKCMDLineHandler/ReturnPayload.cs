namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler
{
    /// <summary>
    /// Outcome of a command-line handler: StatusCode 0 on success, -1 with ErrorMessage on failure.
    /// </summary>
    public class ReturnPayload
    {
        public int StatusCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
