/*
 * Runs the built program's activate and deactivate commands against two installation sets that
 * each test lays out in its own folder, then compares every .rtlf file line by line. The
 * constructor lists both set roots in the installation-sets file, so each Run sees set1 and set2.
 * Every case starts from the same files, so the expected arrays differ from the written ones only
 * where a line was meant to change. The asserted exit codes are 0 when lines changed and 2 when
 * the filters fit nothing or the name is empty.
 */
using System.IO;
using Xunit;

namespace torneTec.SessionManagerGUI.IMLicUtil.Tests
{
    public class ActivationTests : ProgramRunner
    {
        private readonly string set1;
        private readonly string set2;

        /// <summary>
        /// Two installation sets: set1 with .rtlf files in its root and in a subfolder, set2 with
        /// one.
        /// </summary>
        public ActivationTests()
        {
            set1 = Directory.CreateDirectory(Path.Combine(Dir, "set1")).FullName;
            set2 = Directory.CreateDirectory(Path.Combine(Dir, "set2")).FullName;
            Directory.CreateDirectory(Path.Combine(set1, "sub"));
            File.WriteAllLines(InstallationSetsFile, new[] { set1, set2 });
            // The header line must survive untouched. The two Designer lines differ only by
            // version, and Viewer shares version and ID with them, so only the name tells it
            // apart.
            File.WriteAllLines(Path.Combine(set1, "a.rtlf"), new[] { "[licenses]", "Designer;1.0;100", "#Designer;2.0;100", "Viewer;1.0;100" });
            File.WriteAllLines(Path.Combine(set1, "sub", "b.rtlf"), new[] { "#Designer;1.0;100" });
            File.WriteAllLines(Path.Combine(set2, "c.rtlf"), new[] { "Designer;1.0;100", "#Designer;3.0;300" });
        }

        [Fact]
        public void DeactivateChangesJustTheFittingLine()
        {
            // The lowercase name must still hit "Designer". Version 1.0 and ID 100 leave one line
            // of a.rtlf to gain a '#'. b.rtlf already carries its '#', and c.rtlf fits too but
            // lies in set2, so it must stay as written.
            var (exitCode, _) = Run("-Command:deactivate", "-LicenseName:designer", "-LicenseVersion:1.0", "-LicenseID:100", "-InstallationSet:" + set1);

            Assert.Equal(0, exitCode);
            Assert.Equal(new[] { "[licenses]", "#Designer;1.0;100", "#Designer;2.0;100", "Viewer;1.0;100" }, File.ReadAllLines(Path.Combine(set1, "a.rtlf")));
            Assert.Equal(new[] { "#Designer;1.0;100" }, File.ReadAllLines(Path.Combine(set1, "sub", "b.rtlf")));
            Assert.Equal(new[] { "Designer;1.0;100", "#Designer;3.0;300" }, File.ReadAllLines(Path.Combine(set2, "c.rtlf")));
        }

        [Fact]
        public void ActivateWithWildcardsReachesEverySet()
        {
            // With '*' for version, ID and set, every Designer line in both sets loses its '#',
            // including b.rtlf in the subfolder and the 3.0/300 line in set2. Viewer and the
            // header are left as written.
            var (exitCode, _) = Run("-Command:activate", "-LicenseName:Designer", "-LicenseVersion:*", "-LicenseID:*", "-InstallationSet:*");

            Assert.Equal(0, exitCode);
            Assert.Equal(new[] { "[licenses]", "Designer;1.0;100", "Designer;2.0;100", "Viewer;1.0;100" }, File.ReadAllLines(Path.Combine(set1, "a.rtlf")));
            Assert.Equal(new[] { "Designer;1.0;100" }, File.ReadAllLines(Path.Combine(set1, "sub", "b.rtlf")));
            Assert.Equal(new[] { "Designer;1.0;100", "Designer;3.0;300" }, File.ReadAllLines(Path.Combine(set2, "c.rtlf")));
        }

        [Fact]
        public void VersionThatNoLineHoldsFails()
        {
            var (exitCode, _) = Run("-Command:activate", "-LicenseName:Designer", "-LicenseVersion:9.0", "-LicenseID:*", "-InstallationSet:" + set1);

            // Version 9.0 is on no line of set1, so nothing changes and the run must end with exit
            // code 2.
            Assert.Equal(2, exitCode);
        }

        [Fact]
        public void EmptyLicenseNameIsRefusedWithTheActionText()
        {
            var (exitCode, output) = Run("-Command:activate", "-LicenseName:", "-LicenseVersion:1.0", "-LicenseID:100", "-InstallationSet:" + set1);

            // Besides exit code 2, the output must name the empty option and echo the command with
            // the empty name it was given.
            Assert.Equal(2, exitCode);
            Assert.Contains("LicenseName: is empty.", output);
            Assert.Contains("Can not perform command: 'activate',name: ''", output);
        }
    }
}
