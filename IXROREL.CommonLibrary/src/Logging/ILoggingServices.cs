/*
 * Callers that omit arguments log at Verbose, with no exception and no filters.
 */
using System;

namespace IXROREL.CommonLibrary.Logging
{
    public interface ILoggingServices
    {
        void WriteLine<T>(string message, LogLevel logLevel = LogLevel.Verbose, Exception exception = null, LogFilters filters = LogFilters.None);
    }
}
