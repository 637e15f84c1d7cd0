/*
 * Builds zip archives in a source folder, runs mergeLicenseFiles, then opens the result as a zip
 * to read its entries. The success case shows that a .zip and a .piz are both read and that the
 * lines of entries with the same name are joined, each line once. The refusal cases need exit code
 * 2 and no target file at all.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace torneTec.SessionManagerGUI.IMLicUtil.Tests
{
    public class MergeTests : ProgramRunner
    {
        private readonly string source;

        public MergeTests()
        {
            source = Directory.CreateDirectory(Path.Combine(Dir, "source")).FullName;
        }

        [Fact]
        public void MergeJoinsZipAndPizIntoOneArchive()
        {
            // L2 and K2 are in both archives, so the expected three-line results prove duplicates
            // are kept once.
            WriteArchive(Path.Combine(source, "a.zip"), ("license.dsp", "L1\nL2"), ("keys.dsp", "K1\nK2"));
            WriteArchive(Path.Combine(source, "b.piz"), ("license.dsp", "L2\nL3"), ("keys.dsp", "K2\nK3"));
            // The .piz target is still opened with ZipFile.OpenRead, so it must be zip data under
            // that extension.
            var target = Path.Combine(Dir, "out.piz");

            var (exitCode, _) = Run("-Command:mergeLicenseFiles", "-LicenseFileSourceDir:" + source, "-LicenseFileMergeResult:" + target);

            Assert.Equal(0, exitCode);
            using (var zip = ZipFile.OpenRead(target))
            {
                Assert.Equal(new[] { "L1", "L2", "L3" }, ReadLines(zip, "license.dsp"));
                Assert.Equal(new[] { "K1", "K2", "K3" }, ReadLines(zip, "keys.dsp"));
            }
        }

        /// <summary>
        /// The refusals are a .txt target, a loose .dsp file next to the archive, and a second
        /// archive without keys.dsp.
        /// </summary>
        [Theory]
        [InlineData("out.txt", null)]
        [InlineData("out.zip", "loose.dsp")]
        [InlineData("out.zip", "nokeys.zip")]
        public void MergeRefusesAndWritesNoTarget(string targetName, string extraFile)
        {
            WriteArchive(Path.Combine(source, "a.zip"), ("license.dsp", "L1"), ("keys.dsp", "K1"));
            if (extraFile == "loose.dsp")
            {
                File.WriteAllText(Path.Combine(source, extraFile), "L9");
            }
            else if (extraFile != null)
            {
                WriteArchive(Path.Combine(source, extraFile), ("license.dsp", "L9"));
            }
            var target = Path.Combine(Dir, targetName);

            var (exitCode, _) = Run("-Command:mergeLicenseFiles", "-LicenseFileSourceDir:" + source, "-LicenseFileMergeResult:" + target);

            Assert.Equal(2, exitCode);
            Assert.False(File.Exists(target));
        }

        private static void WriteArchive(string path, params (string Name, string Text)[] entries)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var (name, text) in entries)
                {
                    // Disposing the writer closes this entry before the next CreateEntry, which a
                    // Create-mode archive needs.
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    {
                        writer.Write(text);
                    }
                }
            }
        }

        private static string[] ReadLines(ZipArchive zip, string name)
        {
            using (var reader = new StreamReader(zip.GetEntry(name).Open()))
            {
                // Splitting on '\n' and trimming also drops a trailing '\r'. Empty lines are
                // removed and the rest sorted, so "L3\r\nL1\n" gives ["L1", "L3"] and the merged
                // line order is not asserted.
                return reader.ReadToEnd().Split('\n').Select(line => line.Trim()).Where(line => line.Length != 0).OrderBy(line => line).ToArray();
            }
        }
    }
}
