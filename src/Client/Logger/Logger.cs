using System;
using System.Globalization;

namespace Torritix.SupportAssist.Client.Logger
{
    /// <summary>
    /// Writes log lines.
    /// </summary>
    public interface ILogger
    {
        /// <summary>Writes an information line.</summary>
        void Info(string message);

        /// <summary>Writes a debug line.</summary>
        void Debug(string message);

        /// <summary>Writes an error line.</summary>
        void Error(string message);
    }

    /// <summary>
    /// Hands out loggers named after their type.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Logger for the given type.
        /// </summary>
        public static ILogger GetLogger(Type type)
        {
            return new ConsoleLogger(type.Name);
        }

        /// <summary>
        /// Writes each line with time, level, type name and message to the console's error stream,
        /// so that a host's own output stays apart.
        /// </summary>
        private sealed class ConsoleLogger : ILogger
        {
            private readonly string _typeName;

            public ConsoleLogger(string typeName)
            {
                _typeName = typeName;
            }

            public void Info(string message) => Write("INFO", message);

            public void Debug(string message) => Write("DEBUG", message);

            public void Error(string message) => Write("ERROR", message);

            private void Write(string level, string message)
            {
                Console.Error.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)} [{level}] {_typeName}: {message}");
            }
        }
    }
}
