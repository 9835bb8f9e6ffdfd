/*
 * Keeps one lazily built logger for the whole helper. The constructor fixes the log path once and
 * tries to create its folder; Info, Error and Exception pass a level to Write, which stamps the
 * line and, under one lock, prints it and appends it to the file.
 */
namespace Shared
{
    /// <summary>
    /// The helper's log: each line, stamped with the time and its level, goes to the console and
    /// to &lt;local application data&gt;/&lt;program&gt;/&lt;program&gt;.log.
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Lazy builds the instance on first use of Instance, thread-safely by default.
        /// </summary>
        private static readonly Lazy<Logger> _instance = new(() => new Logger());
        private readonly object _lock = new();
        private readonly string _file;

        private Logger()
        {
            string program = AppDomain.CurrentDomain.FriendlyName;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), program);
            _file = Path.Combine(folder, program + ".log");
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                // Only reported: appends to a missing folder then throw an IOException, which
                // Write ignores.
                Console.WriteLine($"Logger. Can't create the log folder {folder}: {ex.Message}");
            }
        }

        public static Logger Instance => _instance.Value;

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Exception(string message, Exception exception)
        {
            // Interpolation uses the exception's ToString, so type, message and stack trace share
            // the line.
            Write("ERROR", $"{message} {exception}");
        }

        /// <summary>
        /// A line that cannot be written to the file still reaches the console.
        /// </summary>
        private void Write(string level, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            // Keeps concurrent lines whole and in the same order on console and file.
            lock (_lock)
            {
                Console.WriteLine(line);
                try
                {
                    File.AppendAllText(_file, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
