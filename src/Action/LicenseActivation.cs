/*
 * Holds one activation or deactivation request for a named license, built from command text and
 * four target strings. LicenseActivation checks its fields only when IsValid is read, and that
 * read also fills Reason, so callers read IsValid before Reason. A field equal to "*" counts as a
 * wildcard, which skips the version syntax check and the installation-set directory check.
 * LicenseActivationVoid is never valid and neither activates nor deactivates, but it still keeps
 * its field values.
 */
using System;
using System.IO;
using System.Text;

namespace torneTec.SessionManagerGUI.IMLicUtil.Action
{
    public class LicenseActivation : ILicenseActivation
    {
        #region constructor
        /// <summary>
        /// Values are stored as given, with no checks; validation happens only when IsValid is
        /// read.
        /// </summary>
        public LicenseActivation(string command, string licName, string licVersion, string licID, string installationset)
        {
            Command = command;
            LicenseName = licName;
            LicenseVersion = licVersion;
            LicenseID = licID;
            InstallationSet = installationset;
        }
        #endregion

        #region Implementation of ILicenseActivation
        /// <summary>
        /// Each value is quoted so empty or whitespace fields stay visible in messages; a null
        /// field prints as empty quotes.
        /// </summary>
        internal string ActionAsText()
        {
            return string.Format("command: '{0}',name: '{1}',version: '{2}',licenseID: '{3}',installationset: '{4}'", Command, LicenseName, LicenseVersion, LicenseID, InstallationSet);
        }

        /// <summary>
        /// The action as text, for messages and the log.
        /// </summary>
        public override string ToString()
        {
            return ActionAsText();
        }

        public bool IsValid
        {
            get
            {
                // Reason is cleared first so text from an earlier read never survives; each read
                // rebuilds it from the current field values.
                Reason = String.Empty;
                StringBuilder msgBuilder = new StringBuilder();
                // Every check runs even after one fails, so Reason lists each problem on its own
                // line. For example, name "" and version "1" give two lines and a result of false.
                bool valid = true;
                if (String.IsNullOrWhiteSpace(LicenseName))
                {
                    msgBuilder.AppendLine("LicenseName: is empty.");
                    valid = false;
                }
                if (String.IsNullOrWhiteSpace(LicenseVersion))
                {
                    msgBuilder.AppendLine("LicenseVersion: is empty.");
                    valid = false;
                }
                else
                {
                    // Version.TryParse needs two to four numeric parts, so "1" fails here; the
                    // wildcard "*" is accepted.
                    if(!DontCareLicenseVersion && !Version.TryParse(LicenseVersion, out _))
                    {
                        msgBuilder.AppendLine("LicenseVersion: incorrect syntax.");
                        valid = false;
                    }                    
                }
                // LicenseID is only checked for emptiness; "*" passes like any other text.
                if (String.IsNullOrWhiteSpace(LicenseID))
                {
                    msgBuilder.AppendLine("LicenseID: is empty.");
                    valid = false;
                }
                if (String.IsNullOrWhiteSpace(InstallationSet))
                {
                    msgBuilder.AppendLine("InstallationSet: is empty.");
                    valid = false;
                }
                else if(!DontCareInstallationSet && !new DirectoryInfo(InstallationSet).Exists)
                {
                    msgBuilder.AppendLine("InstallationSet: path does not exist."); 
                    valid = false;
                }
                Reason = msgBuilder.ToString();
                return valid;
            }
        }

        /// <summary>
        /// license ID is '*'
        /// </summary>
        public bool DontCareLicenseID
        {
            get
            {
                // The comparison is exact and case-sensitive, so " *" with a space is not a
                // wildcard.
                return LicenseID == "*";
            }
        }

        /// <summary>
        /// installationset is '*' 
        /// </summary>
        public bool DontCareInstallationSet
        {
            get
            {
                return InstallationSet == "*";
            }
        }

        /// <summary>
        /// version is '*'
        /// </summary>
        public bool DontCareLicenseVersion
        {
            get
            {
                return LicenseVersion == "*";
            }
        }

        /// <summary>
        /// Command must be non-null before Activate or Deactivate is read, because both call Equals
        /// on it.
        /// </summary>
        public string Command { get; set; }

        public string LicenseName { get; set; }

        public string LicenseVersion { get; set; }

        public string LicenseID { get; set; }

        public string InstallationSet { get; set; }

        /// <summary>
        /// IsValid overwrites this on every read, so a value set from outside lasts only until the
        /// next validation.
        /// </summary>
        public string Reason { get; set; }

        public bool Activate
        {
            get
            {
                // Matching ignores case, so "ACTIVATE" also counts. Any other text, such as
                // "status", leaves both Activate and Deactivate false.
                return Command.Equals("activate", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public bool Deactivate
        {
            get
            {
                return Command.Equals("deactivate", StringComparison.InvariantCultureIgnoreCase);
            }
        }
        #endregion

    }

    /// <summary>
    /// Keeps the given values so the wildcard flags still answer from them, but always reports
    /// itself as invalid with a fixed reason.
    /// </summary>
    public class LicenseActivationVoid : ILicenseActivation
    {
        #region constructor
        public LicenseActivationVoid(string command, string licName, string licVersion, string licID, string installationset)
        {
            Command = command;
            LicenseName = licName;
            LicenseVersion = licVersion;
            LicenseID = licID;
            InstallationSet = installationset;
        }
        #endregion

        #region Implementation of ILicenseActivation
        public bool IsValid
        {
            get
            {
                return false;
            }
        }

        public string Reason
        {
            get
            {
                return "void action";
            }
        }

        /// <summary>
        /// license ID is '*'
        /// </summary>
        public bool DontCareLicenseID
        {
            get
            {
                return LicenseID == "*";
            }
        }

        /// <summary>
        /// installationset is '*' 
        /// </summary>
        public bool DontCareInstallationSet
        {
            get
            {
                return InstallationSet == "*";
            }
        }

        /// <summary>
        /// version is '*'
        /// </summary>
        public bool DontCareLicenseVersion
        {
            get
            {
                return LicenseVersion == "*";
            }
        }

        public string Command { get; set; }

        public string LicenseName { get; set; }

        public string LicenseVersion { get; set; }

        public string LicenseID { get; set; }

        public string InstallationSet { get; set; }

        /// <summary>
        /// Both flags are false whatever Command holds, so this action never triggers either
        /// operation.
        /// </summary>
        public bool Activate
        {
            get
            {
                return false;
            }
        }

        public bool Deactivate
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
