/*
 * Serves SDK display requests by converting between DisplayHandlerCore's JSON and fixed-size SDK
 * structures. Getters fetch JSON from a new DisplayHandlerCore, deserialize it, and copy each
 * display into preallocated arrays of 50 displays, with 250 modes per display where modes are
 * kept. They set the count fields from the loop indexes and return the bytes from DriverInterface
 * GetByteArray. Setters decode their input with DriverInterface GetStructure, validate it, await
 * GetDisplayinfo(true), call DisplayColor or GeneralSettings, and return a status structure. The
 * class has no fields, so calls share no state. Failure handling differs: GetDisplayEDID rethrows,
 * GetDisplayAdapters still returns bytes, and the others return null.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Color;
using PellaRel.ZALSAREL.CoreLibrary.Display.GeneralSettings;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK
{
	internal class DisplaySDKHandler : IDisplaySDKHandler
	{
		/// <summary>
		/// Requests display information with ForceEnumeration set and maps each GeneralInformation
		/// entry, with its supported modes, into SDKDisplayEDIDs. When the collection is null or
		/// empty, the loop is skipped and the returned structure has an empty 50-slot array and a
		/// DisplayCount that was never assigned.
		/// </summary>
		public async Task<byte[]> GetDisplayEDID()
		{
			try
			{
				SDKDisplayEDIDs returnData = new SDKDisplayEDIDs();
				// Fixed room for 50 displays; a 51st entry throws IndexOutOfRangeException, which
				// the catch below logs and passes on.
				returnData.EDIDInfo = new SDKDisplayEDID[50];
				DisplayEDIDPayloadCollection displayEDIDPayloadCollection;
				DisplayEDIDRequestPayload inputPara = new DisplayEDIDRequestPayload()
				{
					ForceEnumeration = true
				};
				var outJson = await new DisplayHandlerCore().GetDisplayInformation(JsonConvert.SerializeObject(inputPara));
				displayEDIDPayloadCollection = JsonConvert.DeserializeObject<DisplayEDIDPayloadCollection>(outJson);
				if (displayEDIDPayloadCollection != null && displayEDIDPayloadCollection.GeneralInformation != null && displayEDIDPayloadCollection.GeneralInformation.Count > 0)
				{
					int displayIndex = 0;
					foreach (var item in displayEDIDPayloadCollection.GeneralInformation)
					{
						SDKDisplayEDID edidInfo = new SDKDisplayEDID()
						{
							DisplayId = item.DisplayId,
							DisplayName = item.DisplayName,
							IntelAdapter = item.IntelAdapter,
							EDIDBlock1Byte = item.EDIDBlock1Byte,
							EDIDBlock2 = item.EDIDBlock2,
							EDIDBlock2Byte = item.EDIDBlock2Byte,
							FullEDID = item.FullEDID,
							DisplayType = item.DisplayType,
							SerialNo = item.SerialNo,
							ConnectorType = item.ConnectorType,
							DeviceType = item.DeviceType,
							HorizontalSize = item.HorizontalSize,
							VerticalSize = item.VerticalSize
						};
						// Up to 250 modes per display; one more throws out of the whole call, not
						// just out of this display.
						edidInfo.SupportedModes = new SDKSupportedMode[250];
						int index = 0;
						if (item.SupportedModes != null)
						{
							foreach (var auxSM in item.SupportedModes)
							{
								SDKSupportedMode sdkSupModeData = new SDKSupportedMode()
								{
									Height = auxSM.Height,
									Width = auxSM.Width,
									bInterlaced = auxSM.bInterlaced,
									RefreshRate = auxSM.RefreshRate,
									Rotation = auxSM.Rotation
								};
								edidInfo.SupportedModes[index++] = sdkSupModeData;
							}
						}
						// index counts the filled slots: three modes fill slots 0 to 2 and give a
						// count of 3, and a null SupportedModes leaves the count at 0.
						edidInfo.SupportedModesCount = index;

						returnData.EDIDInfo[displayIndex++] = edidInfo;
					}
					returnData.DisplayCount = displayIndex;
				}

				return DriverInterface<SDKDisplayEDIDs>.GetByteArray(returnData);
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplaySDKHandler>($"GetDisplayEDID. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				// The exception is passed on so the COM handler reports errorCode -2.
				throw;
			}
		}

		/// <summary>
		/// Maps each DisplayPayload from GetDisplayinfo(true), with its Modes, into
		/// SDKDisplayAdapters. Exceptions are only logged, so the bytes returned after a failure
		/// hold whatever adapters were filled and a DisplayCount that was never assigned, because
		/// it is set only after the loop.
		/// </summary>
		public async Task<byte[]> GetDisplayAdapters()
		{
			SDKDisplayAdapters displayAdapters = new SDKDisplayAdapters();
			try
			{
				displayAdapters.Adapters = new SDKDisplayAdapter[50];
				var outJson = await new DisplayHandlerCore().GetDisplayinfo(true);
				var displayPayloadCollection = JsonConvert.DeserializeObject<DisplayPayloadCollection>(outJson);
				int displayIndex = 0;
				// A null deserialized collection, a null DisplayPayloads list or a null Modes list
				// on any display throws NullReferenceException and drops into the catch.
				foreach (DisplayPayload auxDisplayPayload in displayPayloadCollection.DisplayPayloads)
				{
					SDKDisplayAdapter displayAdapter = new SDKDisplayAdapter()
					{
						DeviceIndex = auxDisplayPayload.DeviceGUID,
						DisplayUID = auxDisplayPayload.DeviceId,
						AdapterID = auxDisplayPayload.AdapterID,
						OSDeviceName = auxDisplayPayload.OSDeviceName,
						DisplayName = auxDisplayPayload.OSDeviceName,
						Primary = auxDisplayPayload.Primary,
						XPos = auxDisplayPayload.XPosition,
						YPos = auxDisplayPayload.YPosition,
						Active = auxDisplayPayload.Active,
						GenCore = auxDisplayPayload.Core,
						IntelAdapter = auxDisplayPayload.IntelAdapter,
						DisplayType = auxDisplayPayload.DisplayType
					};
					// 250 mode slots per adapter and 50 adapters in all; exceeding either throws
					// into the catch.
					displayAdapter.ModeTables = new SDKDisplayMode[250];
					int mode = 0;
					foreach (DisplayModePayload auxdisplayModePayload in auxDisplayPayload.Modes)
					{
						SDKDisplayMode sdkDisplayMode = new SDKDisplayMode()
						{
							Width = auxdisplayModePayload.Width,
							Height = auxdisplayModePayload.Height,
							RefreshRate = auxdisplayModePayload.RefreshRate,
							Interlaced = auxdisplayModePayload.Interlaced,
							Orientation = auxdisplayModePayload.Orientation,
							Scaling = auxdisplayModePayload.Scaling,
							SupportedScaling = auxdisplayModePayload.SupportedScaling,
							IsCustom = auxdisplayModePayload.IsCustom,
							PortraitMode = auxdisplayModePayload.PortraitMode
						};
						displayAdapter.ModeTables[mode++] = sdkDisplayMode;
					}

					displayAdapter.DisplayModesCount = mode;
					displayAdapters.Adapters[displayIndex++] = displayAdapter;
				}

				displayAdapters.DisplayCount = displayIndex;
			}
			catch (Exception e)
			{
				// Entries from here down are logged under the DisplayCOMInterface type, so search
				// there rather than under DisplaySDKHandler.
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplayAdapters. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
			}

			return DriverInterface<SDKDisplayAdapters>.GetByteArray(displayAdapters);
		}

		/// <summary>
		/// Produces one SDKDisplayColorData per display, keyed by DeviceId. Hue, saturation and
		/// YCbCr fields are copied only when ColorFeatures is present; otherwise they keep their
		/// default values. Any exception, including more than 50 displays, makes the method return
		/// null instead of bytes.
		/// </summary>
		public async Task<byte[]> GetDisplayColorHSY()
		{
			SDKDisplayColor displayColor = new SDKDisplayColor();
			try
			{
				displayColor.ColorData = new SDKDisplayColorData[50];
				var outJson = await new DisplayHandlerCore().GetDisplayinfo(true);
				var displayPayloadCollection = JsonConvert.DeserializeObject<DisplayPayloadCollection>(outJson);
				int displayIndex = 0;
				foreach (DisplayPayload auxDisplayPayload in displayPayloadCollection.DisplayPayloads)
				{
					SDKDisplayColorData displayData = new SDKDisplayColorData()
					{
						DisplayUID = auxDisplayPayload.DeviceId
					};
					if (auxDisplayPayload.ColorFeatures != null)
					{
						displayData.HueSaturationSupported = auxDisplayPayload.ColorFeatures.HueSaturationSupported;
						displayData.SaturationValue = auxDisplayPayload.ColorFeatures.SaturationValue;
						displayData.HueValue = auxDisplayPayload.ColorFeatures.HueValue;
						displayData.YCbCrSupport = auxDisplayPayload.ColorFeatures.YCbCrSupport;
						displayData.YCbCrEnablePreference = auxDisplayPayload.ColorFeatures.YCbCrEnablePreference;
					}
					displayColor.ColorData[displayIndex++] = displayData;
				}

				displayColor.DisplayCount = displayIndex;
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplayColorHSY. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				return null;
			}

			return DriverInterface<SDKDisplayColor>.GetByteArray(displayColor);
		}

		/// <summary>
		/// Applies hue and saturation through DisplayColor.SetHueSaturation and returns its
		/// NTStatus as an int in Status. DisplayUID must be above 0, hue within -180 to 180 and
		/// saturation within -100 to 100. For example, hue 200 with saturation 0 skips the driver
		/// call and returns Status -1 with Error "Incorrect Input"; a decoding or driver exception
		/// returns null.
		/// </summary>
		public async Task<byte[]> SetDisplayColorHueSaturation(byte[] inputParams)
		{
			SDKSetDisplayColorReturn returnData = new SDKSetDisplayColorReturn();
			returnData.Status = -1;
			try
			{
				SDKSetDisplayHueSaturation inputData = DriverInterface<SDKSetDisplayHueSaturation>.GetStructure(inputParams);
				if (inputData.DisplayUID > 0 && inputData.HueValue >= -180f && inputData.HueValue <= 180f &&
					inputData.SaturationValue >= -100f && inputData.SaturationValue <= 100f)
				{
					// Awaited only for the call itself, before the set; its JSON result is not
					// read.
					await new DisplayHandlerCore().GetDisplayinfo(true);
					NativeMethods.NTStatus status = DisplayColor.SetHueSaturation(inputData.DisplayUID.ToString(CultureInfo.InvariantCulture), inputData.HueValue, inputData.SaturationValue);
					returnData.Status = (int)status;
				}
				else
				{
					returnData.Status = -1;
					returnData.Error = "Incorrect Input";
				}
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"SetDisplayColorHueSaturation. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				return null;
			}

			return DriverInterface<SDKSetDisplayColorReturn>.GetByteArray(returnData);
		}

		/// <summary>
		/// Only DisplayUID is checked and must be above 0. Value 1 turns YCbCr on, and every other
		/// value, 0 or 2 alike, passes false to DisplayColor.SetYCbCr. Rejected input returns
		/// Status -1 with Error "Incorrect Input"; an exception returns null.
		/// </summary>
		public async Task<byte[]> SetDisplayColorYCbCr(byte[] inputParams)
		{
			SDKSetDisplayColorReturn returnData = new SDKSetDisplayColorReturn();
			returnData.Status = -1;
			try
			{
				SDKSetDisplayYCbCr inputData = DriverInterface<SDKSetDisplayYCbCr>.GetStructure(inputParams);
				if (inputData.DisplayUID > 0)
				{
					await new DisplayHandlerCore().GetDisplayinfo(true);
					NativeMethods.NTStatus status = DisplayColor.SetYCbCr(inputData.DisplayUID.ToString(CultureInfo.InvariantCulture), inputData.Value==1);
					returnData.Status = (int)status;
				}
				else
				{
					returnData.Status = -1;
					returnData.Error = "Incorrect Input";
				}
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"SetDisplayColorYCbCr. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				return null;
			}

			return DriverInterface<SDKSetDisplayColorReturn>.GetByteArray(returnData);
		}

		/// <summary>
		/// Produces one SDKGetDisplaySharpnessData per display, keyed by DeviceId. Supported,
		/// Enable and SharpnessIntensity are copied only when Sharpness is present and otherwise
		/// left at their defaults. Any exception returns null.
		/// </summary>
		public async Task<byte[]> GetDisplaySharpness()
		{
			SDKGetDisplaySharpness displaySharpness = new SDKGetDisplaySharpness();
			try
			{
				displaySharpness.SharpnessData = new SDKGetDisplaySharpnessData[50];
				var outJson = await new DisplayHandlerCore().GetDisplayinfo(true);
				var displayPayloadCollection = JsonConvert.DeserializeObject<DisplayPayloadCollection>(outJson);
				int displayIndex = 0;

				foreach (DisplayPayload auxDisplayPayload in displayPayloadCollection.DisplayPayloads)
				{
					SDKGetDisplaySharpnessData sharpnessData = new SDKGetDisplaySharpnessData()
					{
						DisplayUID = auxDisplayPayload.DeviceId
					};
					if (auxDisplayPayload.Sharpness != null)
					{
						sharpnessData.Supported = auxDisplayPayload.Sharpness.Supported;
						sharpnessData.Enable = auxDisplayPayload.Sharpness.Enable;
						sharpnessData.SharpnessIntensity = auxDisplayPayload.Sharpness.SharpnessIntensity;
					}

					displaySharpness.SharpnessData[displayIndex++] = sharpnessData;
				}

				displaySharpness.DisplayCount = displayIndex;
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplaySharpness. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				return null;
			}

			return DriverInterface<SDKGetDisplaySharpness>.GetByteArray(displaySharpness);
		}

		/// <summary>
		/// Builds a DisplaySharpnessPayload from the decoded input and applies it through
		/// GeneralSettings.SetSharpness, returning its NTStatus as an int. DisplayUID must be above
		/// 0, and Enable is true only for the value 1.
		/// </summary>
		public async Task<byte[]> SetDisplaySharpness(byte[] inputParams)
		{
			SDKSetDisplaySharpnessReturn returnData = new SDKSetDisplaySharpnessReturn();
			returnData.Status = -1;
			try
			{
				SDKSetDisplaySharpness inputData = DriverInterface<SDKSetDisplaySharpness>.GetStructure(inputParams);
				if (inputData.DisplayUID > 0)
				{
					DisplaySharpnessPayload payload = new DisplaySharpnessPayload();

					payload.DisplayId = inputData.DisplayUID;
					payload.Enable = inputData.Enable==1;
					payload.ModeSet = inputData.ModeSet;

					// Intensity is checked against 0 to 100 only when enabling: Enable 1 with
					// intensity 120 is rejected, while Enable 0 with intensity 120 passes, and 120
					// is copied into the payload.
					if (payload.Enable && (inputData.Intensity < 0 || inputData.Intensity > 100))
					{
						returnData.Status = -1;
						returnData.Error = "Incorrect Input";
					}
					else
					{
						payload.SharpnessIntensity = inputData.Intensity;

						// Runs only after validation passes, so rejected input never reaches
						// DisplayHandlerCore or the driver.
						await new DisplayHandlerCore().GetDisplayinfo(true);
						NativeMethods.NTStatus status = GeneralSettings.GeneralSettings.SetSharpness(payload);
						returnData.Status = (int)status;
					}
				}
				else
				{
					returnData.Status = -1;
					returnData.Error = "Incorrect Input";
				}
			}
			catch (Exception e)
			{
				LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"SetDisplaySharpness. Exception:{e.Message + e.InnerException}", LogLevel.Error, null, LogFilters.None);
				return null;
			}

			return DriverInterface<SDKSetDisplaySharpnessReturn>.GetByteArray(returnData);
		}
	}
}
