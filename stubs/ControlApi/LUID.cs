// Stand-in for the managed graphics control wrapper (namespace ControlApi): its adapter LUID, which
// the core library's Model.Backend.LUID converts from and compares with.
namespace ControlApi
{
    /// <summary>
    /// Locally unique adapter id, low part first as in the native LUID. Two are equal when both
    /// parts match.
    /// </summary>
    public struct LUID
    {
        public uint LowPart;
        public uint HighPart;

        public static bool operator ==(LUID x, LUID y) { return x.LowPart == y.LowPart && x.HighPart == y.HighPart; }
        public static bool operator !=(LUID x, LUID y) { return !(x == y); }
        public override bool Equals(object obj) { return obj is LUID other && this == other; }
        public override int GetHashCode() { return (int)(LowPart ^ HighPart); }
    }
}
