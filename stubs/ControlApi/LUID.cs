// Stand-in for the managed graphics control wrapper (namespace ControlApi): its adapter LUID, which
// the core library's Model.Backend.LUID converts from and compares with.
namespace ControlApi
{
    /// <summary>
    /// Locally unique adapter id, low part first as in the native LUID.
    /// </summary>
    public struct LUID
    {
        public uint LowPart;
        public uint HighPart;
    }
}
