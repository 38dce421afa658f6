// Stand-in for the maker's logging library (Dial.Infrastructure.Logging): loggers named after
// their type that append to one log file.
using System;
using System.IO;

namespace Dial.Infrastructure.Logging
{
    public interface ILogger
    {
        void Error(string message);
        void Error(Exception exception, string message);
    }

    public class LoggerFactory
    {
        private readonly string _logFilePath;

        public LoggerFactory(string logFilePath)
        {
            _logFilePath = logFilePath;
        }

        public ILogger CreateForType<T>()
        {
            return new FileLogger(_logFilePath, typeof(T).Name);
        }

        private class FileLogger : ILogger
        {
            private static readonly object WriteLock = new object();
            private readonly string _path;
            private readonly string _name;

            public FileLogger(string path, string name)
            {
                _path = path;
                _name = name;
            }

            public void Error(string message)
            {
                lock (WriteLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_path));
                    File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {_name}: {message}{Environment.NewLine}");
                }
            }

            public void Error(Exception exception, string message)
            {
                Error(message + Environment.NewLine + exception);
            }
        }
    }
}
