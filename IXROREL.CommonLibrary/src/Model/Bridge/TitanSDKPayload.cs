/*
 * Carries a streaming command together with its outcome, which is a success flag plus an error
 * code and description.
 */
using IXROREL.CommonLibrary.Model.Bridge;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    public class TitanSDKPayload : BaseBridgeModel
    {
        /// <summary>
        /// Takes the Start/Stop/Pause/Resume set rather than CaptureSDKCommand.
        /// </summary>
        public CaptureSDKStreamingCommand sdkCommand
        { get; set; }

        public bool Status
        { get; set; }

        public string ErrorDescription
        {
            get; set;
        }
        public int ErrorCode
        {
            get; set;
        }
    }
}
