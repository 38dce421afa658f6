using System;
using System.IO;
using Dial.Infrastructure.Logging;

namespace Dial.PlugIns.Gold.Offline.Controller
{
    /// <summary>
    /// Hands out the loggers. All of them write to Log.txt in the program's folder of the user's
    /// local application data.
    /// </summary>
    public class LoggingController
    {
        public LoggerFactory Factory { get; private set; }

        public LoggingController()
        {
            Factory = new LoggerFactory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dial.PlugIns.Gold.Offline", "Log.txt"));
        }
    }
}
