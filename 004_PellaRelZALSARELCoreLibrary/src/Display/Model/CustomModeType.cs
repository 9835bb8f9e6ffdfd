/*
 * Names which of the three custom mode structs held by EscapeCustomMode applies.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum CustomModeType
    {
        Gen9_BasicCustomMode = 1,
        Gen9_AdvanceCustomMode = 2,
        Gen11_StandardCustomMode = 3
    }
}
