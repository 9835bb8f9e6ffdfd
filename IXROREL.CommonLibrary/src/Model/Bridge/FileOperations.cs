/*
 * File operation kinds with explicit values 0 to 4.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum FileOperations
    {
        Copy = 0,
        Move = 1,
        Extract = 2,
        DeleteFile = 3,
        DeleteFolder = 4
    }
}
