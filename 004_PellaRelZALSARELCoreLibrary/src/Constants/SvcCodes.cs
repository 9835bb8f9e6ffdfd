namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    /// <summary>
    /// Error codes related to the SVC Library.
    /// These are return values from the SVC Library to the COM Library.
    /// </summary>
    public enum SvcCodes
    {
        /// <summary>
        /// This is the Windows exception thrown when communication with the SVC library fails.
        /// </summary>
        Exception = -2,

        /// <summary>
        /// Command execution was not successful. 
        /// For example: GCP was not successful in performing the command.
        /// </summary>
        Error = -1,

        /// <summary>
        /// Command execution was completely successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// This keeps the same numbers as COMCodes so that values can pass between the libraries
        /// unchanged.
        /// </summary>
        UserisNotAdministrator = 50,

        WrongInputData = 100,

        WrongGUID = 101,
    }
}
