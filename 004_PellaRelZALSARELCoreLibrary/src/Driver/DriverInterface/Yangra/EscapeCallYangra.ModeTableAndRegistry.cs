/*
 * Reads a display's mode list from the graphics driver through escape calls, and reads or writes
 * driver registry values the same way. QueryModeTable fills the query arguments and
 * QueryModeTableEscapeCall runs two escapes: the first returns the mode counts, and the second
 * fills a buffer sized from those counts. GetTargetModes and GetSourceModes cut that buffer into
 * fixed-size records. CreateDriverModeTable then turns the records into DriverModeInfo entries,
 * using GetMediaRRType to mark fractional refresh rates. The four registry methods each send one
 * request with major code 106 and minor code 0, differing only in action, value type and payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
	public partial class EscapeCallYangra : IEscapeInterface
	{
		/// <summary>
		/// Returns the status of the escape calls; driverModeTable.ModeTable is rebuilt only when
		/// they succeed, and any exception is logged and the last status returned.
		/// </summary>
		public NTStatus QueryModeTable(ref DriverModeTable driverModeTable, List<PinnedDisplay> pinnedDisplays)
		{
			NTStatus ntStatus = NTStatus.CommandFailed;
			try
			{
				// The query carries room for eight pinned-mode entries.
				DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTableArgs = new DD_CUI_ESC_QUERY_MODE_TABLE_ARGS
				{
					ModeInfo = new DD_CUI_ESC_PINNED_MODE_INFO[8]
				};

				// With zero or one pinned display (or null), only entry 0 is filled, targeting
				// driverModeTable.displayID.
				if (pinnedDisplays != null && pinnedDisplays.Count > 1)
				{
					GetPinModeInfo(ref modeTableArgs, driverModeTable, pinnedDisplays);
				}
				else
				{
					modeTableArgs.ModeInfo[0].TgtID = (uint)driverModeTable.displayID;
				}

				RAWDATA rawData = default(RAWDATA);
				// On success, modeTableArgs holds the counts read back from the head of rawData
				// and rawData holds the whole reply.
				ntStatus = QueryModeTableEscapeCall(ref modeTableArgs, ref rawData);
				if (ntStatus == NTStatus.Success)
				{
					// The buffer is laid out as the args struct, then NumTgtModes timing records,
					// then NumSrcModes source records, so source records start after all timing
					// records.
					uint argsSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_QUERY_MODE_TABLE_ARGS));
					uint timingSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));
					uint offset = argsSize;
					uint tgtModeIdx = offset;
					uint srcModeIdx = offset + timingSize * modeTableArgs.NumTgtModes;
					DD_CUI_ESC_TIMING_INFO[] targetModes = GetTargetModes(rawData.rawData, tgtModeIdx, (int)modeTableArgs.NumTgtModes);
					DD_CUI_ESC_SOURCE_MODE_INFO[] sourceModes = GetSourceModes(rawData.rawData, srcModeIdx, (int)modeTableArgs.NumSrcModes);
					// When the driver reports no source modes, each target timing becomes its own
					// entry; otherwise source modes are expanded through their mapped target
					// indexes.
					if (modeTableArgs.NumSrcModes == 0)
					{
						CreateDriverModeTable(ref driverModeTable, (int)modeTableArgs.NumTgtModes, targetModes);
					}
					else
					{
						CreateDriverModeTable(ref driverModeTable, (int)modeTableArgs.NumSrcModes, sourceModes, targetModes);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("Gen11QueryModeTable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}

			return ntStatus;
		}

		public DCVideoSignalInfo? GetDisplayTiming(int displayID, int width, int height, int refreshRate, bool bInterlaced)
		{
			return default(DCVideoSignalInfo?);
		}

		/// <summary>
		/// Two escapes are needed: the first learns NumSrcModes and NumTgtModes, and the second
		/// fetches the variable-length payload into a buffer sized from them.
		/// </summary>
		private NTStatus QueryModeTableEscapeCall(ref DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable, ref RAWDATA modeRawData)
		{
			NTStatus ntStatus = NTStatus.CommandFailed;
			try
			{
				GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_MODE_TABLE);
				ntStatus = DriverInterface<DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref modeTable);
				if (ntStatus == NTStatus.Success)
				{
					uint argsSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_QUERY_MODE_TABLE_ARGS));
					uint sourceModeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_SOURCE_MODE_INFO));
					uint timingSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));
					modeRawData = default(RAWDATA);
					// Example: 3 source modes and 5 target modes give argsSize + 3 *
					// sourceModeSize + 5 * timingSize bytes.
					modeRawData.dwSize = argsSize + sourceModeSize * modeTable.NumSrcModes + timingSize * modeTable.NumTgtModes;
					modeRawData.rawData = new byte[modeRawData.dwSize];
					byte[] byteArray = DriverInterface<DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetByteArray(modeTable);
					// The args header is written at the start of the buffer before the second
					// escape is sent.
					Array.Copy(byteArray, 0L, modeRawData.rawData, 0L, argsSize);
					ntStatus = GetRawData(escapeHeader, ref modeRawData);
					if (ntStatus == NTStatus.Success)
					{
						// After the second escape, the header at the start of the buffer is read
						// back into modeTable so the caller sees the driver's counts.
						Array.Copy(modeRawData.rawData, 0L, byteArray, 0L, argsSize);
						modeTable = DriverInterface<DD_CUI_ESC_QUERY_MODE_TABLE_ARGS>.GetStructure(byteArray);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("QueryModeTableEscapeCall. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ntStatus;
		}

		/// <summary>
		/// Reads NumSrcModes records one after another from srcModeIdx; if a read runs past the end
		/// of rawData, the exception is logged and the rest of the array stays default.
		/// </summary>
		private DD_CUI_ESC_SOURCE_MODE_INFO[] GetSourceModes(byte[] rawData, uint srcModeIdx, int NumSrcModes)
		{
			DD_CUI_ESC_SOURCE_MODE_INFO[] sourceModes = new DD_CUI_ESC_SOURCE_MODE_INFO[NumSrcModes];
			try
			{
				uint modeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_SOURCE_MODE_INFO));
				for (int i = 0; i < NumSrcModes; i++)
				{
					byte[] buffer = new byte[(int)modeSize];
					// Each record is copied into its own buffer of exactly one struct's size
					// before being converted, and the offset then moves on by that size.
					Array.Copy(rawData, (long)((ulong)srcModeIdx), buffer, 0L, (long)((ulong)modeSize));
					srcModeIdx += modeSize;
					sourceModes[i] = DriverInterface<DD_CUI_ESC_SOURCE_MODE_INFO>.GetStructure(buffer);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetSourceModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}

			return sourceModes;
		}

		/// <summary>
		/// Same record-by-record reading as GetSourceModes, for timing records starting at
		/// tgtModeIdx.
		/// </summary>
		private DD_CUI_ESC_TIMING_INFO[] GetTargetModes(byte[] rawData, uint tgtModeIdx, int NumTgtModes)
		{
			DD_CUI_ESC_TIMING_INFO[] targetModes = new DD_CUI_ESC_TIMING_INFO[NumTgtModes];
			try
			{
				uint modeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_TIMING_INFO));
				for (uint i = 0u; i < NumTgtModes; i += 1u)
				{
					byte[] buffer = new byte[(int)modeSize];
					Array.Copy(rawData, (long)((ulong)tgtModeIdx), buffer, 0L, (long)((ulong)modeSize));
					tgtModeIdx += modeSize;
					targetModes[(int)i] = DriverInterface<DD_CUI_ESC_TIMING_INFO>.GetStructure(buffer);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetTargetModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}

			return targetModes;
		}

		/// <summary>
		/// Each source mode produces one entry per mapped target mode, so 2 source modes with 3
		/// mappings each give 6 entries. ModeTable is replaced, not appended to, and an exception
		/// midway leaves it partly filled.
		/// </summary>
		private void CreateDriverModeTable(ref DriverModeTable driverModeTable, int NumSrcModes, DD_CUI_ESC_SOURCE_MODE_INFO[] pSourceModeInfo, DD_CUI_ESC_TIMING_INFO[] pTimingInfo)
		{
			try
			{
				// The custom scaling flag is read once per table and applies to every entry.
				CustomScaling customScaling = GetCustomScaling(driverModeTable.displayID);
				driverModeTable.ModeTable = new List<DriverModeInfo>();
				for (int i = 0; i < NumSrcModes; i++)
				{
					// MappedTgtModeIndex values index into pTimingInfo, so the size and refresh
					// rate come from the source mode while the timing comes from the mapped
					// target.
					for (int j = 0; j < pSourceModeInfo[i].NumMappedTgtModes; j++)
					{
						int tgtIdx = pSourceModeInfo[i].MappedTgtModeIndex[j];
						DriverModeInfo driverModeInfo = default(DriverModeInfo);
						driverModeInfo.usSourceX = (ushort)pSourceModeInfo[i].VisibleScreenX;
						driverModeInfo.usSourceY = (ushort)pSourceModeInfo[i].VisibleScreenY;
						driverModeInfo.usRefreshRate = (ushort)pTimingInfo[tgtIdx].VRoundedRR;
						driverModeInfo.bHasTimingInfo = false;
						driverModeInfo.bInterlaced = (pTimingInfo[tgtIdx].IsInterlaced == 1U);
						// A fractional rate lowers the rounded rate by one, so a 59.94 Hz timing
						// reported as 60 is stored as 59.
						if (GetMediaRRType(pTimingInfo[tgtIdx]) == CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL)
						{
							driverModeInfo.usRefreshRate -= 1;
						}
						driverModeInfo.usCompensation = 7;

						// Compensation gains bit 64, and bit 8 when custom scaling is supported,
						// only when the target's active size equals the source size.
						if (pTimingInfo[tgtIdx].HActive == (uint)driverModeInfo.usSourceX && pTimingInfo[tgtIdx].VActive == (uint)driverModeInfo.usSourceY)
						{
							driverModeInfo.usCompensation |= 64;
							if (customScaling != null && customScaling.bSupported)
							{
								driverModeInfo.usCompensation |= 8;
							}
						}
						driverModeInfo.timingInfo = default(DCVideoSignalInfo);
						driverModeInfo.timingInfo.activeSize.cx = pTimingInfo[tgtIdx].HActive;
						driverModeInfo.timingInfo.activeSize.cy = pTimingInfo[tgtIdx].VActive;
						driverModeInfo.timingInfo.totalSize.cx = pTimingInfo[tgtIdx].HTotal;
						driverModeInfo.timingInfo.totalSize.cy = pTimingInfo[tgtIdx].VTotal;
						driverModeInfo.timingInfo.pixelRate = pTimingInfo[tgtIdx].DotClock;
						driverModeInfo.timingInfo.vSyncFreq.numerator = pTimingInfo[tgtIdx].DotClock;
						// The vertical rate is DotClock / (HTotal * VTotal); for example 148500000
						// / (2200 * 1125) = 60.
						driverModeInfo.timingInfo.vSyncFreq.denominator = pTimingInfo[tgtIdx].HTotal * pTimingInfo[tgtIdx].VTotal;
						driverModeInfo.timingInfo.hSyncFreq.numerator = pTimingInfo[tgtIdx].HRefresh;
						driverModeInfo.timingInfo.hSyncFreq.denominator = 1U;
						driverModeInfo.modeID = pTimingInfo[tgtIdx].ModeId.Value;
						driverModeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
						// For interlaced timings the denominator is halved, doubling the derived
						// rate, e.g. 2475000 becomes 1237500; a zero denominator is left
						// unchanged.
						if (driverModeInfo.bInterlaced)
						{
							driverModeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Interlaced;
							if (driverModeInfo.timingInfo.vSyncFreq.denominator != 0U)
							{
								driverModeInfo.timingInfo.vSyncFreq.denominator /= 2U;
							}
						}
						driverModeInfo.bHasTimingInfo = true;
						driverModeTable.ModeTable.Add(driverModeInfo);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("CreateDriverModeTable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}

		}

		/// <summary>
		/// Builds one entry per target timing, taking the source size straight from the timing's
		/// active size; otherwise the fields are set as in the other overload.
		/// </summary>
		private void CreateDriverModeTable(ref DriverModeTable driverModeTable, int NumTargetModes, DD_CUI_ESC_TIMING_INFO[] pTimingInfo)
		{
			try
			{
				CustomScaling customScaling = GetCustomScaling(driverModeTable.displayID);
				driverModeTable.ModeTable = new List<DriverModeInfo>();
				for (int i = 0; i < NumTargetModes; i++)
				{
					DriverModeInfo driverModeInfo = default(DriverModeInfo);
					driverModeInfo.usSourceX = (ushort)pTimingInfo[i].HActive;
					driverModeInfo.usSourceY = (ushort)pTimingInfo[i].VActive;
					driverModeInfo.usRefreshRate = (ushort)pTimingInfo[i].VRoundedRR;
					driverModeInfo.bHasTimingInfo = false;
					driverModeInfo.bInterlaced = (pTimingInfo[i].IsInterlaced == 1U);
					if (GetMediaRRType(pTimingInfo[i]) == CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL)
					{
						driverModeInfo.usRefreshRate -= 1;
					}
					driverModeInfo.usCompensation = 7; //default

					if (pTimingInfo[i].HActive == (uint)driverModeInfo.usSourceX && pTimingInfo[i].VActive == (uint)driverModeInfo.usSourceY)
					{
						driverModeInfo.usCompensation |= 64; //Native mode
						if (customScaling != null && customScaling.bSupported)
						{
							driverModeInfo.usCompensation |= 8; //Internal scaling
						}
					}
					driverModeInfo.timingInfo = default(DCVideoSignalInfo);
					driverModeInfo.timingInfo.activeSize.cx = pTimingInfo[i].HActive;
					driverModeInfo.timingInfo.activeSize.cy = pTimingInfo[i].VActive;
					driverModeInfo.timingInfo.totalSize.cx = pTimingInfo[i].HTotal;
					driverModeInfo.timingInfo.totalSize.cy = pTimingInfo[i].VTotal;
					driverModeInfo.timingInfo.pixelRate = pTimingInfo[i].DotClock;
					driverModeInfo.timingInfo.vSyncFreq.numerator = pTimingInfo[i].DotClock;
					driverModeInfo.timingInfo.vSyncFreq.denominator = pTimingInfo[i].HTotal * pTimingInfo[i].VTotal;
					driverModeInfo.timingInfo.hSyncFreq.numerator = pTimingInfo[i].HRefresh;
					driverModeInfo.timingInfo.hSyncFreq.denominator = 1U;
					driverModeInfo.modeID = pTimingInfo[i].ModeId.Value;
					driverModeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Progressive;
					if (driverModeInfo.bInterlaced)
					{
						driverModeInfo.timingInfo.ScanLineOrdering = DCScanLineOrdering.Interlaced;
						if (driverModeInfo.timingInfo.vSyncFreq.denominator != 0U)
						{
							driverModeInfo.timingInfo.vSyncFreq.denominator /= 2U;
						}
					}
					driverModeInfo.bHasTimingInfo = true;
					driverModeTable.ModeTable.Add(driverModeInfo);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("CreateDriverModeTable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
		}

		/// <summary>
		/// Sends the raw buffer on the same escape header; the driver fills rawData.rawData in
		/// place.
		/// </summary>
		private NTStatus GetRawData(GFX_ESCAPE_HEADER escapeHeader, ref RAWDATA rawData)
		{
			NTStatus ntStatus = NTStatus.InvalidDisplayAdapter;
			ntStatus = DriverInterface<RAWDATA>.InvokeDriverEscape(AdapterID, escapeHeader, ref rawData, true);

			return ntStatus;
		}

		/// <summary>
		/// Classifies the timing as integer, fractional (rate divided by 1.001) or neither, but
		/// only when its rounded rate is one of the listed media rates.
		/// </summary>
		private CUI_MEDIA_RR_TYPE GetMediaRRType(DD_CUI_ESC_TIMING_INFO pTimingInfo)
		{
			byte[] mediaRates = new byte[] { 24, 30, 60, 100 };
			bool found = false;
			int idx = 0;
			for (; idx < ((IEnumerable<byte>)mediaRates).Count<byte>(); idx++)
			{
				if (mediaRates[idx] == pTimingInfo.VRoundedRR)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_NONE;
			}
			// The window is ±0.05% around the rate, scaled by 10000 so the test stays in integer
			// arithmetic.
			ulong lowerFactor = mediaRates[idx] * 9995U;
			ulong upperFactor = mediaRates[idx] * 10005U;
			ulong scaledClock = pTimingInfo.DotClock;
			// Interlaced timings have their clock doubled before the comparison.
			if (pTimingInfo.IsInterlaced == 1U)
			{
				scaledClock *= 2UL;
			}
			scaledClock *= 10000UL;
			ulong lowerBound = pTimingInfo.HTotal * pTimingInfo.VTotal * lowerFactor;
			ulong upperBound = pTimingInfo.HTotal * pTimingInfo.VTotal * upperFactor;
			// Example at 60 Hz, HTotal 2200, VTotal 1125: the bounds are 1484257500000 and
			// 1485742500000, and DotClock 148500000 scales to 1485000000000, so the rate is
			// integer.
			if (scaledClock >= lowerBound && scaledClock <= upperBound)
			{
				return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_INTEGER;
			}
			// Example: DotClock 148351648 scales to 1483516480000, below the window; multiplied by
			// 1.001 it becomes 1484999996480, inside the window, so the rate is fractional.
			ulong fractionalClock = scaledClock * 1001UL / 1000UL;
			if (fractionalClock >= lowerBound && fractionalClock <= upperBound)
			{
				return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_FRACTIONAL;
			}
			return CUI_MEDIA_RR_TYPE.CUI_MEDIA_RR_NONE;
		}

		/// <summary>
		/// Returns the arguments even when the escape fails, after logging, so the caller gets
		/// whatever the struct held at that point.
		/// </summary>
		private DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS GetDisplayDeviceInfo(int displayID)
		{
			NTStatus ntStatus = NTStatus.CommandFailed;
			GFX_ESCAPE_HEADER escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_QUERY_DISPLAY_DETAILS);
			DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS displayDetailsArgs = default(DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS);
			displayDetailsArgs.TargetId = displayID;
			ntStatus = DriverInterface<DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref displayDetailsArgs);
			if (ntStatus != NTStatus.Success)
			{
				LoggingServices.Instance.WriteLine<EscapeCallYangra>("GetDisplayDeviceInfo. Failed:",LogLevel.Error);
			}
			return displayDetailsArgs;
		}

		/// <summary>
		/// retValue is replaced only on success, with dwSize bytes taken from the 2048-byte reply
		/// buffer.
		/// </summary>
		public NTStatus GetRegistryBinary(GCPRegAccess regBinary, ref byte[] retValue)
		{
			NTStatus ntStatus = NTStatus.NotSupported;
			GFX_ESCAPE_HEADER escapeHeader = _escapeHeader;
			escapeHeader.ulMajorEscapeCode = 106U;
			escapeHeader.uiMinorEscapeCode = 0U;
			// dwSize carries the requested length in and the returned length out.
			MISC_ESC_REGISTRY_RW_ARGS registryArgs = new MISC_ESC_REGISTRY_RW_ARGS
			{
				Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_GET_VALUE,
				Type = MISC_ESC_REG_ACCESS_TYPE.REG_BINARY_VALUE,
				eLocation = (MISC_ESC_REG_LOC)regBinary.Location,
				pwszValueName = regBinary.ValueName,
				dwSize = regBinary.Size,
				buffer = new byte[2048]
			};
			ntStatus = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref registryArgs);
			if (ntStatus == NTStatus.Success)
			{
				retValue = new byte[registryArgs.dwSize];
				Array.Copy(registryArgs.buffer, retValue, registryArgs.dwSize);
			}
			return ntStatus;
		}

		/// <summary>
		/// retValue is left unchanged unless the escape succeeds.
		/// </summary>
		public NTStatus GetRegistryDWORD(GCPRegAccess regDword, ref uint retValue)
		{
			NTStatus ntStatus = NTStatus.NotSupported;
			GFX_ESCAPE_HEADER escapeHeader = _escapeHeader;
			escapeHeader.ulMajorEscapeCode = 106U;
			escapeHeader.uiMinorEscapeCode = 0U;
			MISC_ESC_REGISTRY_RW_ARGS registryArgs = new MISC_ESC_REGISTRY_RW_ARGS
			{
				Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_GET_VALUE,
				Type = MISC_ESC_REG_ACCESS_TYPE.REG_DWORD_VALUE,
				eLocation = (MISC_ESC_REG_LOC)regDword.Location,
				pwszValueName = regDword.ValueName,
				dwSize = 4u
			};
			ntStatus = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref registryArgs);
			if (ntStatus == NTStatus.Success)
			{
				retValue = registryArgs.dwValue;
			}
			return ntStatus;
		}

		/// <summary>
		/// value must hold at least regBinary.Size bytes and Size can be at most 2048, or
		/// Array.Copy throws before the escape is sent; that exception is not caught here.
		/// </summary>
		public NTStatus SetRegistryBinary(GCPRegAccess regBinary, byte[] value)
		{
			NTStatus ntStatus = NTStatus.NotSupported;
			GFX_ESCAPE_HEADER escapeHeader = _escapeHeader;
			escapeHeader.ulMajorEscapeCode = 106U;
			escapeHeader.uiMinorEscapeCode = 0U;
			MISC_ESC_REGISTRY_RW_ARGS registryArgs = new MISC_ESC_REGISTRY_RW_ARGS
			{
				Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_SET_VALUE,
				Type = MISC_ESC_REG_ACCESS_TYPE.REG_BINARY_VALUE,
				eLocation = (MISC_ESC_REG_LOC)regBinary.Location,
				pwszValueName = regBinary.ValueName,
				dwSize = regBinary.Size,
				buffer = new byte[2048]
			};
			Array.Copy(value, registryArgs.buffer, regBinary.Size);
			ntStatus = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref registryArgs);
			return ntStatus;
		}

		/// <summary>
		/// Writes a 4-byte value passed in dwValue, and returns the escape status without further
		/// checks.
		/// </summary>
		public NTStatus SetRegistryDWORD(GCPRegAccess regDword, uint value)
		{
			NTStatus ntStatus = NTStatus.NotSupported;
			GFX_ESCAPE_HEADER escapeHeader = _escapeHeader;
			escapeHeader.ulMajorEscapeCode = 106U;
			escapeHeader.uiMinorEscapeCode = 0U;
			MISC_ESC_REGISTRY_RW_ARGS registryArgs = new MISC_ESC_REGISTRY_RW_ARGS
			{
				Action = MISC_ESC_REG_ACCESS_ACTION.MISC_REG_SET_VALUE,
				Type = MISC_ESC_REG_ACCESS_TYPE.REG_DWORD_VALUE,
				eLocation = (MISC_ESC_REG_LOC)regDword.Location,
				pwszValueName = regDword.ValueName,
				dwSize = 4u,
				dwValue = value
			};
			ntStatus = DriverInterface<MISC_ESC_REGISTRY_RW_ARGS>.InvokeDriverEscape(AdapterID, escapeHeader, ref registryArgs);
			return ntStatus;
		}
	}
}
