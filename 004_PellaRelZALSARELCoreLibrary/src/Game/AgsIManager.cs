/*
 * Abstracts creation of AGS library objects and classification of their IntPtr results, letting
 * AGS3Service accept another implementation. CallFromApp selects AGSManager, otherwise AGSClient;
 * both use the production environment.
 */
using AGS;
using AGS.CommonLib;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Game
{
    public interface IAgsInstanceManager
    {
       IAGS GetAgsObject(bool bCallFromApp);
        bool IsError(IntPtr result);
    }

    public class AgsInstanceManager : IAgsInstanceManager
    {
        public IAGS GetAgsObject(bool bCallFromApp)
        {

            // This static setting changes the whole process and is reapplied on every call.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (bCallFromApp)
                return new AGSManager(AGSEnvironment.Production);
            else
                return new AGSClient(AGSEnvironment.Production);
        }

        public bool IsError(IntPtr result)
        {
            return AGS.CommonLib.Extensions.IntPtrExtensions.IsError(result);
        }
    }
}
