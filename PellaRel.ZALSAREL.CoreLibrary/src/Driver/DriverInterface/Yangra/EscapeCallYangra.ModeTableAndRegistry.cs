/*
 * Reads a display adapter's mode table through driver escape calls and turns the driver's
 * source-mode and timing records into lists of DriverModeInfo; it also reads and writes
 * driver-held registry values and custom scaling settings. QueryModeTableEscapeCall makes two
 * escapes: the first learns the source and target mode counts, and the second fills one raw buffer
 * sized for the header plus both record arrays. GetSourceModes and GetTargetModes cut that buffer
 * into structures, and a CreateDriverModeTable overload flattens them. Both overloads call
 * GetCustomScaling once per table and GetMediaRRType once per timing to set preset bits and adjust
 * the refresh rate.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region Display Escape
        /// <summary>
        /// Two-phase query. The first escape fills modeTable, including NumSrcModes and
        /// NumTgtModes. The second escape sends a RAWDATA buffer sized from those counts and gets
        /// back the records. For example, with 3 source modes and 5 target modes, dwSize is
        /// sizeof(args) + 3 * sizeof(source info) + 5 * sizeof(timing info). An exception is logged
        /// and the last status is returned, so modeRawData may already be replaced when the result
        /// is not Success.
        /// </summary>
        private NativeMethods.NTStatus QueryModeTableEscapeCall(ref DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable, ref RAWDATA modeRawData)
        {
            // Starts as CommandFailed so that an exception thrown before the first escape still
            // reports failure to the caller.
            NativeMethods.NTStatus retValue = NativeMethods.NTStatus.CommandFailed;
            try
            {
                GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_MODE_TABLE);

                retValue = DriverInterface<CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra.DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeader, ref modeTable);

                // On failure the method returns before modeRawData is touched, so the caller's
                // buffer keeps its previous contents.
                if (retValue != NativeMethods.NTStatus.Success)
                {
                    return retValue;
                }

                uint ModeTableSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_QUERY_MODE_TABLE_ARGS));
                uint SrcModeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_SOURCE_MODE_INFO));
                uint TimingSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));

                modeRawData = new RAWDATA();
                // The size assumes the reply holds the query header followed directly by every
                // source record and then every timing record, each at its marshalled size with no
                // padding between them.
                modeRawData.dwSize = (ModeTableSize + (SrcModeSize * modeTable.NumSrcModes) + (TimingSize * modeTable.NumTgtModes));
                modeRawData.rawData = new byte[modeRawData.dwSize];

                byte[] data = DriverInterface<CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra.DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetByteArray(modeTable);
                // Places the header returned by the first call, counts included, at the start of
                // the raw buffer so the second escape carries the same arguments.
                Array.Copy(data, 0, modeRawData.rawData, 0, ModeTableSize);

                // The caller must size the buffer before this call; GetRawData forwards it as it
                // is.
                retValue = GetRawData(escapeHeader, ref modeRawData);

                if (retValue == NativeMethods.NTStatus.Success)
                {
                    // Reads the header back from the start of the returned bytes into modeTable,
                    // so any counts the driver changed in the second call are seen by the caller.
                    Array.Copy(modeRawData.rawData, 0, data, 0, ModeTableSize);
                    modeTable = DriverInterface<DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetStructure(data);
                }

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("QueryModeTableEscapeCall. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return retValue;
        }

        /// <summary>
        /// Reads NumSrcModes consecutive fixed-size records starting at byte offset srcModeIdx in
        /// rawData. With offset 100 and a record size of 40, records are read at 100, 140 and 180.
        /// The array is allocated before the loop, so if a copy runs past the end of rawData the
        /// exception is logged and the remaining entries keep default values.
        /// </summary>
        private DD_CUI_ESC_SOURCE_MODE_INFO[] GetSourceModes(byte[] rawData, uint srcModeIdx, int NumSrcModes)
        {
            DD_CUI_ESC_SOURCE_MODE_INFO[] pSourceModeInfo = new DD_CUI_ESC_SOURCE_MODE_INFO[NumSrcModes];
            try
            {
                uint SrcModeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_SOURCE_MODE_INFO));

                for (int i = 0; i < NumSrcModes; i++)
                {
                    byte[] buffer = new byte[SrcModeSize];
                    Array.Copy(rawData, srcModeIdx, buffer, 0, SrcModeSize);
                    // srcModeIdx is a by-value parameter, so advancing it here does not move the
                    // caller's offset.
                    srcModeIdx += SrcModeSize;
                    pSourceModeInfo[i] = DriverInterface<DD_CUI_ESC_SOURCE_MODE_INFO>.GetStructure(buffer);
                }

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetSourceModes. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return pSourceModeInfo;
        }

        /// <summary>
        /// Same slicing as GetSourceModes, but for timing records: NumTgtModes records of the
        /// timing size, read from tgtModeIdx onward. Entries after a failed copy stay default.
        /// </summary>
        private DD_CUI_ESC_TIMING_INFO[] GetTargetModes(byte[] rawData, uint tgtModeIdx, int NumTgtModes)
        {
            DD_CUI_ESC_TIMING_INFO[] pTimingInfo = new DD_CUI_ESC_TIMING_INFO[NumTgtModes];

            try
            {
                uint TimingSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));

                for (uint i = 0; i < NumTgtModes; i++)
                {
                    byte[] buffer = new byte[TimingSize];
                    Array.Copy(rawData, tgtModeIdx, buffer, 0, TimingSize);
                    tgtModeIdx += TimingSize;
                    pTimingInfo[i] = DriverInterface<DD_CUI_ESC_TIMING_INFO>.GetStructure(buffer);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetTargetModes. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
            return pTimingInfo;
        }

        /// <summary>
        /// Builds one DriverModeInfo for each pair of a source mode and one of its mapped target
        /// indices, so a source with 3 mapped targets adds 3 entries. The source size comes from
        /// VisibleScreenX/Y and every timing field comes from the mapped timing record. ModeTable
        /// is replaced, not appended to. An exception ends the build and keeps the entries added so
        /// far.
        /// </summary>
        private void CreateDriverModeTable(ref DriverModeTable driverModeTable, int NumSrcModes, DD_CUI_ESC_SOURCE_MODE_INFO[] pSourceModeInfo, DD_CUI_ESC_TIMING_INFO[] pTimingInfo)
        {
            try
            {
                // Issues one custom scaling escape per table; its result only affects preset bit 8
                // below.
                CustomScaling customScaling = GetCustomScaling(driverModeTable.displayID);

                driverModeTable.ModeTable = new List<DriverModeInfo>();

                for (int i = 0; i < NumSrcModes; i++)
                {
                    for (int j = 0; j < pSourceModeInfo[i].NumMappedTgtModes; j++)
                    {
                        // MappedTgtModeIndex is an index into pTimingInfo. An index outside that
                        // array throws, and the exception is logged by the catch below.
                        int TimingModeIndex = pSourceModeInfo[i].MappedTgtModeIndex[j];

                        DriverModeInfo modeInfo = new DriverModeInfo();

                        //Source Mode details
                        modeInfo.usSourceX = (ushort)pSourceModeInfo[i].VisibleScreenX;
                        // The cast to ushort keeps only the low 16 bits of the visible size.
                        modeInfo.usSourceY = (ushort)pSourceModeInfo[i].VisibleScreenY;

                        //Target Mode details
                        modeInfo.usRefreshRate = (ushort)pTimingInfo[TimingModeIndex].VRoundedRR;
                        modeInfo.bHasTimingInfo = false;
                        // Only a value of exactly 1 counts as interlaced; any other value is
                        // treated as progressive.
                        modeInfo.bInterlaced = (pTimingInfo[TimingModeIndex].IsInterlaced == 1) ? true : false;

                        //As VRoundedRR for fractional Refresh Rate 23.976 is coming 24, so here reducing it by 1 so it will be 23 only
                        if (GetMediaRRType(pTimingInfo[TimingModeIndex]) == CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL)
                        {
                            // For example, a timing with VRoundedRR 24 that GetMediaRRType
                            // classifies as fractional gets usRefreshRate 23. Integer and
                            // unclassified rates keep the rounded value.
                            modeInfo.usRefreshRate--;
                        }

                        // Preset Mode ( by Default all modes are normal mode, only Preset mode has few bit configured)
                        byte modePreset = 7;

                        // Bit 64 is added only when the source size equals the target active size.
                        // Bit 8 is added only in that case and only if custom scaling is
                        // supported. For example, a 1920x1080 source on a 1920x1080 timing gives
                        // 7|64 = 71, or 79 with custom scaling supported.
                        if (((pTimingInfo[TimingModeIndex].HActive == modeInfo.usSourceX) &&
                            (pTimingInfo[TimingModeIndex].VActive == modeInfo.usSourceY)))
                        {
                            modePreset |= 64;

                            if (customScaling != null && customScaling.bSupported)
                            {
                                modePreset |= 8;
                            }
                        }
                        modeInfo.usCompensation = modePreset;

                        modeInfo.timingInfo = new DCVideoSignalInfo();
                        modeInfo.timingInfo.activeSize.cx = pTimingInfo[TimingModeIndex].HActive;
                        modeInfo.timingInfo.activeSize.cy = pTimingInfo[TimingModeIndex].VActive;
                        modeInfo.timingInfo.totalSize.cx = pTimingInfo[TimingModeIndex].HTotal;
                        modeInfo.timingInfo.totalSize.cy = pTimingInfo[TimingModeIndex].VTotal;

                        modeInfo.timingInfo.pixelRate = pTimingInfo[TimingModeIndex].DotClock;
                        modeInfo.timingInfo.vSyncFreq.numerator = pTimingInfo[TimingModeIndex].DotClock;
                        // The vertical rate is kept as the fraction DotClock / (HTotal * VTotal).
                        // For example, DotClock 148500000, HTotal 2200 and VTotal 1125 give
                        // 148500000 / 2475000 = 60.
                        modeInfo.timingInfo.vSyncFreq.denominator = (pTimingInfo[TimingModeIndex].HTotal * pTimingInfo[TimingModeIndex].VTotal);

                        modeInfo.timingInfo.hSyncFreq.numerator = pTimingInfo[TimingModeIndex].HRefresh;
                        modeInfo.timingInfo.hSyncFreq.denominator = 1;
                        modeInfo.modeID = (uint)pTimingInfo[TimingModeIndex].ModeId.Value;
                        modeInfo.timingInfo.ScanLineOrdering = CoreLibrary.Driver.Native.DCScanLineOrdering.Progressive;
                        if (modeInfo.bInterlaced == true)
                        {
                            // Driver always reports the timing as non-interlaced. API expect propper value for ScanLineOrdering
                            // vSyncFreq  is expected to be set as expected for interlaced mode.
                            modeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Interlaced;
                            // Halving the denominator doubles the reported rate for interlaced
                            // timings. In the example above it becomes 148500000 / 1237500 = 120.
                            if (modeInfo.timingInfo.vSyncFreq.denominator != 0)
                                modeInfo.timingInfo.vSyncFreq.denominator = modeInfo.timingInfo.vSyncFreq.denominator / 2;
                        }

                        // The flag is set to true only after every timing field is filled, and it
                        // is cleared at the start of each entry.
                        modeInfo.bHasTimingInfo = true;
                        driverModeTable.ModeTable.Add(modeInfo);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("CreateDriverModeTable. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Builds one entry per timing record, with no source modes involved. The source size is
        /// taken from the timing's own HActive/VActive, so the preset comparison below matches
        /// whenever those values fit in a ushort. Refresh adjustment, preset bits and timing fields
        /// follow the same rules as the other overload, and ModeTable is replaced in the same way.
        /// </summary>
        private void CreateDriverModeTable(ref DriverModeTable driverModeTable, int NumTargetModes, DD_CUI_ESC_TIMING_INFO[] pTimingInfo)
        {
            try
            {
                // The custom scaling query here also decides whether matching entries get preset
                // bit 8.
                CustomScaling customScaling = GetCustomScaling(driverModeTable.displayID);

                driverModeTable.ModeTable = new List<DriverModeInfo>();

                for (int i = 0; i < NumTargetModes; i++)
                {

                    DriverModeInfo modeInfo = new DriverModeInfo();
                    //Source Mode details
                    modeInfo.usSourceX = (ushort)pTimingInfo[i].HActive;
                    modeInfo.usSourceY = (ushort)pTimingInfo[i].VActive;

                    //Target Mode details
                    modeInfo.usRefreshRate = (ushort)pTimingInfo[i].VRoundedRR;
                    modeInfo.bHasTimingInfo = false;
                    modeInfo.bInterlaced = (pTimingInfo[i].IsInterlaced == 1) ? true : false;

                    //As VRoundedRR for fractional Refresh Rate 23.976 is coming 24, so here reducing it by 1 so it will be 23 only
                    if (GetMediaRRType(pTimingInfo[i]) == CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL)
                    {
                        // A fractional rate lowers the rounded value by one, as in the source-mode
                        // overload.
                        modeInfo.usRefreshRate--;
                    }

                    // Preset Mode ( by Default all modes are normal mode, only Preset mode has few bit configured)
                    byte modePreset = 7;

                    if (((pTimingInfo[i].HActive == modeInfo.usSourceX) &&
                        (pTimingInfo[i].VActive == modeInfo.usSourceY)))
                    {
                        modePreset |= 64;

                        if (customScaling != null && customScaling.bSupported)
                        {
                            modePreset |= 8;
                        }
                    }
                    modeInfo.usCompensation = modePreset;

                    modeInfo.timingInfo = new DCVideoSignalInfo();
                    modeInfo.timingInfo.activeSize.cx = pTimingInfo[i].HActive;
                    modeInfo.timingInfo.activeSize.cy = pTimingInfo[i].VActive;
                    modeInfo.timingInfo.totalSize.cx = pTimingInfo[i].HTotal;
                    modeInfo.timingInfo.totalSize.cy = pTimingInfo[i].VTotal;

                    modeInfo.timingInfo.pixelRate = pTimingInfo[i].DotClock;
                    modeInfo.timingInfo.vSyncFreq.numerator = pTimingInfo[i].DotClock;
                    // This is the same rational vertical rate as in the other overload: pixel
                    // clock over total pixels per frame.
                    modeInfo.timingInfo.vSyncFreq.denominator = (pTimingInfo[i].HTotal * pTimingInfo[i].VTotal);
                    modeInfo.timingInfo.hSyncFreq.numerator = pTimingInfo[i].HRefresh;
                    modeInfo.timingInfo.hSyncFreq.denominator = 1;
                    modeInfo.modeID = (uint)pTimingInfo[i].ModeId.Value;
                    modeInfo.timingInfo.ScanLineOrdering = CoreLibrary.Driver.Native.DCScanLineOrdering.Progressive;
                    if (modeInfo.bInterlaced == true)
                    {
                        // Driver always reports the timing as non-interlaced. API expect propper value for ScanLineOrdering
                        // vSyncFreq  is expected to be set as expected for interlaced mode.
                        modeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Interlaced;
                        // Interlaced entries get their vertical rate doubled through the
                        // denominator, matching the other overload.
                        if (modeInfo.timingInfo.vSyncFreq.denominator != 0)
                            modeInfo.timingInfo.vSyncFreq.denominator = modeInfo.timingInfo.vSyncFreq.denominator / 2;
                    }

                    modeInfo.bHasTimingInfo = true;
                    driverModeTable.ModeTable.Add(modeInfo);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("CreateDriverModeTable. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Sends the caller's pre-sized RAWDATA with the shared header. The trailing true argument
        /// is what separates this call from the plain struct escapes.
        /// </summary>
        private NativeMethods.NTStatus GetRawData(GFX_ESCAPE_HEADER escapeHeader, ref RAWDATA rawData)
        {
            return DriverInterface<RAWDATA>.InvokeDriverEscape(this.AdapterID, escapeHeader, ref rawData, true);
        }

        /// <summary>
        /// Classifies a timing only when its rounded rate is 24, 30, 60 or 100; every other rate
        /// returns NONE. The rate check works on scaled integers: DotClock * 10000, doubled first
        /// for interlaced timings. This is compared with HTotal * VTotal * rate * 9995..10005, a
        /// ±0.05% window. Inside the window the rate is INTEGER. If not, the value is scaled by
        /// 1001/1000; if it then falls inside the window the rate is FRACTIONAL, and otherwise it
        /// is NONE.
        /// </summary>
        private CUI_MEDIA_RR_TYPE GetMediaRRType(DD_CUI_ESC_TIMING_INFO pTimingInfo)
        {
            byte[] IntegerRR = new byte[] { 24, 30, 60, 100 };
            bool bIntegerRR = false;
            int index = 0;

            // The break leaves index on the matching rate, which the window bounds below use.
            for (index = 0; index < IntegerRR.Count(); index++)
            {
                if (pTimingInfo.VRoundedRR == IntegerRR[index])
                {
                    bIntegerRR = true;
                    break;
                }
            }

            if (bIntegerRR == false)
                return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_NONE;

            ulong llVal, llMinDotClock, llMaxDotClock;
            ulong RRmin = (ulong)(IntegerRR[index] * 9995);
            ulong RRmax = (ulong)(IntegerRR[index] * 10005);
            ulong llNum = pTimingInfo.DotClock;
            if (pTimingInfo.IsInterlaced == 1)
            {
                llNum = llNum * 2;
            }

            llNum = llNum * 10000;


            llMinDotClock = (ulong)((pTimingInfo.HTotal * pTimingInfo.VTotal * RRmin));
            llMaxDotClock = (ulong)((pTimingInfo.HTotal * pTimingInfo.VTotal * RRmax));
            if ((llNum >= llMinDotClock) && (llNum <= llMaxDotClock))
            {
                return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_INTEGER;
            }

            // For example, with HTotal 2750, VTotal 1125, rate 24 and DotClock 74175824, llNum
            // 741758240000 is below the minimum 742128750000. Scaled by 1.001 it becomes
            // 742499998240, inside the window up to 742871250000, so the rate is FRACTIONAL.
            llVal = ((llNum * 1001) / 1000);
            if ((llVal >= llMinDotClock) && (llVal <= llMaxDotClock))
            {
                return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL;
            }

            return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_NONE;
        }

        /// <summary>
        /// Asks the driver for details of one target. The struct is returned whatever the status,
        /// with TargetId set from displayID. A failed escape is only logged, so the other fields
        /// may be whatever the call left in them.
        /// </summary>
        private DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS GetDisplayDeviceInfo(int displayID)
        {
            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);

            DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS query = new DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();

            query.TargetId = displayID;

            NativeMethods.NTStatus retValue = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeader, ref query);

            if (retValue != NativeMethods.NTStatus.Success)
                LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayDeviceInfo. Failed:", LogLevel.Error, null, LogFilters.None);

            return query;
        }

        #endregion

        #region GCP Tuner Interface

        /// <summary>
        /// brief   GetRegistryBinary
        /// </summary>
        public NativeMethods.NTStatus GetRegistryBinary(GCPRegAccess regBinary, ref byte[] retValue)
        {

            // All four registry methods start from _escapeHeader and set major code 106 and minor
            // code 0. The action and value type in the argument struct select the operation.
            GFX_ESCAPE_HEADER header = _escapeHeader;
            header.ulMajorEscapeCode = 106u;
            header.uiMinorEscapeCode = 0u;

            // The driver is asked for regBinary.Size bytes, and a 2048-byte buffer is supplied for
            // the reply.
            MISC_ESC_REGISTRY_RW_ARGS data = new MISC_ESC_REGISTRY_RW_ARGS()
            {
                Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_GET_VALUE,
                Type = MISC_ESC_REG_ACCESS_TYPE.REG_BINARY_VALUE,
                eLocation = (MISC_ESC_REG_LOC)regBinary.Location,
                pwszValueName = regBinary.ValueName,
                dwSize = regBinary.Size,
                buffer = new byte[2048]
            };

            NativeMethods.NTStatus status = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref data);
            if (status == NativeMethods.NTStatus.Success)
            {
                // Set Current value
                retValue = new byte[data.dwSize];
                // The result length comes from data.dwSize as it stands after the call. On failure
                // retValue is left unchanged.
                Array.Copy(data.buffer, retValue, data.dwSize);
            }
            return status;
        }

        /// <summary>
        /// brief   GetRegistryDWORD
        /// </summary>
        public NativeMethods.NTStatus GetRegistryDWORD(GCPRegAccess regDword, ref uint retValue)
        {
            GFX_ESCAPE_HEADER header = _escapeHeader;
            header.ulMajorEscapeCode = 106u;
            header.uiMinorEscapeCode = 0u;

            MISC_ESC_REGISTRY_RW_ARGS data = new MISC_ESC_REGISTRY_RW_ARGS()
            {
                Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_GET_VALUE,
                Type = MISC_ESC_REG_ACCESS_TYPE.REG_DWORD_VALUE,
                eLocation = (MISC_ESC_REG_LOC)regDword.Location,
                pwszValueName = regDword.ValueName,
                dwSize = sizeof(UInt32)
            };

            NativeMethods.NTStatus status = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref data);
            if (status == NativeMethods.NTStatus.Success)
            {
                // retValue is written only on success. On failure the caller's value is kept and
                // the status tells them why.
                retValue = data.dwValue;
            }
            return status;

        }

        /// <summary>
        /// To Set GCP Registry Binary
        /// </summary>
        /// <param name="regBinary"> Byte Type Value Structure</param>
        /// <param name="value">Byte Value to Set for Binary Settings</param>
        public NativeMethods.NTStatus SetRegistryBinary(GCPRegAccess regBinary, byte[] value)
        {
            GFX_ESCAPE_HEADER header = _escapeHeader;
            header.ulMajorEscapeCode = 106u;
            header.uiMinorEscapeCode = 0u;

            MISC_ESC_REGISTRY_RW_ARGS data = new MISC_ESC_REGISTRY_RW_ARGS()
            {
                Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_SET_VALUE,
                Type = MISC_ESC_REG_ACCESS_TYPE.REG_BINARY_VALUE,
                eLocation = (MISC_ESC_REG_LOC)regBinary.Location,
                pwszValueName = regBinary.ValueName,
                dwSize = regBinary.Size
                ,
                buffer = new byte[2048]
            };
            // value must hold at least regBinary.Size bytes, and Size must not exceed the
            // 2048-byte buffer; otherwise Array.Copy throws before any escape is sent.
            Array.Copy(value, data.buffer, regBinary.Size);

            return DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref data);
        }

        /// <summary>
        /// To Set GCP Registry DWORD
        /// </summary>
        /// <param name="regDword">uint32 Structure for Registry</param>
        /// <param name="value">values to set</param>
        public NativeMethods.NTStatus SetRegistryDWORD(GCPRegAccess regDword, UInt32 value)
        {
            GFX_ESCAPE_HEADER header = _escapeHeader;
            header.ulMajorEscapeCode = 106u;
            header.uiMinorEscapeCode = 0u;

            MISC_ESC_REGISTRY_RW_ARGS data = new MISC_ESC_REGISTRY_RW_ARGS()
            {
                Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_SET_VALUE,
                Type = MISC_ESC_REG_ACCESS_TYPE.REG_DWORD_VALUE,
                eLocation = (MISC_ESC_REG_LOC)regDword.Location,
                pwszValueName = regDword.ValueName,
                dwSize = sizeof(UInt32),
                dwValue = value
            };

            // Sends the value inline in dwValue with a fixed size of 4 bytes. No buffer is used
            // for DWORD writes.
            return DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref data);
        }
        #endregion

        #region Display Customisarion

        /// <summary>
        /// Reads the current scaling by sending the SET_CUSTOM_SCALING escape with Get = 1. A
        /// non-null CustomScaling is always returned. When the call fails or the driver reports
        /// Supported other than 1, both scaling values are 0 and both flags are false. displayID
        /// comes from the argument struct's TargetId after the call.
        /// </summary>
        public CustomScaling GetCustomScaling(int displayID)
        {
            DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS customScalingArgs = new DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS()
            {
                CustomScalingX = 0,
                CustomScalingY = 0,
                Enable = 0,
                Get = 1,
                TargetId = displayID
            };

            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_SET_CUSTOM_SCALING);

            NativeMethods.NTStatus retValue = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS>.InvokeDriverEscape(this.AdapterID, escapeHeader, ref customScalingArgs);

            CustomScaling customScaling = new CustomScaling();

            if (retValue == NativeMethods.NTStatus.Success && (customScalingArgs.Supported == 1))
            {
                customScaling.displayID = customScalingArgs.TargetId;
                customScaling.customScalingX = customScalingArgs.CustomScalingX;
                customScaling.customScalingY = customScalingArgs.CustomScalingY;
                customScaling.bSupported = true;
                customScaling.bEnabled = customScalingArgs.Enable == 1 ? true : false;
            }

            else
            {
                customScaling.displayID = customScalingArgs.TargetId;
                customScaling.customScalingX = 0;
                customScaling.customScalingY = 0;
                customScaling.bSupported = false;
                customScaling.bEnabled = false;
            }

            return customScaling;

        }

        /// <summary>
        /// Writes scaling with the same escape and Get = 0. customScalingX/Y are cast to byte, so
        /// only their low 8 bits reach the driver. A null scaling is logged and raises
        /// ArgumentNullException before any escape is made.
        /// </summary>
        public NativeMethods.NTStatus SetCustomScaling(CustomScaling scaling, ScalingOps scalingOps)
        {

            if (scaling == null)
            {
                LoggingServices.Instance.WriteLine<NativeMethods.NTStatus>("SetCustomScaling. Null", LogLevel.Error, null, LogFilters.None);
                throw new ArgumentNullException("scaling");
            }

            DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS customScalingArgs = new DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS()
            {
                Get = 0,
                TargetId = scaling.displayID,
                CustomScalingX = (byte)scaling.customScalingX,
                CustomScalingY = (byte)scaling.customScalingY
            };

            // Apply and Enable enable the scaling. Every other operation sends Enable = 0.
            customScalingArgs.Enable = (scalingOps == ScalingOps.Apply) || (scalingOps == ScalingOps.Enable) ? (byte)1 : (byte)0;

            GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_SET_CUSTOM_SCALING);

            NativeMethods.NTStatus retValue = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_SCALING_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref customScalingArgs);

            return retValue;
        }
        #endregion
        public string GetLockDisplayConfigData()
        {
            return null;
        }
        public string SetLockDisplayConfigData(string data)
        {
            return null;
        }
    }
}
