/*
 * Defines the outgoing payloads that AGS3Service serializes to JSON. The base class carries the
 * common status fields. IGLOOBridgeReturnPayload is the single shape returned for every request,
 * with a detected-games list and a per-title optimization map that stay null unless filled.
 * IGLOOBridgeIsOptimizedReturnPayload holds only the map and converts to that shape.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using AGS.CommonLib.Models;

namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    [Serializable]
    public class AGSBridgeBaseReturnPayload
    {
        public bool Log { get; set; }

        public PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID AdapterID { get; set; }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public string Data { get; set; }

        public int ErrorCode { get; set; }
    }

    [Serializable]
    public class IGLOOBridgeReturnPayload : AGSBridgeBaseReturnPayload
    {
        public List<IGLOOGameInfo> DetectedGameLists { get; set; }

        public Dictionary<int, IGLOOOptimizedReturnStatus> GameOptimized { get; set; }
    }

    [Serializable]
    public class IGLOOBridgeIsOptimizedReturnPayload : AGSBridgeBaseReturnPayload
    {
        public Dictionary<int, IGLOOOptimizedReturnStatus> GameOptimized { get; set; }

        /// <summary>
        /// Copies the map reference and the status fields; Log, AdapterID and Data are not carried
        /// over.
        /// </summary>
        public IGLOOBridgeReturnPayload ToPayload()
        {
            IGLOOBridgeReturnPayload payload = new IGLOOBridgeReturnPayload();
            payload.GameOptimized = this.GameOptimized;
            payload.Success = this.Success;
            payload.ErrorCode = this.ErrorCode;
            payload.ErrorMessage = this.ErrorMessage;

            return payload;
        }
    }
}
