/*
 * Holds only a success flag, marked serializable for exchange as a result.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    [Serializable]
    public class TitanSDKReturnaPayload
    {
        public bool Status { get; set; }
    }
}
