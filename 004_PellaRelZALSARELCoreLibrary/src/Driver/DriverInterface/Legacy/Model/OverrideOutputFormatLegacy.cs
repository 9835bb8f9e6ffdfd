using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    #pragma warning disable
    /// <summary>
    /// Its CUI_ESC_OPERATION_TYPE is a separate type from ColorDataLegacy's, so values must be cast
    /// when moving between the two.
    /// </summary>
    public static class OverrideOutputFormatLegacy
    {
        public enum CUI_ESC_OPERATION_TYPE : uint
        {
            CUI_ESC_COLORSPACE_OPTYPE_UNKNOWN           = 0,  // no action
            CUI_ESC_COLORSPACE_OPTYPE_GET               = 1,  // Knowing colorspace
            CUI_ESC_COLORSPACE_OPTYPE_SET               = 2,  // change colorspace (session)
            CUI_ESC_COLORSPACE_OPTYPE_SET_PERSISTENCE   = 3,
            CUI_ESC_NUM_OF_CUI_OPTYPE                   = 4,
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct ZALSAREL_GET_SET_OVERRIDE_OUTPUTFORMAT
        {
            public CUI_ESC_OPERATION_TYPE OpType;
            public uint ulDisplayUID;

            /// value type = typedef enum OverrideOutputBPC

            public OverrideOutputBPC stOverrideBpc;

            /// value type = typedef enum OverrideOutputBPC

            public OverrideOutputBPC stSupportedBpcMask;

            /// value type = typedef enum OverrideOutputEncoding

            public OverrideOutputEncoding stOverrideEncodingFormat;

            /// value type = typedef enum OverrideOutputEncoding

            public OverrideOutputEncoding stSupportedEncodingMask;

            /// unsigned __int64->_ULonglong
            public ulong Reserved;
        }
    }
    #pragma warning restore
}
