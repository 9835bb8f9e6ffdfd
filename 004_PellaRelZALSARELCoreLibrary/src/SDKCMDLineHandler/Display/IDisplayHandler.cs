/*
 * Contract for a display handler: a single asynchronous Invoke returning a ReturnPayload.
 */
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Display
{
    public interface IDisplayHandler
    {
        Task<ReturnPayload> Invoke();
    }
}
