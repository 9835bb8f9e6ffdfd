/*
 * Contract for getting an IAGS object and testing native pointer results for errors.
 */
using AGS;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Game
{
    public interface IAgsInstanceManager
    {
        IAGS GetAgsObject(bool bCallFromApp);
        bool IsError(System.IntPtr result);
    }
}
