namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Values are fixed explicitly, so renumbering would break the other side of the bridge.
    /// </summary>
    public enum CaptureSDKCommand
    {
        START_STREAMING = 0, //Initialize/Start Streaming.
        STOP_STREAMING = 1 //Stop streaming and free resources.
    }

}
