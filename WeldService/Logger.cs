/*
 * Static file logger: iniLogger must run first to set the file path and the version used in the
 * header. Log stamps each message with time and class name, prints it to the console and appends
 * it to the file, re-creating the file with a two-line header when it is missing and trimming it
 * when it grows large. Log_unique appends without class name, console output or trimming. All
 * methods share the static path and version.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldService
{
    public static class Logger
    {
        private static string _logFilePath;
        private static string WeldService_Version;
        public static void iniLogger(string logPath, string logName, string version)
        {
            string path = logPath;
            // The path is plain concatenation, so logPath needs a trailing separator: "logs/" +
            // "weld.txt" gives "logs/weld.txt".
            _logFilePath = string.Format(logPath + logName);
            WeldService_Version = version;
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (!File.Exists(_logFilePath))
            {
                // The header is a creation line plus a version line, each stamped
                // yy-MM-dd_HH:mm:ss.fff.
                string line = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + " *** Create Log File *** " + Environment.NewLine;
                string line_2 = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + "WeldService Version : " + WeldService_Version + Environment.NewLine;
                File.WriteAllText(_logFilePath, line, Encoding.UTF8);
                File.AppendAllText(_logFilePath, line_2, Encoding.UTF8);
            }
        }
        public static void Log(string className, string logMessage)
        {
            try
            {
                if (!File.Exists(_logFilePath))
                {
                    string line = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + " *** Create Log File *** " + Environment.NewLine;
                    string line_2 = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + "WeldService Version : " + WeldService_Version + Environment.NewLine;
                    File.WriteAllText(_logFilePath, line, Encoding.UTF8);
                    File.AppendAllText(_logFilePath, line_2, Encoding.UTF8);
                }
                FileInfo fi = new FileInfo(_logFilePath);
                if (fi.Exists)
                {
                    // Past 10485760 bytes, the first 50000 lines are dropped and the rest
                    // rewritten without a header; a file with fewer lines becomes empty.
                    if (fi.Length > 10485760)
                    {
                        var lines = File.ReadAllLines(_logFilePath).Skip(50000);
                        File.WriteAllLines(_logFilePath, lines);
                    }
                }

                // The file line ends with a space before the newline; the console line has
                // neither.
                string logLine = string.Format("{0} [{1}] {2} {3}", DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff"), className, logMessage, Environment.NewLine);
                Console.WriteLine(string.Format("{0} [{1}] {2}", DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff"), className, logMessage));
                File.AppendAllText(_logFilePath, logLine, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Any failure is only printed, so Log never throws to its caller.
                Console.WriteLine(ex);
            }
        }
        public static void Log_unique(string logMessage)
        {
            // Unlike Log, there is no try/catch here, so file errors reach the caller.
            if (!File.Exists(_logFilePath))
            {
                string line = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + " *** Create Log File *** " + Environment.NewLine;
                string line_2 = DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff ") + "WeldService Version : " + WeldService_Version + Environment.NewLine;
                File.WriteAllText(_logFilePath, line, Encoding.UTF8);
                File.AppendAllText(_logFilePath, line_2, Encoding.UTF8);
            }
            string logLine = string.Format("{0} {1} {2}", DateTime.Now.ToString("yy-MM-dd_HH:mm:ss.fff"), logMessage, Environment.NewLine);
            File.AppendAllText(_logFilePath, logLine, Encoding.UTF8);
        }
    }
}
