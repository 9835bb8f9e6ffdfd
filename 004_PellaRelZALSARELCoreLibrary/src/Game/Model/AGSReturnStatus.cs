/*
 * Holds the status objects that AGS3Service workers fill, plus the game record used both in
 * requests and in detection results. IGLOOReturnStatus starts with Success false and ErrorCode -1,
 * so a worker that never reaches the library call reports those values. Its ToPayload, and the
 * hiding version in IGLOODetectReturnStatus that also copies the detected list, turn a status into
 * the serialized payload.
 */
using AGS.CommonLib.Models;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Game.Model
{
    public class IGLOOOptimizedReturnStatus
    {
        public bool Status { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class IGLOOGameInfo
    {
        public int TitleId { get; set; }

        public string GameName { get; set; }

        public bool Detected { get; set; }

        public bool Optimizable { get; set; }

        public bool Optimized { get; set; }

        public int AppliedProfile { get; set; }

        public string EXEPath { get; set; }

        public int IGTAvailable { get; set; }

        public bool IGTEnabled { get; set; }

        public string OldImageInfo { get; set; }
        public bool WasOptimizable { get; set; }
    }
    public class IGLOOReturnStatus
    {
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }
        public IGLOOBridgeReturnPayload ToPayload()
        {
            IGLOOBridgeReturnPayload payload = new IGLOOBridgeReturnPayload();
            payload.Success = this.Success;
            payload.ErrorCode = this.ErrorCode;
            payload.ErrorMessage = this.ErrorMessage;

            return payload;
        }
        public int ErrorCode { get; set; } = -1;
    }

    public class IGLOODetectReturnStatus : IGLOOReturnStatus
    {
        public List<IGLOOGameInfo> DetectedGameLists { get; set; }

        /// <summary>
        /// Declared with new rather than override, so it runs only when the static type is
        /// IGLOODetectReturnStatus, as it is in the Detect and ReScan calls.
        /// </summary>
        public new IGLOOBridgeReturnPayload ToPayload()
        {
            IGLOOBridgeReturnPayload payload = new IGLOOBridgeReturnPayload();
            payload.DetectedGameLists = this.DetectedGameLists;
            payload.Success = this.Success;
            payload.ErrorCode = this.ErrorCode;
            payload.ErrorMessage = this.ErrorMessage;

            return payload;
        }
    }
}
