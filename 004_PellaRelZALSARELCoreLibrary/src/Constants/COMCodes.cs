namespace PellaRel.ZALSAREL.CoreLibrary.Constants
{
    /// <summary>
    /// Error codes related to the COM Library.
    /// These are return values from the COM Library to the UWP app.
    /// </summary>
    public enum COMCodes
    {
        /// <summary>
        /// This is the Windows exception thrown when communication with the COM library fails.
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
        /// Success means full success, so positive values and the negative failures both count as
        /// not successful when checked against it.
        /// </summary>
        UserisNotAdministrator = 50,

        /// <summary>
        /// Codes from 100 up report bad input rather than a failed command.
        /// </summary>
        WrongInputData = 100,

        /// <summary>
        /// This shares the value 101 with SvcCodes.WrongGUID, so the two enums map one to one by
        /// number.
        /// </summary>
        WrongGUID = 101,
    }
}
