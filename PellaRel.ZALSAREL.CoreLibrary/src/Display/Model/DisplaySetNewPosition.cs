using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// New desktop position of one display, named by its display UID.
    /// </summary>
    [System.Serializable]
    public class DisplaySetNewPosition
    {
        public string DisplayName { get; set; }

        public int XPos { get; set; }

        public int YPos { get; set; }
    }

    /// <summary>
    /// The new positions applied together in one display configuration.
    /// </summary>
    [System.Serializable]
    public class DisplaySetNewPositionPayload
    {
        public List<DisplaySetNewPosition> DisplayNewPositions { get; set; }
    }
}
