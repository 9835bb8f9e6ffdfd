/*
 * Deserialized request: BridgeType selects the operation, Games supplies titles (several
 * operations read only the first), OfflineInfo the offline package, and CallFromApp the client
 * kind.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using AGS.CommonLib.Models;

namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    [Serializable]
    public class IGLOORequestPayload
    {
        public AGS_IGLOO_BridgeType BridgeType { get; set; }

        public IEnumerable<IGLOOGameInfo> Games { get; set; }

        public AGS_OfflineReturnType OfflineInfo { get; set; }

        public bool CallFromApp { get; set; }
    }
}
