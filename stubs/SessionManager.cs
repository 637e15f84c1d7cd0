// Stand-in for the Session Manager, a separate program that can't be had here: the installed
// installation sets are the root directories listed, one a line, in the text file that the
// environment variable TORNETEC_INSTALLATIONSETS names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.SessionManagerInterfaces;

namespace torneTec.SessionManagerInterfaces
{
    /// <summary>
    /// The Session Manager's view of the installed installation sets.
    /// </summary>
    public interface ISessionManager
    {
        void Initialize();

        IEnumerable<IInstallationSetInfo> InstallationSets { get; }
    }

    /// <summary>
    /// One installation set: its root directory and its runtime license files.
    /// </summary>
    public interface IInstallationSetInfo
    {
        string RootDirectory { get; }

        IEnumerable<string> LicenseFilePaths { get; }
    }
}

namespace torneTec.SessionManager
{
    /// <summary>
    /// Reads the installation sets at Initialize; no variable or no file means none installed.
    /// </summary>
    public class InstallationSetServer : ISessionManager
    {
        public IEnumerable<IInstallationSetInfo> InstallationSets { get; private set; } = Enumerable.Empty<IInstallationSetInfo>();

        public void Initialize()
        {
            var path = Environment.GetEnvironmentVariable("TORNETEC_INSTALLATIONSETS");

            if (File.Exists(path))
            {
                InstallationSets = File.ReadAllLines(path).Select(root => new InstallationSetInfo(root)).ToList();
            }
        }

        private class InstallationSetInfo : IInstallationSetInfo
        {
            public InstallationSetInfo(string rootDirectory)
            {
                RootDirectory = rootDirectory;
            }

            public string RootDirectory { get; }

            /// <summary>
            /// The *.rtlf files in the root and in every folder below it.
            /// </summary>
            public IEnumerable<string> LicenseFilePaths
            {
                get
                {
                    return Directory.GetFiles(RootDirectory, "*.rtlf", SearchOption.AllDirectories);
                }
            }
        }
    }
}
