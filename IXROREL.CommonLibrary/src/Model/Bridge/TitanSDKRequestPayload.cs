using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    [Serializable]
    public class TitanSDKRequestPayload
    {
        /// <summary>
        /// The argument is stored as DllPath, not as a game path field.
        /// </summary>
        public TitanSDKRequestPayload(string strGamePath)
        {
            DllPath = strGamePath;
        }

        /// <summary>
        /// Parameterless constructor leaves DllPath null, which the summary below marks as
        /// mandatory.
        /// </summary>
        public TitanSDKRequestPayload()
        { }

        /// <summary>
        /// Defaults to START_STREAMING, since that is the zero value.
        /// </summary>
        public CaptureSDKCommand Command { get; set; }

        /// <summary>
        /// Mandatory even for Start/Stop command. 
        /// </summary>
        public string DllPath { get; set; }

        /// <summary>
        /// So that process name and pid returned by desktop app is not mismatched. 
        /// </summary>
        public UInt32 PID { get; set; }

        /// <summary>
        /// This should be same as actual process name with extension. 
        /// </summary>
        public string StrProcessName { get; set; }

        //Common for game and desktop
        public UInt32 FPS { get; set; }

        /// <summary>
        /// Unsigned fields reject negatives at compile time; zero remains possible.
        /// </summary>
        public UInt32 Bitrate { get; set; }

        public UInt16 PresetId { get; set; }

        /// <summary>
        /// Output size is sent as two separate values, so both should be set together.
        /// </summary>
        public UInt32 OutWidth { get; set; }

        public UInt32 OutHeight { get; set; }
        
        /// <summary>
        /// 0 - Hide Cursor, 1 - Show Cursor
        /// </summary>
        public UInt32 EnableMouse { get; set; }

        //Game Streaming
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Used for game streaming alongside LocalFilePath.
        /// </summary>
        public string StrAudioDeviceName { get; set; }

        /// <summary>
        /// 0- To capture only Game window.
        /// 1- To capture GameWindow and secondary windows.
        /// </summary>
        public UInt32 CaptureType { get; set; }
        
        //Desktop Streaming

        /// <summary>
        /// To capture only particular screen. This value will be used only when "CaptureType = 0"
        /// </summary>
        public UInt32 DisplayId { get; set; }

        /// <summary>
        /// Used to enable desktop/system audio. 0- Disabled, 1- Enabled
        /// </summary>
        public UInt32 EnableAudio { get; set; }

        /// <summary>
        /// Bitrate used to capture audio
        /// </summary>
        public UInt32 AudioBitrate { get; set; }

        /// <summary>
        /// Streaming target for desktop capture; StreamingType is a signed int unlike the other
        /// numeric settings.
        /// </summary>
        public string StreamingURL { get; set; }
        public int StreamingType
        {
            get; set;
        }

    }


}
