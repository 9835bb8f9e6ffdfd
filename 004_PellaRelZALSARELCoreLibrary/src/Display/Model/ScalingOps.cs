/*
 * Scaling operation: enable at zero, disable at 1, apply at 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
        public enum ScalingOps : int
        {
            Enable = 0,
            Disable = 1,
            Apply = 2
        }
}
