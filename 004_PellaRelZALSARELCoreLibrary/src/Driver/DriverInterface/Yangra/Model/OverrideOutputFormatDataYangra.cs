/*
 * Groups the native record used to get or set an output bits-per-component and encoding override
 * for one target. Operation picks GET (0) or SET (1). Each override field sits beside a field of
 * the same type that holds a mask of supported values.
 */
using System.Runtime.InteropServices;

using PellaRel.ZALSAREL.CoreLibrary.Display.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    public static class OverrideOutputFormatDataYangra
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct DD_IGCC_ESC_GET_SET_OVERRIDE_OUTPUTFORMAT
        {
            public DD_IGCC_ESC_OVERRIDE_OPERATION Operation;
            public uint TargetId;
            public OverrideOutputBPC OverrideBpc;
            public OverrideOutputBPC SupportedBpcMask;
            public OverrideOutputEncoding OverrideEncodingFormat;
            public OverrideOutputEncoding SupportedEncodingMask;
            /// <summary>
            /// An 8-byte field at the end of the packed record.
            /// </summary>
            public long Reserved;
        };

        public enum DD_IGCC_ESC_OVERRIDE_OPERATION : uint
        {
            DD_IGCC_ESC_OVERRIDE_OPERATION_GET,
            DD_IGCC_ESC_OVERRIDE_OPERATION_SET
        }

    }
}
