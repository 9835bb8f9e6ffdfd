/*
 * Operation code that chooses whether a sharpness call reads (0) or writes (1).
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum SHARPNESS_OPCODE : int
    {
        GET_SHARPNESS = 0,
        SET_SHARPNESS = 1
    }
}
