using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace torneTec.SessionManagerGUI.Licensing
{
    /// <summary>
    /// A runtime license file (RTLF): plain text, one license a line as
    /// &lt;name&gt;;&lt;version&gt;;&lt;license ID&gt;, a deactivated license behind a leading '#'.
    /// Any other line is kept as it stands. Names, versions and IDs compare ignoring case.
    /// </summary>
    public class RuntimeLicenseFile
    {
        private List<string> lines = new List<string>();

        public string Path { get; private set; }

        /// <summary>
        /// Reads the file; false when it can't be read.
        /// </summary>
        public bool TryLoad(string path)
        {
            try
            {
                this.lines = File.ReadAllLines(path).ToList();
                Path = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when any license line, active or not, has that name.
        /// </summary>
        public bool Contains(string licenseName)
        {
            return this.lines.Any(line => Fits(line, licenseName, null, null));
        }

        public bool ActivateLicense(string licenseName)
        {
            return SetActive(true, licenseName, null, null);
        }

        public bool DeactivateLicense(string licenseName)
        {
            return SetActive(false, licenseName, null, null);
        }

        public bool ActivateLicenseFilterByID(string licenseName, string licenseId)
        {
            return SetActive(true, licenseName, null, licenseId);
        }

        public bool DeactivateLicenseFilterByID(string licenseName, string licenseId)
        {
            return SetActive(false, licenseName, null, licenseId);
        }

        public bool ActivateLicenseFilterByVersion(string licenseName, string licenseVersion)
        {
            return SetActive(true, licenseName, licenseVersion, null);
        }

        public bool DeactivateLicenseFilterByVersion(string licenseName, string licenseVersion)
        {
            return SetActive(false, licenseName, licenseVersion, null);
        }

        public bool ActivateLicenseFilterByVersionAndID(string licenseName, string licenseVersion, string licenseId)
        {
            return SetActive(true, licenseName, licenseVersion, licenseId);
        }

        public bool DeactivateLicenseFilterByVersionAndID(string licenseName, string licenseVersion, string licenseId)
        {
            return SetActive(false, licenseName, licenseVersion, licenseId);
        }

        /// <summary>
        /// Writes the lines back to Path; false when it can't.
        /// </summary>
        public bool Save()
        {
            try
            {
                File.WriteAllLines(Path, this.lines);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks every license line that fits active or deactivated; a null version or ID fits
        /// any. True when at least one line fitted.
        /// </summary>
        private bool SetActive(bool active, string licenseName, string licenseVersion, string licenseId)
        {
            var fitted = false;

            for (var i = 0; i < this.lines.Count; i++)
            {
                if (Fits(this.lines[i], licenseName, licenseVersion, licenseId))
                {
                    this.lines[i] = (active ? string.Empty : "#") + this.lines[i].TrimStart('#');
                    fitted = true;
                }
            }

            return fitted;
        }

        private static bool Fits(string line, string licenseName, string licenseVersion, string licenseId)
        {
            var fields = line.TrimStart('#').Split(';');

            return fields.Length == 3
                && Matches(fields[0], licenseName)
                && (licenseVersion == null || Matches(fields[1], licenseVersion))
                && (licenseId == null || Matches(fields[2], licenseId));
        }

        private static bool Matches(string field, string value)
        {
            return string.Equals(field, value, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
