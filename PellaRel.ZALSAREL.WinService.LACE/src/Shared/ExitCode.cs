namespace Shared
{
    /// <summary>
    /// Outcomes of the helper's start-up checks; Main returns the number of the last one when
    /// its retries run out.
    /// </summary>
    public enum ExitCode
    {
        Success = 0,
        UnknownError = 1,
        InitError = 2,
        RegistryAccessError = 3,
        LaceSvcDisabledInRegistry = 4,
        LaceDisabledInRegistry = 5,
        LaceNotSupported = 6,
        SensorNotInitialized = 7,
    }
}
