/*
 * Sends an ambient light reading to the graphics driver of one adapter, and turns the LACE power
 * feature on in the same request. SetLaceLUX runs the sequence. DetectHardware first queries the
 * escape interface version and stores it in the static _escapeHeader. The power-conservation
 * settings are then read with a GET, edited so LACE is marked supported and enabled, and written
 * back with a SET that carries the lux value. Every request header comes from GetDisplayHeader,
 * and every driver call goes through DriverInterface.InvokeDriverEscape with this instance's
 * AdapterId.
 */
using Shared;
using System.Runtime.InteropServices;
using ControlApi;

namespace PellaRel.ZALSAREL.WinService.LACE.Driver
{
    internal class DriverCommunication
    {
        /// <summary>
        /// Static, so every instance shares it. DetectHardware rewrites its version fields on each
        /// SetLaceLUX, and GetDisplayHeader reads them, so a header carries whatever the most
        /// recent detection in the process left here.
        /// </summary>
        private static GFX_ESCAPE_HEADER _escapeHeader;

        /// <summary>
        /// TGL GOP display porting changes require the Adapter and Display ID for the display we are
        /// fetching data for, otherwise nothing will work.
        /// </summary>
        public LUID AdapterId { get;set; }

        public DriverCommunication(LUID adapterId)
        {
            AdapterId = adapterId;
        }

        /// <summary>
        /// Returns true only when the final SET escape reports Success. A failed version query
        /// returns false before any power-conservation call is made.
        /// </summary>
        public bool SetLaceLUX(uint reading)
        {
            // This must come first because it refreshes the versions that GetDisplayHeader copies
            // into both later requests. On failure it still stores fallback versions, but this
            // method stops anyway.
            var ntStatus = DetectHardware();
            if (ntStatus != NativeMethods.NTStatus.Success)
            {
                Logger.Instance.Error($"{nameof(SetLaceLUX)}. Can't detect hardware. ErrorCode: {ntStatus}");
                return false;
            }

            try
            {
                var arg = new COM_ESC_POWER_CONSERVATION_ARGS
                {
                    OldVersion = 0,
                    Operation = PWRCONS_OPERATION.PWRCONS_OP_ALS_SETTINGS,
                    OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_GET,
                };

                // Get initial data first
                _ = GetPowerConservationData(ref arg);

                // Then set LACE to true in supported and enabled receptions
                SetLaceToTrue(ref arg);

                // Finally update LUX value
                arg.Operation = PWRCONS_OPERATION.PWRCONS_OP_ALS_SETTINGS;
                // Reusing the struct filled by the GET sends back the driver's own settings, with
                // only the LACE bits and the ambient light fields changed.
                arg.OpType = PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET;
                arg.OpParameters.AmbientLightParam.Lux = reading;
                arg.OpParameters.AmbientLightParam.AlsOperation = 1;
                ntStatus = SetPowerConservationData(ref arg);

            }
            catch (Exception ex)
            {
                Logger.Instance.Exception($"{nameof(SetLaceLUX)}", ex);
            }
            return ntStatus == NativeMethods.NTStatus.Success;
        }



        /// <summary>
        /// The driver's reply overwrites powerConserveData in place, and the struct's Operation and
        /// OpType select what is reported. The status is returned unchanged; a failure is only
        /// logged.
        /// </summary>
        public NativeMethods.NTStatus GetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConserveData)
        {
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION);  
            var ntStatus = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterId, escapeHeader, ref powerConserveData);

            if (ntStatus != NativeMethods.NTStatus.Success)
            {
                Logger.Instance.Error($"{nameof(GetPowerConservationData)}. Can't invoke driver escape. ErrorCode: {ntStatus}");
                return ntStatus;
            }
            return ntStatus;
        }

        /// <summary>
        /// Edits arg in place. Each mask is decoded into flags, LACE is set, and the mask is
        /// rebuilt. Only bits 1 to 15 survive that round trip, so bit 0 and any bits above 15 come
        /// back cleared. An exception is logged, and any mask not yet rewritten keeps its old
        /// value.
        /// </summary>
        private void SetLaceToTrue(ref COM_ESC_POWER_CONSERVATION_ARGS arg)
        {
            try
            {
                // Mark the LACE feature as supported
                PowerFeatures supported = ParsePowerFeatures(arg.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures);
                // SetBitPowerFeatures forces the bitType bit from val whatever this flag holds, so
                // bit 2 ends up set either way. Example: 0x0012 (DPST and FBC) becomes 0x0016.
                supported.LACE = true;
                arg.OpParameters.FeatureSettingsParam.Policy.Supported.PowerFeatures = SetBitPowerFeatures(supported, true, PowerFeatureTypes.LACE);

                // Mark the LACE feature as enabled
                PowerFeatures enabled = ParsePowerFeatures(arg.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures);
                enabled.LACE = true;
                arg.OpParameters.FeatureSettingsParam.Policy.Enabled.PowerFeatures = SetBitPowerFeatures(enabled, true, PowerFeatureTypes.LACE);
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception($"{nameof(SetLaceToTrue)}", ex);
            }
        }

        /// <summary>
        /// Makes the same escape call as GetPowerConservationData with an identical header. The SET
        /// direction comes only from powerConserveData.OpType.
        /// </summary>
        private NativeMethods.NTStatus SetPowerConservationData(ref COM_ESC_POWER_CONSERVATION_ARGS powerConserveData)
        {
            var escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_POWER_CONSERVATION);
            var ntStatus = DriverInterface<COM_ESC_POWER_CONSERVATION_ARGS>.InvokeDriverEscape(AdapterId, escapeHeader, ref powerConserveData);

            if (ntStatus != NativeMethods.NTStatus.Success)
            {
                Logger.Instance.Error($"{nameof(SetPowerConservationData)}. Can't set power conservation data. ErrorCode: {ntStatus}");
            }
            return ntStatus;
        }

        /// <summary>
        /// Builds a fresh header from the cached versions plus the requested minor code. The major
        /// code is fixed at 1, and _escapeHeader's own code fields are not used.
        /// </summary>
        private GFX_ESCAPE_HEADER GetDisplayHeader(DD_ESCAPE_FUNC functionMinorCode)
        {
            return new GFX_ESCAPE_HEADER
            {
                usEscapeVersion = _escapeHeader.usEscapeVersion,
                usFileVersion = _escapeHeader.usFileVersion,
                ulMajorEscapeCode = 1,
                uiMinorEscapeCode = (uint)functionMinorCode,
            };
        }

        /// <summary>
        /// Caches the driver's escape versions in _escapeHeader. On failure it stores fixed
        /// fallback versions so that later headers still carry values, and it still returns the
        /// failing status.
        /// </summary>
        private NativeMethods.NTStatus DetectHardware()
        {
            var arg = new CUI_ESC_GET_VERSION_ARGS();
            var ntStatus = GetEscapeVersion(ref arg);
            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                _escapeHeader.usFileVersion = arg.FileVersion;
                _escapeHeader.usEscapeVersion = arg.EscapeVersion;
            }
            else
            {
                _escapeHeader.usFileVersion = 2;
                _escapeHeader.usEscapeVersion = 1;
            }

            _escapeHeader.ulMajorEscapeCode = 1;
            _escapeHeader.uiMinorEscapeCode = 1;
            return ntStatus;
        }

        /// <summary>
        /// The version request is itself built through GetDisplayHeader, so it carries the versions
        /// cached by the previous detection, or the struct's default field values on the first call
        /// in the process. escapeOp is written only on Success.
        /// </summary>
        private NativeMethods.NTStatus GetEscapeVersion(ref CUI_ESC_GET_VERSION_ARGS escapeOp)
        {
            var escapeHeader = new GFX_ESCAPE_HEADER();
            var arg = new DD_CUI_ESC_GET_VERSION_ARGS();

            escapeHeader = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_VERSION);
            var ntStatus = DriverInterface<DD_CUI_ESC_GET_VERSION_ARGS>.InvokeDriverEscape(AdapterId, escapeHeader, ref arg);

            if (ntStatus == NativeMethods.NTStatus.Success)
            {
                escapeOp.FileVersion = arg.FileVer;
                escapeOp.EscapeVersion = arg.EscapeVer;
            }

            return ntStatus;
        }

        /// <summary>
        /// Sample code to convert the hex to PowerFeatures structure bit-wise
        /// </summary>
        private static PowerFeatures ParsePowerFeatures(int Value)
        {
            // Bit n sets the flag whose PowerFeatureTypes ordinal is n, so DPST is bit 1 and SLPM
            // is bit 15. Bit 0 and bits 16 and up are ignored. Example: 0x0012 gives DPST and FBC
            // true and all other flags false.
            return new PowerFeatures
            {
                DPST = ((Value & (1 << 1)) != 0),
                LACE = ((Value & (1 << 2)) != 0),
                CXSR = ((Value & (1 << 3)) != 0),
                FBC = ((Value & (1 << 4)) != 0),
                GSV = ((Value & (1 << 5)) != 0),
                DPS = ((Value & (1 << 6)) != 0),
                RS = ((Value & (1 << 7)) != 0),
                PSR = ((Value & (1 << 8)) != 0),
                IPS = ((Value & (1 << 9)) != 0),
                SS = ((Value & (1 << 10)) != 0),
                DFPS = ((Value & (1 << 11)) != 0),
                ADT = ((Value & (1 << 12)) != 0),
                PVQC = ((Value & (1 << 13)) != 0),
                DCC = ((Value & (1 << 14)) != 0),
                SLPM = ((Value & (1 << 15)) != 0),
            };

        }

        /// <summary>
        /// Sample code to convert the PowerFeatures structure into hex bitmap
        /// </summary>
        private ushort SetBitPowerFeatures(PowerFeatures powerFeatures, bool val, PowerFeatureTypes bitType)
        {
            // Rebuilds the mask from all fifteen flags, each shifted by its PowerFeatureTypes
            // ordinal; the flag named by bitType takes val instead of its struct value. The
            // largest possible result is 0xFFFE, so the checked casts cannot overflow. Example:
            // DPST and FBC set, with bitType LACE and val true, gives 2 | 4 | 16 = 0x16.
            ushort result = 0;

            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.DPST) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.DPST) : ((powerFeatures.DPST) ? 1 : 0) << (int)PowerFeatureTypes.DPST)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.LACE) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.LACE) : ((powerFeatures.LACE) ? 1 : 0) << (int)PowerFeatureTypes.LACE)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.CXSR) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.CXSR) : ((powerFeatures.CXSR) ? 1 : 0) << (int)PowerFeatureTypes.CXSR)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.FBC) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.FBC) : ((powerFeatures.FBC) ? 1 : 0) << (int)PowerFeatureTypes.FBC)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.GSV) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.GSV) : ((powerFeatures.GSV) ? 1 : 0) << (int)PowerFeatureTypes.GSV)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.DPS) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.DPS) : ((powerFeatures.DPS) ? 1 : 0) << (int)PowerFeatureTypes.DPS)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.RS) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.RS) : ((powerFeatures.RS) ? 1 : 0) << (int)PowerFeatureTypes.RS)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.PSR) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.PSR) : ((powerFeatures.PSR) ? 1 : 0) << (int)PowerFeatureTypes.PSR)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.IPS) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.IPS) : ((powerFeatures.IPS) ? 1 : 0) << (int)PowerFeatureTypes.IPS)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.SS) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.SS) : ((powerFeatures.SS) ? 1 : 0) << (int)PowerFeatureTypes.SS)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.DFPS) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.DFPS) : ((powerFeatures.DFPS) ? 1 : 0) << (int)PowerFeatureTypes.DFPS)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.ADT) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.ADT) : ((powerFeatures.ADT) ? 1 : 0) << (int)PowerFeatureTypes.ADT)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.PVQC) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.PVQC) : ((powerFeatures.PVQC) ? 1 : 0) << (int)PowerFeatureTypes.PVQC)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.DCC) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.DCC) : ((powerFeatures.DCC) ? 1 : 0) << (int)PowerFeatureTypes.DCC)));
            result = checked((ushort)(result | ((bitType == PowerFeatureTypes.SLPM) ? (((val) ? 1 : 0) << (int)PowerFeatureTypes.SLPM) : ((powerFeatures.SLPM) ? 1 : 0) << (int)PowerFeatureTypes.SLPM)));
            return result;
        }

        /// <summary>
        /// The ordinals are the bit positions used by both conversion methods, so the order must
        /// not change. Reserved occupies bit 0, and NA is not used by either conversion.
        /// </summary>
        private enum PowerFeatureTypes
        {
            Reserved,
            DPST,
            LACE,
            CXSR,
            FBC,
            GSV,
            DPS,
            RS,
            PSR,
            IPS,
            SS,
            DFPS,
            ADT,
            PVQC,
            DCC,
            SLPM,
            NA,
        }
    }
}
