/*
 * Int-backed error codes for a game not detected, with a separate offline value.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Game
{
    public enum AGSError : int
    {
        GameNotDetectedOffline = 2031,
        GameNotDetected = 3030,
    }
}
