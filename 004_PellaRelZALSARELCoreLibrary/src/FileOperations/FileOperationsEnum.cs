using System;

namespace PellaRel.ZALSAREL.CoreLibrary.FileOperations
{
    /// <summary>
    /// Enum class for file operations.
    /// </summary>
    public enum FileOperationsEnum
    {
#pragma warning disable  1591
        /// <summary>
        /// Members take implicit values starting at zero, so reordering changes any stored or
        /// compared numeric value.
        /// </summary>
        Copy,
        Move,
        Extract,
        DeleteFile,
        DeleteFolder,
#pragma warning restore  1591
    }
}
