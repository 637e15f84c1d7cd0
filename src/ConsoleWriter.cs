/*
 * Sends every user-facing message both to the trace log and to standard output, so the console
 * output is also kept in the log. Info and error messages differ only in the log level, and the
 * version and usage writers build their text and pass it through the info path.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using torneTec.SessionManagerGUI.Logging;

namespace torneTec.SessionManagerGUI.IMLicUtil
{
    internal static class ConsoleWriter
    {
        /// <summary>
        /// Read again from the entry assembly's file on each access, so it gives the file version
        /// of the running executable.
        /// </summary>
        private static string FileVersion => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
        private static string ProductVersion => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;

        /// <summary>
        /// Logs at error level before printing; the console text is the same as for info.
        /// </summary>
        internal static void WriteErrorToConsole(string str)
        {
            TraceLogger.LogError(str);
            System.Console.WriteLine(str);
        }

        /// <summary>
        /// Prints the file version string as one info line.
        /// </summary>
        internal static void WriteVersion()
        {
            WriteInfoToConsole(FileVersion);
        }

        internal static void WriteUsage()
        {
            // The usage text is built into one string, so it goes to the log as one entry and to
            // the console as one write. The listed options mirror the patterns in
            // CommandLineParser.
            var sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine(@"SYNTAX:");
            sb.AppendLine();
            sb.AppendLine(@"    IMLICUTIL [-Command:activate|deactivate|listDongle|mergeLicenseFiles]");
            sb.AppendLine(@"                        The command to perform.");
            sb.AppendLine(@"              [-LicenseName:<license name>]");
            sb.AppendLine(@"                        The license name.");
            sb.AppendLine(@"                        (Applies to commands activate | deactivate.)");
            sb.AppendLine(@"              [-LicenseVersion:<license version>|*]");
            sb.AppendLine(@"                        The command is applied either to the specified");
            sb.AppendLine(@"                        license version or to all by using * as wildcard.");
            sb.AppendLine(@"                        (Applies to commands activate | deactivate.)");
            sb.AppendLine(@"              [-LicenseID:<dongle identification number>|*]");
            sb.AppendLine(@"                        The command is applied either to the specified");
            sb.AppendLine(@"                        license ID or to all by using * as wildcard.");
            sb.AppendLine(@"                        (Applies to commands activate | deactivate | listDongle.)");
            sb.AppendLine(@"              [-InstallationSet:<path to installation set root>|*]");
            sb.AppendLine(@"                        The command is applied either to the specified");
            sb.AppendLine(@"                        Installation Set or to all by using * as wildcard.");
            sb.AppendLine(@"                        (Applies to commands activate | deactivate.)");
            sb.AppendLine(@"              [-LicenseFileSourceDir:<folder path>]");
            sb.AppendLine(@"                        The full path the directory containing the license files to be merged.");
            sb.AppendLine(@"                        (Applies to command mergeLicenseFiles.)");
            sb.AppendLine(@"              [-LicenseFileMergeResult:<file path>]");
            sb.AppendLine(@"                        The full path of the zip file which should created to store the merged license files.");
            sb.AppendLine(@"                        (Applies to command mergeLicenseFiles.)");
            sb.AppendLine(@"              [-Version]");
            sb.AppendLine(@"                        Display version information.");
            sb.AppendLine(@"              [-Help]");
            sb.AppendLine(@"                        Display this information.");
            sb.AppendLine();
            sb.AppendLine(@"RETURN VALUES:");
            sb.AppendLine(@"    '0', if the action was performed successfully.");
            sb.AppendLine(@"    Otherwise an error occurred.");
            sb.AppendLine();

            WriteInfoToConsole(sb.ToString());
        }

        /// <summary>
        /// Logs before printing, so the message reaches the trace log even if the console write
        /// then throws.
        /// </summary>
        internal static void WriteInfoToConsole(string msgToConsole)
        {
            TraceLogger.LogInfo(msgToConsole);
            System.Console.WriteLine(msgToConsole);
        }
    }
}
