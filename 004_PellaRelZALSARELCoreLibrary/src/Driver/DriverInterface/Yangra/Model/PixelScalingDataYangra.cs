/*
 * Holds the arguments for getting or setting nearest-neighbour scaling. OpCode selects get (0) or
 * set (1). NNScalingState carries one of three states, and NNScalingSupport reports two
 * single-byte support flags. The structs have no StructLayout attribute, so C#'s default
 * sequential layout with natural alignment applies.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    public static class PixelScalingDataYangra
    {
        public struct DD_CUI_ESC_GET_SET_NN_ARGS
        {
            public DD_CUI_ESC_NN_SCALING_OPCODE OpCode;
            public DD_CUI_ESC_NN_SCALING_STATE NNScalingState;
            public NN_SCALING_SUPPORT NNScalingSupport;
        };

        public enum DD_CUI_ESC_NN_SCALING_OPCODE : uint
        {
            DD_CUI_ESC_GET_NN_SCALING_STATE,
            DD_CUI_ESC_SET_NN_SCALING_STATE
        }

        /// <summary>
        /// ENABLE is 1 and FORCE_INTEGER_SCALING_ENABLE is 2; these are alternatives, not
        /// combinable bits.
        /// </summary>
        public enum DD_CUI_ESC_NN_SCALING_STATE : uint
        {
            DD_CUI_ESC_NN_SCALING_DISABLE,
            DD_CUI_ESC_NN_SCALING_ENABLE,
            DD_CUI_ESC_FORCE_INTEGER_SCALING_ENABLE
        }

        public struct NN_SCALING_SUPPORT
        {
            public byte NNScalingFilterSupport;//support flag of Nearest neighbor sampling filter
            public byte ForceIntegerScalingSupport;//Support flag of Integer Scaling
        };
    }
}
