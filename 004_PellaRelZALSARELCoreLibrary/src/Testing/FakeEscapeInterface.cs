/*
 * Holds one settable IEscapeInterface shared process-wide; null until assigned.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver;

namespace PellaRel.ZALSAREL.CoreLibrary.Testing
{
    public static class FakeEscapeInterface
    {
        public static IEscapeInterface Instance { get; set; }
    }
}
