/*
 * Forwards log messages to an NLog logger through one shared instance. The static constructor
 * creates the instance and logger and loads filter flags from configuration; WriteLine then
 * prefixes the caller's type name, applies the filters to all but Error and Fatal messages, and
 * passes the message on only if NLog has that level enabled.
 */
using IXROREL.CommonLibrary.Config;
using IXROREL.CommonLibrary.Logging;
using NLog;
using System;
using static IXROREL.CommonLibrary.Config.ConfigService;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;

namespace PellaRel.ZALSAREL.CoreLibrary.Logging
{
    public class LoggingServices : ILoggingServices
    {
        /// <summary>
        /// The initializer runs before the static constructor, which replaces this value with the
        /// configured filters.
        /// </summary>
        public static LogFilters Filters { get; } = LogFilters.ErrorsAndStartup;
        public static int DebugRetainDays { get; } = 14;

        public static int ReleaseRetainDays { get; } = 7;

        public static bool Enabled { get; set; } = true;
        public static LoggingServices Instance { get; }

        public static Logger logger { get; private set; }

        static LoggingServices()
        {
            Instance = Instance ?? new LoggingServices();
            logger = NLog.LogManager.GetCurrentClassLogger();
            Filters = ConfigService.GetLogFiltersFromConfigFile();
        }

        public void WriteLine<T>(string message, LogLevel logLevel = LogLevel.Trace, Exception exception = null, LogFilters filters = LogFilters.None)
        {
            if (logger == null)
                return;

            // WriteLine<DSAManager>("x") produces "\tDSAManager. x".
            message = "\t" + typeof(T).Name + ". " + message;

            // The default None always passes, since HasFlag of zero is true; Error and Fatal skip
            // the filter check entirely.
            if (logLevel != LogLevel.Error && logLevel != LogLevel.Fatal && !LoggingEnabledForFilters(filters))
                return;

            // A level NLog has disabled, or a level not listed here, drops the message silently.
            if (logLevel == LogLevel.Trace && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Trace(exception, message);
            }
            else if (logLevel == LogLevel.Debug && logger.IsEnabled(NLog.LogLevel.Debug))
            {
                logger.Debug(exception, message);
            }
            else if (logLevel == LogLevel.Error && logger.IsEnabled(NLog.LogLevel.Error))
            {
                logger.Error(exception, message);
            }
            else if (logLevel == LogLevel.Fatal && logger.IsEnabled(NLog.LogLevel.Fatal))
            {
                logger.Fatal(exception, message);
            }
            else if (logLevel == LogLevel.Info && logger.IsEnabled(NLog.LogLevel.Info))
            {
                logger.Info(exception, message);
            }
            else if (logLevel == LogLevel.Warning && logger.IsEnabled(NLog.LogLevel.Warn))
            {
                logger.Warn(exception, message);
            }
        }

        private bool LoggingEnabledForFilters(LogFilters logFilters)
        {
            // True only when every flag in logFilters is also set in the configured Filters.
            return (Filters.HasFlag(logFilters));
        }
    }
}
