using System;
using IXROREL.CommonLibrary.Model.Bridge;

namespace PellaRel.ZALSAREL.CoreLibrary.TitanSDK.Model
{
    /// <summary>
    /// Reply carrier: sdkCommand names the command being answered, and ErrorDescription and
    /// ErrorCode only carry meaning when Status is false.
    /// </summary>
    public class TitanSDKPayload
    {
        /// <summary>
        /// Command Request and Response from TitanSDK DLL
        /// </summary>
        public CaptureSDKStreamingCommand sdkCommand { get; set; }

        /// <summary>
        /// Status of Titan capture
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Capture description on error
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Capture Error Code
        /// </summary>
        public int ErrorCode { get; set; }
    }

    [Serializable]
    public class TitanSDKReturnaPayload
    {
        /// <summary>
        /// Status of Titan capture
        /// </summary>
        public bool Status { get; set; }


    }
    [Serializable]
    public class TitanSDKRequestPayload
    {
        /// <summary>
        /// Takes the library path, not a game path, despite the parameter name; every other field
        /// keeps its default.
        /// </summary>
        public TitanSDKRequestPayload(string strGamePath)
        {
            DllPath = strGamePath;
        }
        /// <summary>
        /// The parameterless constructor is kept alongside the one above so the request can be
        /// created empty and filled property by property.
        /// </summary>
        public TitanSDKRequestPayload()
        {

        }

        /// <summary>
        /// Capture SDK command
        /// </summary>
        public CaptureSDKCommand Command { get; set; }

        /// <summary>
        /// path of DLL
        /// </summary>
        public string DllPath { get; set; }

        /// <summary>
        /// Process ID
        /// </summary>
        public uint PID { get; set; }

        /// <summary>
        /// Game Processname
        /// </summary>
        public string StrProcessName { get; set; }

        //Capture SDK Streaming properties
        public uint FPS { get; set; }
        public uint Bitrate { get; set; }
        public ushort PresetId { get; set; }
        /// <summary>
        /// OutWidth and OutHeight are unsigned, so zero is the smallest value they can hold.
        /// </summary>
        public uint OutWidth { get; set; }
        public uint OutHeight { get; set; }
        /// <summary>
        /// Used as an on/off switch but typed uint, matching the native call's integer flags.
        /// </summary>
        public uint EnableMouse { get; set; }
        public string StrStreamingURL { get; set; }
        public string StrAudioDeviceName { get; set; }
        public uint CaptureType { get; set; }
        public uint DisplayId { get; set; }
        public uint EnableAudio { get; set; }
        public uint AudioBitrate { get; set; }
    }
}
