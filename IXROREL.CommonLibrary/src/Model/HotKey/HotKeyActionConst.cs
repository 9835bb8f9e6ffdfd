/*
 * Groups the four rotation hotkey actions (0, 90, 180 and 270) into one static list that all
 * callers share.
 */
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.HotKey
{
    public static class HotKeyActionConst
    {
        public static readonly List<HotKeyActionID> IndentedKeys = new List<HotKeyActionID>
        {
             HotKeyActionID.Rotate0,
             HotKeyActionID.Rotate90,
             HotKeyActionID.Rotate180,
             HotKeyActionID.Rotate270,
        };
    }
}
