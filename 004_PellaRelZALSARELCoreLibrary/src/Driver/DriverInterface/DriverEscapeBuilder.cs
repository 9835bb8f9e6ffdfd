/*
 * Declares an empty public class in the driver interface namespace; it has no members, so it holds
 * no state and offers no operations.
 */
using KmdListener.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Common;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DataInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Extensions;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public class DriverEscapeBuilder
    {
    }
}
