/*
 * Contract for a handler whose single Invoke call asynchronously yields a ReturnPayload.
 */
using System.Threading.Tasks;
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.D3D
{
    public interface ID3DHandler
    {
        Task<ReturnPayload> Invoke();
    }
}
