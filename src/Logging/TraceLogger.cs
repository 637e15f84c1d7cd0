using System;
using System.IO;
using System.Reflection;

namespace torneTec.SessionManagerGUI.Logging
{
    /// <summary>
    /// Appends one time-stamped line a call to the trace log, a file in the temp folder named
    /// after the running program.
    /// </summary>
    internal static class TraceLogger
    {
        private static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), Assembly.GetEntryAssembly().GetName().Name + ".log");

        internal static void LogInfo(string message)
        {
            Write("INFO", message);
        }

        internal static void LogError(string message)
        {
            Write("ERROR", message);
        }

        internal static void LogExceptionAsError(string message, Exception ex)
        {
            Write("ERROR", message + " " + ex);
        }

        internal static void LogExceptionAsInfo(string message, Exception ex)
        {
            Write("INFO", message + " " + ex);
        }

        /// <summary>
        /// Copies the trace log to the given path; false, and the error logged, when it can't.
        /// </summary>
        internal static bool SaveLogAs(string path)
        {
            try
            {
                File.Copy(LogFilePath, path, true);
                return true;
            }
            catch (Exception ex)
            {
                LogExceptionAsError(string.Format("Failed copying the log file to '{0}'.", path), ex);
                return false;
            }
        }

        private static void Write(string level, string message)
        {
            File.AppendAllText(LogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }
}
