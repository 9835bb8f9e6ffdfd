/*
 * Contract for a power handler: a single asynchronous Invoke returning a ReturnPayload.
 */
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Power
{
    public interface IPowerHandler
    {
        Task<ReturnPayload> Invoke();
    }
}
