/*
 * Serializable holder pairing a support flag with a CFPS_State value.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    [Serializable]
    public sealed class CFPSPayload
    {
        public bool Supported { get; set; }
        /// <summary>
        /// Set independently of Supported; nothing links the two.
        /// </summary>
        public CFPS_State CFPSState { get; set; }
    }
}
