/*
 * Contract for a system handler: a single asynchronous Invoke returning a ReturnPayload.
 */
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.System
{
    public interface ISystemHandler
    {
        Task<ReturnPayload> Invoke();
    }
}
