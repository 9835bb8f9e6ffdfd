namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Base of the bridge messages.
    /// </summary>
    public class BaseBridgeModel
    {
    }
}
