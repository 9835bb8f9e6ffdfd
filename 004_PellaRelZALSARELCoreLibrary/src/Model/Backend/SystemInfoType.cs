using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    /// <summary>
    /// System Information Type
    /// </summary>
    public enum SystemInfoType
    {
        /// <summary>
        /// Core Family
        /// </summary>
        CoreFamily,
    }
}
