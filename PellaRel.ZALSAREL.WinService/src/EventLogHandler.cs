namespace PellaRel.ZALSAREL.WinService
{
    /// <summary>
    /// Writes the service's event entries through the host's logging, so they reach the service's
    /// log file with everything else it logs.
    /// </summary>
    public class EventLogHandler
    {
        private readonly ILogger<EventLogHandler> _logger;

        public EventLogHandler(ILogger<EventLogHandler> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Writes one entry at information level.
        /// </summary>
        public void WriteEventEntry(string message)
        {
            _logger.LogInformation(message);
        }
    }
}
