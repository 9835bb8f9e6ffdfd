namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Numbering extends CaptureSDKCommand, so Start and Stop share its 0 and 1.
    /// </summary>
    public enum CaptureSDKStreamingCommand
    {
        Start = 0, //Initialize/Start Streaming.
        Stop = 1, //Stop streaming and free resources.
        Pause = 2, // Pause Streaming
        Resume =  3, //Resume Streaming
    }
}
