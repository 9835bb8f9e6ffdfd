using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK
{
    /// <summary>
    /// Wraps the APIs available in the Display SDK (DLL)
    /// </summary>
    internal interface IDisplaySDKHandler
    {
        /// <summary>
        /// Gets the EDID data for a display. Fetches basics EDID and also detailed EDID if connector does not support E-DDC
        /// </summary>
        /// <returns>
        /// A byte[] which needs to be converted into an array of <see cref="SDKDisplayEDID"/>
        /// </returns>
        Task<byte[]> GetDisplayEDID();

        /// <summary>
        /// Gets all the display adapters whether Intel or third party adapters
        /// </summary>
        /// <returns>
        /// A byte[] which needs to be converted into an array of <see cref="SDKDisplayAdapter"/>
        /// </returns>
        Task<byte[]> GetDisplayAdapters();

        /// <summary>
        /// Gets the Display color YCbCr properties
        /// </summary>
        /// <returns>
        /// A <see cref="SDKDisplayColorData"/>
        /// </returns>
        Task<byte[]> GetDisplayColorHSY();

        /// <summary>
        /// Gets the sharpness value for the displays
        /// </summary>
        /// <returns>
        /// A byte[] which needs to be converted into an array of <see cref="Model.SDKPropertyStruct"/>
        /// </returns>
        Task<byte[]> GetDisplaySharpness();

        /// <summary>
        /// Sets the display hue and saturation properties
        /// </summary>
        /// <param name="inputParams">The display hue saturation param <see cref="SDKDisplayColorData"/></param>
        /// <returns></returns>
        Task<byte[]> SetDisplayColorHueSaturation(byte[] inputParams);

        /// <summary>
        /// Sets the YCbCr properties for the display
        /// </summary>
        /// <param name="inputParams">The YCbCr property <see cref="Model.DisplayColorYCbCrEscapeParam"/></param>
        /// <returns></returns>
        Task<byte[]> SetDisplayColorYCbCr(byte[] inputParams);

        /// <summary>
        /// Sets the sharpness value for the display
        /// </summary>
        /// <param name="inputParams">The sharpness value <see cref="Model.SDKPropertyStruct"/></param>
        /// <returns></returns>
        Task<byte[]> SetDisplaySharpness(byte[] inputParams);
    }
}
