/*
 * Runs the command-line tool: it parses the arguments, carries out the one action they select and
 * maps the outcome to a process exit code. Single commands go to ActionInterpreter, a log option
 * copies the trace log, Version and Help print text, and anything else prints the usage as a
 * syntax error. Each outcome is printed and logged, and the final code is logged just before
 * returning.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using torneTec.SessionManagerGUI.Logging;

namespace torneTec.SessionManagerGUI.IMLicUtil
{
    [SuppressMessage("Gendarme.Rules.Performance", "AvoidUnnecessarySpecializationRule", Justification = "Specialized method with attributes.")]
    internal class Program
    {
        /// <summary>
        /// These values become the process exit code through the int cast at the end; 0 means
        /// success and each failure path has its own positive value.
        /// </summary>
        private enum ReturnCode
        {
            Initial = -1,
            Success = 0,
            CommandLineSyntax = 1,
            ActionFailed = 2,
            ReportEx = 3,
            LogFile = 4,
            MainEx = 5
        };

        private static int Main(string[] args)
        {
            var ret = ReturnCode.Initial;

            try
            {
                // Set to Success first, so any branch that assigns no failure code ends with 0.
                ret = ReturnCode.Success;

                TraceLogger.LogInfo(@"IMLicUtil: start.");

                var parser = new CommandLineParser(args);

                if (!parser.Parse())
                {
                    // Parse returns false only after an exception inside it, which gives exit code
                    // 1.
                    ConsoleWriter.WriteErrorToConsole(parser.ParseError);
                    ret = ReturnCode.CommandLineSyntax;
                }
                else
                {
                    TraceLogger.LogInfo(string.Format("Action: '{0}'", parser.Action));

                    switch (parser.Action)
                    {
                        case CommandLineParser.ActionId.SingleCommand:
                            // The parameter summary is built once and reused in the log and
                            // console messages below, whatever the outcome.
                            var para = string.Format("Command:'{0}', LicenseName:'{1}', LicenseVersion:'{2}', LicenseID:'{3}', InstallationSet:'{4}', LicenseFileSourceDir:'{5}', LicenseFileMergeResult:'{6}'", parser.Command, parser.LicenseName, parser.LicenseVersion, parser.LicenseId, parser.InstallationSet, parser.LicenseFileSourceDir, parser.LicenseFileMergeResult);
                            try
                            {
                                var ia = new ActionInterpreter();

                                // A false result from RunSingle gives 2, and an exception it lets
                                // out gives 3; in both cases the failure line is printed with the
                                // parameters.
                                if (!ia.RunSingle(parser))
                                {
                                    ret = ReturnCode.ActionFailed;
                                }
                            }
                            catch (Exception ex)
                            {
                                ret = ReturnCode.ReportEx;
                                TraceLogger.LogExceptionAsError("Failed to perform action. " + para, ex);
                            }

                            if (ret == ReturnCode.Success)
                            {
                                ConsoleWriter.WriteInfoToConsole("Execution of action succeeded. " + para);
                            }
                            else
                            {
                                ConsoleWriter.WriteErrorToConsole("Execution of actions failed. " + para);
                            }

                            break;

                        case CommandLineParser.ActionId.LogFile:
                            // SaveLogAs gets the path from the -Log: option, and a false return
                            // gives exit code 4.
                            if (!TraceLogger.SaveLogAs(parser.Log))
                            {
                                ret = ReturnCode.LogFile;
                            }

                            if (ret == ReturnCode.Success)
                            {
                                ConsoleWriter.WriteInfoToConsole("Copying the log file succeeded. " + parser.Log);
                            }
                            else
                            {
                                ConsoleWriter.WriteErrorToConsole("Copying the log file failed. " + parser.Log);
                            }

                            break;

                        case CommandLineParser.ActionId.Version:
                            ConsoleWriter.WriteVersion();
                            break;

                        case CommandLineParser.ActionId.Help:
                            ConsoleWriter.WriteUsage();
                            break;

                        // This covers Undefined (no options given) and Error (conflicting
                        // options): both print the usage and return the syntax error code.
                        default:
                            ret = ReturnCode.CommandLineSyntax;
                            ConsoleWriter.WriteErrorToConsole(@"SYNTAX ERROR -->");
                            ConsoleWriter.WriteUsage();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything escaping the rest of Main is logged and gives exit code 5, so the
                // process still returns a defined value.
                TraceLogger.LogExceptionAsError(@"IMLicUtil: internal error.", ex);
                ret = ReturnCode.MainEx;
            }

            TraceLogger.LogInfo(string.Format("Shell return value: {0}", ret));
            TraceLogger.LogInfo(@"IMLicUtil: end.");

            return (int)ret;
        }
    }
}
