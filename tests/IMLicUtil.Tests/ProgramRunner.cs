/*
 * Base of the test classes. Each instance makes its own temp folder, Run starts IMLicUtil.dll
 * through dotnet and returns the exit code with the full standard output, and Dispose deletes the
 * folder. xUnit builds a fresh instance for every test, so no files carry over between tests.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace torneTec.SessionManagerGUI.IMLicUtil.Tests
{
    /// <summary>
    /// Runs the built program as a user does, in a folder of its own: its temp folder and the
    /// files that TORNETEC_DONGLES and TORNETEC_INSTALLATIONSETS name lie there.
    /// </summary>
    public abstract class ProgramRunner : IDisposable
    {
        protected readonly string Dir = Directory.CreateTempSubdirectory("imlicutil-").FullName;

        protected string DonglesFile => Path.Combine(Dir, "dongles.txt");

        protected string InstallationSetsFile => Path.Combine(Dir, "installationsets.txt");

        protected (int ExitCode, string Output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            // ArgumentList passes each argument on its own, so a path with spaces after
            // "-InstallationSet:" stays one argument.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "IMLicUtil.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // On Unix, Path.GetTempPath reads TMPDIR, which puts the program's trace log under Dir
            // and away from other runs.
            start.Environment["TMPDIR"] = Directory.CreateDirectory(Path.Combine(Dir, "tmp")).FullName;
            start.Environment["TORNETEC_DONGLES"] = DonglesFile;
            start.Environment["TORNETEC_INSTALLATIONSETS"] = InstallationSetsFile;

            using (var process = Process.Start(start))
            {
                // The output is read to its end before WaitForExit, so a full pipe cannot stall
                // the child.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
