using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    namespace Yangra
    {
        public class Gen11CFPS
        {
            /// <summary>
            /// The opcode selects whether a request reads or writes the capped FPS state.
            /// </summary>
            public enum DD_CUI_ESC_CAPPED_FPS_OPCODE : UInt32
            {
                DD_CUI_ESC_GET_CAPPED_FPS = 0X00000000,    // Read the capped FPS state
                DD_CUI_ESC_SET_CAPPED_FPS = 0X00000001   // Write the capped FPS state
            }

            // Defining enum for Capped FPS states:
            public enum DD_CUI_ESC_CAPPED_FPS_STATE : UInt32
            {
                DISABLE = 0X00000000,  // Capped FPS is Disable
                ENABLE = 0X00000001,    //  Capped FPS is Enable
                AUTO = 0X00000002     //  Capped FPS is set to Auto
            }

            // Defining structure to get/ set Capped FPS state:
            public struct DD_CUI_ESC_GET_SET_CAPPED_FPS_ARGS
            {
                /// <summary>
                /// Both enums are UInt32, so OpCode and CappedFpsState each take four bytes. The
                /// field order is the request layout, so reordering fields changes what the driver
                /// reads.
                /// </summary>
                public DD_CUI_ESC_CAPPED_FPS_OPCODE OpCode;
                public DD_CUI_ESC_CAPPED_FPS_STATE CappedFpsState;
                /// <summary>
                /// Declared as int rather than bool, keeping a four-byte field.
                /// </summary>
                public int CappedFpsSupport;
            };
        }
    }
}
