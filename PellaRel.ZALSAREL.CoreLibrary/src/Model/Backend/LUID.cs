/*
 * Mirrors ControlApi.LUID as an unsigned two-part identifier whose equality depends on both
 * halves.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public struct LUID
    {
        public uint LowPart;
        public uint HighPart;
        /// <summary>
        /// Copies both halves, so a ControlApi.LUID can be used wherever this struct is expected.
        /// </summary>
        public static implicit operator LUID(ControlApi.LUID x) { return new LUID() { LowPart = x.LowPart, HighPart = x.HighPart }; }
        public static bool operator ==(LUID x, LUID y) { return Equals(x, y); }
        /// <summary>
        /// Lets a ControlApi.LUID on the left be compared without converting it first.
        /// </summary>
        public static bool operator ==(ControlApi.LUID x, LUID y) { return Equals(x, y); }
        public static bool operator !=(LUID x, LUID y) { return !(x == y); }
        public static bool operator !=(ControlApi.LUID x, LUID y) { return !(x == y); }
        /// <summary>
        /// Two values are equal only when both halves match. For example, High 0, Low 5 against
        /// High 0, Low 6 is unequal.
        /// </summary>
        public static bool Equals(LUID left, LUID right) {
            return left.HighPart == right.HighPart && left.LowPart == right.LowPart;
        }
        public static bool Equals(ControlApi.LUID left, LUID right)
        {
            return left.HighPart == right.HighPart && left.LowPart == right.LowPart;
        }
    }

    
}
