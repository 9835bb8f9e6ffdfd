/*
 * Gives the rest of the library access to a graphics control library through one Wrapper instance,
 * covering video processing, power optimizations (PSR, DPST, EPSM), LACE, display scaling and
 * output format overrides. Public operations first call Initialize, directly or through a private
 * helper. Initialize opens the library handle and caches the adapter and display lists once.
 * Callers name an adapter by LUID or a display by target id, and the handler scans the cached
 * lists to find the AdapterIndex the wrapper needs. Exceptions are logged and turned into a false
 * result, and Dispose closes the library handle.
 */
using ControlApi;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Extensions;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Power.Services;
using PellaRel.ZALSAREL.CoreLibrary.Video.Model;
using System;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public partial class ControlApiHandler : IDisposable
    {
        /// <summary>
        /// The only path to the native control library; every driver call goes through it, and
        /// Dispose closes its handle.
        /// </summary>
        private Wrapper _wrapper;
        /// <summary>
        /// Cached by Initialize and never re-read afterwards; LUID-based methods scan it and use
        /// the first adapter whose AdapterId matches.
        /// </summary>
        private List<GfxAdapter> _gfxAdapters;
        /// <summary>
        /// Cached by Initialize; display-based methods match a caller's id against TargetId and
        /// take AdapterIndex or AdapterId from the entry.
        /// </summary>
        private List<GfxDisplay> _gfxDisplays;
        /// <summary>
        /// Becomes true only after the handle, the adapter list and the display list have all been
        /// obtained; after that, Initialize returns at once.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Makes no native calls; the library is opened lazily by the first call that needs it.
        /// </summary>
        public ControlApiHandler()
        {
            _wrapper = new Wrapper();
            _gfxAdapters = new List<GfxAdapter>();
            _gfxDisplays = new List<GfxDisplay>();
            _initialized = false;
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so changes a caller makes show up in later
        /// lookups; on a failed initialization it returns a new empty list instead.
        /// </summary>
        public List<GfxAdapter> GetGfxAdapters()
        {
            if (!Initialize())
            {
                return new List<GfxAdapter>();
            }

            return _gfxAdapters;
        }
        /// <summary>
        /// Any failed step returns false and leaves _initialized false, so the next public call
        /// repeats the whole sequence, including opening the handle again.
        /// </summary>
        public bool Initialize()
        {
            if (_initialized)
            {
                return true;
            }
            try
            {
                if(!_wrapper.InitializeControlLibraryHandle())
                {
                    LoggingServices.Instance.WriteLine<ControlApiHandler>("Initialize. ctlInit failed", LogLevel.Info, null, LogFilters.None);
                    return false;
                }
                // An empty adapter list counts as failure, since every operation needs an adapter
                // index.
                _gfxAdapters = _wrapper.GetAdaptersInfo();
                if (_gfxAdapters.Count == 0)
                {
                    LoggingServices.Instance.WriteLine<ControlApiHandler>("Initialize. No adapters", LogLevel.Info, null, LogFilters.None);
                    return false;
                }
                // The adapter list is already cached at this point, but zero displays still fails
                // initialization as a whole.
                _gfxDisplays = _wrapper.GetDisplaysInfo();
                if(_gfxDisplays.Count == 0)
                {
                    LoggingServices.Instance.WriteLine<ControlApiHandler>("Initialize. No displays", LogLevel.Info, null, LogFilters.None);
                    return false;
                }
            }
            catch(Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("Initialize. Exception: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                return false;
            }
            _initialized = true;
            return true;
        }

        /// <summary>
        /// Applies or reads one video feature on every adapter that supports video calls. Results
        /// are ORed, so one successful adapter is enough for true; for example, adapters returning
        /// true then false give true. An exception discards earlier successes and returns false.
        /// </summary>
        public bool GetSetVideoSetting(VideoProcessingFeature featureSelect, ref AllVideoSettings allVideoSettings, bool isSet)
        {
            if (!Initialize())
            {
                return false;
            }
            bool success = false;
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    // Bit 0x4 of SupportedSubfunctionFlags gates the video call; adapters without
                    // it are skipped, and if none has it the method returns false.
                    if (0 == (adapter.SupportedSubfunctionFlags & 4u))
                    {
                        LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSetVideoSetting. Video features are unsupported", LogLevel.Info, null, LogFilters.None);
                        continue; // adapter does not support video feature call
                    }
                    // Rebuilt for each adapter from the current allVideoSettings, which on a get
                    // has already been overwritten by the previous adapter's result.
                    var script = allVideoSettings.ToCApiStruct(featureSelect, isSet);
                    success |= _wrapper.GetSetVideoSetting(adapter.AdapterIndex, ref script);
                    if (!isSet)
                    {
                        // On a get, each supported adapter overwrites the caller's settings, so
                        // the last supported adapter in the list determines what is returned.
                        allVideoSettings = script.ToPayload();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetPowerOptimizationCaps. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns true whenever no exception occurs, even when no adapter matches the LUID; in
        /// that case the caps stay default-constructed. If several adapters match, the last one's
        /// caps are kept.
        /// </summary>
        public bool GetPowerOptimizationCaps(LUID adapterId, out PowerOptimizationSettings powerOptimizationCaps)
        {
            powerOptimizationCaps = new PowerOptimizationSettings();
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    if (adapter.AdapterId == adapterId)
                    {
                        powerOptimizationCaps = _wrapper.GetPowerOptimizationCaps(adapter.AdapterIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetPowerOptimizationCaps. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the PSR state as enabled/disabled
        /// </summary>
        public bool GetPanelSelfRefresh(out bool isEnabled, LUID adapterId, PowerDataLegacy.PWR_SRC_FLAG powerCharge, PowerDataLegacy.PWRCONS_USER_POWER_PLAN powerPlan)
        {
            // Takes the legacy power source and plan enums and converts them with ToCApiEnum.
            // isEnabled is read back from the request the wrapper filled, and only on success.
            isEnabled = false;
            PowerSettingsRequest request = new PowerSettingsRequest()
            {
                IsSet = false,
                Setting = ctl_power_optimization_flag_t.CTL_POWER_OPTIMIZATION_FLAG_PSR,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum()
            };
            var success  = GetSetPowerOptimizationSetting(ref request, adapterId);
            if(success)
            {
                isEnabled = request.Enable;
            }
            return success;
        }

        /// <summary>
        /// Sets the PSR state as enabled/disabled
        /// </summary>
        public bool SetPanelSelfRefresh(LUID adapterId, PowerCharge powerCharge, PowerPlanTypes powerPlan, bool enable)
        {
            // Unlike the getter, takes the current PowerCharge and PowerPlanTypes enums; the
            // request carries IsSet = true and the desired Enable value.
            PowerSettingsRequest request = new PowerSettingsRequest()
            {
                IsSet = true,
                Setting = ctl_power_optimization_flag_t.CTL_POWER_OPTIMIZATION_FLAG_PSR,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum(),
                Enable = enable
            };
            return GetSetPowerOptimizationSetting(ref request, adapterId);
        }

        /// <summary>
        /// Returns the DPST state as enabled/disabled
        /// </summary>
        public bool GetDpst(out bool isEnabled, LUID adapterId, PowerDataLegacy.PWR_SRC_FLAG powerCharge, PowerDataLegacy.PWRCONS_USER_POWER_PLAN powerPlan)
        {
            // Query request; DpstEnable is copied out only when the wrapper call succeeds,
            // otherwise isEnabled stays false.
            isEnabled = false;
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.Query,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum()
            };
            var success = GetSetDpst(ref request, adapterId);
            if (success)
            {
                isEnabled = request.DpstEnable;
            }
            return success;
        }

        /// <summary>
        /// Queries DPST for the given power source under the Balanced plan and, only if it reports
        /// enabled, sets it enabled again under Balanced. When DPST is disabled, the query's result
        /// is returned and nothing is written.
        /// </summary>
        public bool ReapplyDpst(LUID adapterId, PowerCharge powerCharge)
        {
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.Query,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = PowerPlanTypes.Balanced.ToCApiEnum()
            };
            var success = GetSetDpst(ref request, adapterId);
            // A failed query skips the set even if DpstEnable happens to be true.
            if (request.DpstEnable && success)
            {
                success = SetDpst(adapterId, powerCharge, PowerPlanTypes.Balanced, true);
            }
            return success;
        }

        public bool GetDpstInfo(out DpstInfo info, LUID adapterId, PowerDataLegacy.PWR_SRC_FLAG powerCharge, PowerDataLegacy.PWRCONS_USER_POWER_PLAN powerPlan)
        {
            // Default DpstInfo is returned unchanged when the query fails or no adapter matches.
            info = new DpstInfo();
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.Query,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum()
            };
            var success = GetSetDpst(ref request, adapterId);
            if (success)
            {
                info = request.DpstInfo;
            }
            return success;
        }

        /// <summary>
        /// Sets the DPST state as enabled/disabled
        /// </summary>
        public bool SetDpst(LUID adapterId, PowerCharge powerCharge, PowerPlanTypes powerPlan, bool enable)
        {
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.Set,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum(),
                DpstEnable = enable
            };
            return GetSetDpst(ref request, adapterId);
        }

        /// <summary>
        /// Sets the EPSM state as enabled/disabled
        /// </summary>
        public bool SetEpsm(LUID adapterId, PowerCharge powerCharge, PowerPlanTypes powerPlan, bool enable)
        {
            // Uses the DPST request path with an EpsmSet request; only EpsmEnable is filled in
            // DpstInfo, and all other info fields keep their defaults.
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.EpsmSet,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum(),
                DpstInfo = new DpstInfo()
                {
                    EpsmEnable = enable
                }
            };
            return GetSetDpst(ref request, adapterId);
        }

        /// <summary>
        /// level is cast to uint without a range check; in the default unchecked context a negative
        /// value wraps, so -1 becomes 4294967295.
        /// </summary>
        public bool SetDpstLevel(LUID adapterId, PowerCharge powerCharge, PowerPlanTypes powerPlan, int level)
        {
            DpstSettingRequest request = new DpstSettingRequest()
            {
                RequestType = DpstRequestType.LevelSet,
                PowerSource = powerCharge.ToCApiEnum(),
                PowerPlan = powerPlan.ToCApiEnum(),
                DpstInfo = new DpstInfo()
                {
                    Level = (uint)level
                }
            };
            return GetSetDpst(ref request, adapterId);
        }

        /// <summary>
        /// Addressed by display id string, which is resolved to the display's adapter LUID before
        /// the LUID-based LACE call.
        /// </summary>
        public bool SetLace(bool enable, string displayId)
        {
            LaceSettingRequest request = new LaceSettingRequest()
            {
                Enable = enable,
                IsSet = true
            };
            return GetSetLace(ref request, displayId);
        }

        /// <summary>
        /// Unlike SetLace, this takes the adapter LUID directly; isEnabled is filled from the
        /// request only on success.
        /// </summary>
        public bool GetLace(out bool isEnabled, LUID adapterId)
        {
            isEnabled = false;
            LaceSettingRequest request = new LaceSettingRequest()
            {
                IsSet = false
            };
            var success = GetSetLace(ref request, adapterId);
            if (success)
            {
                isEnabled = request.Enable;
            }
            return success;
        }

        /// <summary>
        /// Same per-adapter loop, OR of results and last-adapter-wins read-back as
        /// GetSetVideoSetting, but here the struct is always built with FilmModeDetection as the
        /// selected feature.
        /// </summary>
        public bool GetSetAllVideoSettings(ref AllVideoSettings allVideoSettings, bool isSet)
        {
            if (!Initialize())
            {
                return false;
            }
            bool success = false;
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    if (0 == (adapter.SupportedSubfunctionFlags & 4u))
                    {
                        LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSetVideoSetting. Video features are unsupported", LogLevel.Info, null, LogFilters.None);
                        continue; // adapter does not support video feature call
                    }
                    var script = allVideoSettings.ToCApiStruct(VideoProcessingFeature.FilmModeDetection, isSet);
                    success |= _wrapper.GetSetAllVideoSettings(adapter.AdapterIndex, ref script);
                    if (!isSet)
                    {
                        allVideoSettings = script.ToPayload();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetPowerOptimizationCaps. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns false with NotSupported when initialization fails, when no display's TargetId
        /// equals displayID, or when the wrapper query fails for the first matching display.
        /// </summary>
        public bool GetSupportedScaling(int displayID, ref ScalingType scalingType)
        {
            bool success = false;
            scalingType = ScalingType.NotSupported;
            if (!Initialize())
            {
                return success;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    // Only the first matching display is queried; both exits inside this block
                    // break out of the loop.
                    if ((Int64)display.TargetId == displayID)
                    {
                        DisplayScalingValues wrapperValues = new DisplayScalingValues();
                        success = _wrapper.GetSupportedScalingCapability(display.AdapterIndex, (uint)displayID, ref wrapperValues);
                        // On failure, success stays false and scalingType stays NotSupported.
                        if (!success)
                        {
                            break;
                        }

                        scalingType = ScalingType.NotSupported;
                        // The wrapper's value is treated as a bitmask, and each set bit adds the
                        // matching ScalingType flag. For example, Centered and Stretched both set
                        // give CenterImage | ScaleFullScreen.
                        var wrapperSupportedScalingTypes = (ScalingRequestType)wrapperValues.ScalingType;
                        if ((wrapperSupportedScalingTypes & ScalingRequestType.Centered) == ScalingRequestType.Centered)
                        {
                            scalingType |= ScalingType.CenterImage;
                        }
                        if ((wrapperSupportedScalingTypes & ScalingRequestType.Aspectratiocenteredmax) == ScalingRequestType.Aspectratiocenteredmax)
                        {
                            scalingType |= ScalingType.MaintainAspectRatio;
                        }
                        if ((wrapperSupportedScalingTypes & ScalingRequestType.Stretched) == ScalingRequestType.Stretched)
                        {
                            scalingType |= ScalingType.ScaleFullScreen;
                        }
                        if ((wrapperSupportedScalingTypes & ScalingRequestType.Identity) == ScalingRequestType.Identity)
                        {
                            scalingType |= ScalingType.MaintainDisplayScaling;
                        }
                        if ((wrapperSupportedScalingTypes & ScalingRequestType.Custom) == ScalingRequestType.Custom)
                        {
                            scalingType |= ScalingType.CustomizeAspectRatio;
                        }
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSupportedScaling. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return success;
        }

        /// <summary>
        /// Reads the current scaling of the first display whose TargetId matches and adds the
        /// supported scaling set. CurrentScaling starts as ForceUint32, the same value the
        /// converter gives for unmapped types, and keeps it when nothing is read.
        /// </summary>
        public bool GetScalingPayload(int displayID, ref ScalingPayload scalingPayload)
        {
            bool success = false;
            scalingPayload.CurrentScaling = DCScaling.ForceUint32;
            if (!Initialize())
            {
                return success;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    if ((Int64)display.TargetId == displayID)
                    {
                        DisplayScalingValues wrapperValues = new DisplayScalingValues();
                        success = _wrapper.GetCurrentScaling(display.AdapterIndex, (uint)displayID, ref wrapperValues);
                        // There is no break on failure, so a later display with the same TargetId
                        // is still tried.
                        if (success)
                        {
                            scalingPayload.CurrentScaling = ConvertWrapperScalingToDCScaling(wrapperValues.ScalingType);
                            // Custom X and Y are copied only for Custom scaling; for other types
                            // the payload keeps whatever values the caller passed in.
                            if (wrapperValues.ScalingType == ScalingRequestType.Custom)
                            {
                                scalingPayload.CustomScalingX = wrapperValues.CustomScalingX;
                                scalingPayload.CustomScalingY = wrapperValues.CustomScalingY;
                            }
                            ScalingType supportedScalingType = ScalingType.NotSupported;
                            // The result of this second query is ignored; if it fails,
                            // SupportedScaling is NotSupported while the method still returns
                            // true.
                            GetSupportedScaling(displayID, ref supportedScalingType);
                            scalingPayload.SupportedScaling = supportedScalingType;
                            success = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetCurrentScaling. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return success;
        }

        /// <summary>
        /// Returns the wrapper's result for the first display whose TargetId matches; false when
        /// none matches, initialization fails or an exception occurs.
        /// </summary>
        public bool SetCurrentScaling(int displayID, ScalingPayload scalingPayload)
        {
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    if ((Int64)display.TargetId == displayID)
                    {
                        DisplayScalingValues wrapperValues = new DisplayScalingValues();
                        // A DCScaling value outside the five mapped ones becomes
                        // ScalingRequestType.Max and is still sent to the wrapper.
                        wrapperValues.ScalingType = ConvertDCScalingToWrapperScaling(scalingPayload.CurrentScaling);
                        if (wrapperValues.ScalingType == ControlApi.ScalingRequestType.Custom)
                        {
                            wrapperValues.CustomScalingX = scalingPayload.CustomScalingX;
                            wrapperValues.CustomScalingY = scalingPayload.CustomScalingY;
                        }
                        return _wrapper.SetCurrentScaling(display.AdapterIndex, (uint)displayID, ref wrapperValues);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("SetCurrentScaling. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// overrideOutputFormat is replaced only after a successful wrapper call; on any failure
        /// the caller's payload is left as passed in.
        /// </summary>
        public bool GetOverrideOutputFormat(uint displayID, ref OverrideOutputFormatPayload overrideOutputFormat)
        {
            bool success = false;
            if (!Initialize())
            {
                return success;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    if (display.TargetId == displayID)
                    {
                        OverrideOutputFormatValues wrapperValues = new OverrideOutputFormatValues();
                        success = _wrapper.GetOverrideOutputFormat(display.AdapterIndex, displayID, ref wrapperValues);
                        if (!success)
                        {
                            break;
                        }
                        overrideOutputFormat = ConvertOverrideWrapperValuesToPayload(wrapperValues);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("ControlApiHandler::GetOverrideOutputFormat. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return success;
        }

        /// <summary>
        /// The payload is converted before the call; the wrapper's result for the first matching
        /// display is returned, or false if none matches.
        /// </summary>
        public bool SetOverrideOutputFormat(uint displayID, OverrideOutputFormatPayload overrideOutputFormat)
        {
            bool success = false;
            if (!Initialize())
            {
                return success;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    if (display.TargetId == displayID)
                    {
                        OverrideOutputFormatValues wrapperValues = ConvertOverridePayloadValuesToWrapperValue(overrideOutputFormat);
                        success = _wrapper.SetOverrideOutputFormat(display.AdapterIndex, displayID, ref wrapperValues);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("ControlApiHandler::SetOverrideOutputFormat. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return success;
        }

        /// <summary>
        /// Asks the wrapper to reset the override for the first display whose TargetId matches;
        /// false when none matches.
        /// </summary>
        public bool ResetOverrideOutputFormat(uint displayID)
        {
            bool success = false;
            if (!Initialize())
            {
                return success;
            }
            try
            {
                foreach (var display in this._gfxDisplays)
                {
                    if (display.TargetId == displayID)
                    {
                        success = _wrapper.ResetOverrideOutputFormat(display.AdapterIndex, displayID);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("ControlApiHandler::ResetOverrideOutputFormat. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return success;
        }

        /// <summary>
        /// Standard dispose pattern: the real work happens in Dispose(true), and finalization is
        /// suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handle is closed only on the disposing path; _initialized and the cached lists are
        /// left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _wrapper?.CloseControlLibraryHandle();
            }
        }

        /// <summary>
        /// Shared by the PSR getter and setter. request is passed by ref so values the wrapper
        /// writes reach the caller; false when no adapter has the LUID or an exception occurs.
        /// </summary>
        private bool GetSetPowerOptimizationSetting(ref PowerSettingsRequest request, LUID adapterId)
        {
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    if (adapter.AdapterId == adapterId)
                    {
                        return _wrapper.GetSetPowerOptimizationSetting(adapter.AdapterIndex, ref request); ;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetPowerOptimizationSetting. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Finds the first display whose TargetId, as text, equals displayId ignoring case, then
        /// delegates to the LUID overload with that display's AdapterId.
        /// </summary>
        private bool GetSetLace(ref LaceSettingRequest request, string displayId)
        {
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var display in _gfxDisplays)
                {
                    if (string.Equals(display.TargetId.ToString(), displayId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The LUID overload runs Initialize again, which returns at once because
                        // initialization has already succeeded.
                        return GetSetLace(ref request, (LUID)display.AdapterId);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSetLace. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Uses the first adapter with a matching LUID; any wrapper output in request is passed
        /// back through the ref parameter.
        /// </summary>
        private bool GetSetLace(ref LaceSettingRequest request, LUID adapterId)
        {
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    if (adapter.AdapterId == adapterId)
                    {
                        return _wrapper.GetSetLace(adapter.AdapterIndex, ref request); ;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSetLace. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Shared by every DPST and EPSM operation; which action runs depends only on
        /// request.RequestType, and results come back through the ref request.
        /// </summary>
        private bool GetSetDpst(ref DpstSettingRequest request, LUID adapterId)
        {
            if (!Initialize())
            {
                return false;
            }
            try
            {
                foreach (var adapter in _gfxAdapters)
                {
                    if (adapter.AdapterId == adapterId)
                    {
                        return _wrapper.GetSetDpst(adapter.AdapterIndex, ref request); ;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlApiHandler>("GetSetDpst. Exception" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        /// <summary>
        /// Maps the five named DCScaling values one to one; every other value, including
        /// ForceUint32, becomes ScalingRequestType.Max.
        /// </summary>
        private ScalingRequestType ConvertDCScalingToWrapperScaling(DCScaling dcScaling)
        {
            ScalingRequestType wrapperScalingType = ScalingRequestType.Max;
            switch (dcScaling)
            {
                case DCScaling.Identity:
                    wrapperScalingType = ScalingRequestType.Identity;
                    break;
                case DCScaling.Centered:
                    wrapperScalingType = ScalingRequestType.Centered;
                    break;
                case DCScaling.Stretched:
                    wrapperScalingType = ScalingRequestType.Stretched;
                    break;
                case DCScaling.Aspectratiocenteredmax:
                    wrapperScalingType = ScalingRequestType.Aspectratiocenteredmax;
                    break;
                case DCScaling.Custom:
                    wrapperScalingType = ScalingRequestType.Custom;
                    break;
                default:
                    wrapperScalingType = ScalingRequestType.Max;
                    break;
            }
            return wrapperScalingType;
        }

        /// <summary>
        /// Inverse of the other converter, but it compares single values: a combined bitmask such
        /// as Centered | Stretched matches no case and gives ForceUint32.
        /// </summary>
        private DCScaling ConvertWrapperScalingToDCScaling(ControlApi.ScalingRequestType wrapperScaling)
        {
            DCScaling dcScalingType = DCScaling.ForceUint32;
            switch (wrapperScaling)
            {
                case ControlApi.ScalingRequestType.Identity:
                    dcScalingType = DCScaling.Identity;
                    break;
                case ControlApi.ScalingRequestType.Centered:
                    dcScalingType = DCScaling.Centered;
                    break;
                case ControlApi.ScalingRequestType.Stretched:
                    dcScalingType = DCScaling.Stretched;
                    break;
                case ControlApi.ScalingRequestType.Aspectratiocenteredmax:
                    dcScalingType = DCScaling.Aspectratiocenteredmax;
                    break;
                case ControlApi.ScalingRequestType.Custom:
                    dcScalingType = DCScaling.Custom;
                    break;
                default:
                    dcScalingType = DCScaling.ForceUint32;
                    break;
            }

            return dcScalingType;
        }

        /// <summary>
        /// Each enum is carried over by its numeric value through UInt32, so the payload and
        /// wrapper enums must use the same numbering for a value to keep its meaning.
        /// </summary>
        private ControlApi.OverrideOutputFormatValues ConvertOverridePayloadValuesToWrapperValue(OverrideOutputFormatPayload overrideOutputFormatPayload)
        {
            return new ControlApi.OverrideOutputFormatValues()
            {
                OutputBPC = (ControlApi.OverrideOutputBPCValues)(UInt32)overrideOutputFormatPayload.OutputBPC,
                SupportedBPC = (ControlApi.OverrideOutputBPCValues)(UInt32)overrideOutputFormatPayload.SupportedBPC,
                SupportedEncoding = (ControlApi.OverrideOutputEncodingValues)(UInt32)overrideOutputFormatPayload.SupportedEncoding,
                OutputEncoding = (ControlApi.OverrideOutputEncodingValues)(UInt32)overrideOutputFormatPayload.OutputEncoding,
            };
        }
    }
}
