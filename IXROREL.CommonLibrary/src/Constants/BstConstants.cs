/*
 * Sleep durations in milliseconds: 1000 is one second, 3000 three.
 */
namespace IXROREL.CommonLibrary.Constants
{
    public static class BstConstants
    {
        public const int sleep_1s = 1000;
        public const int sleep_3s = 3000;
    }
}
