/*
 * Writes dongle lines to the file that TORNETEC_DONGLES names and runs listDongle. It checks the
 * printed count, the field block of each dongle, and that one malformed line fails the whole run
 * with exit code 2.
 */
using System;
using System.IO;
using Xunit;

namespace torneTec.SessionManagerGUI.IMLicUtil.Tests
{
    public class DongleTests : ProgramRunner
    {
        [Fact]
        public void ListDongleFiltersByLicenseId()
        {
            File.WriteAllLines(DonglesFile, new[] { "1;11;100", "2;22;200", "3;33;300" });

            // ID 200 fits only the second line, so the count is 1, and SerialHigh, SerialLow and
            // LicenseID follow on consecutive lines.
            var (exitCode, output) = Run("-Command:listDongle", "-LicenseID:200");

            Assert.Equal(0, exitCode);
            Assert.Contains("Found number of dongles: 1", output);
            Assert.Contains(string.Join(Environment.NewLine, "SerialHigh:2", "SerialLow:22", "LicenseID:200"), output);
            Assert.DoesNotContain("LicenseID:100", output);

            (exitCode, output) = Run("-Command:listDongle", "-LicenseID:*");

            Assert.Equal(0, exitCode);
            Assert.Contains("Found number of dongles: 3", output);
            Assert.Contains("LicenseID:100", output);
            Assert.Contains("LicenseID:300", output);
        }

        [Fact]
        public void MalformedDongleLineFails()
        {
            // "2;22" has two fields, so reading the dongles throws even though the first line is
            // valid.
            File.WriteAllLines(DonglesFile, new[] { "1;11;100", "2;22" });

            var (exitCode, output) = Run("-Command:listDongle", "-LicenseID:*");

            Assert.Equal(2, exitCode);
            Assert.Contains("Failed collecting information about local dongles.", output);
        }
    }
}
