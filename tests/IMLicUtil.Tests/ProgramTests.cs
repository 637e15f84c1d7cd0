/*
 * Checks the options beside the commands. -Help must print the usage, and -Version must print four
 * dotted numbers. A run with no option, or with a command mixed with -Log, must give exit code 1
 * and the syntax text. -Log must copy the trace log, or give exit code 4 when it can't.
 */
using System;
using System.IO;
using Xunit;

namespace torneTec.SessionManagerGUI.IMLicUtil.Tests
{
    public class ProgramTests : ProgramRunner
    {
        [Fact]
        public void HelpPrintsTheUsage()
        {
            var (exitCode, output) = Run("-Help");

            Assert.Equal(0, exitCode);
            Assert.Contains("IMLICUTIL [-Command:activate|deactivate|listDongle|mergeLicenseFiles]", output);
        }

        [Fact]
        public void VersionPrintsTheFileVersion()
        {
            var (exitCode, output) = Run("-Version");

            Assert.Equal(0, exitCode);
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", output.Trim());
        }

        [Theory]
        [InlineData("")]
        [InlineData("-Command:listDongle -Log:trace.log")]
        public void NoOptionOrMixedActionsIsASyntaxError(string args)
        {
            // RemoveEmptyEntries turns "" into no arguments at all.
            var (exitCode, output) = Run(args.Split(' ', StringSplitOptions.RemoveEmptyEntries));

            Assert.Equal(1, exitCode);
            Assert.Contains("SYNTAX ERROR", output);
            Assert.Contains("SYNTAX:", output);
        }

        [Fact]
        public void LogCopiesTheTraceLog()
        {
            var copy = Path.Combine(Dir, "trace.log");

            Assert.Equal(0, Run("-Log:" + copy).ExitCode);
            Assert.Contains("IMLicUtil: start.", File.ReadAllText(copy));
            // The folder "missing" is never created, so the copy fails and the asserted exit code
            // is 4.
            Assert.Equal(4, Run("-Log:" + Path.Combine(Dir, "missing", "trace.log")).ExitCode);
        }
    }
}
