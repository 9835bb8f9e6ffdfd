/*
 * Holds one settable, nullable IEscapeInterface instance as process-wide static state.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver;

namespace PellaRel.ZALSAREL.CoreLibrary.Testing;

public static class FakeEscapeInterface
{
    public static IEscapeInterface? Instance { get; set; }
}
