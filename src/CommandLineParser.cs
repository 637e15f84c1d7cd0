/*
 * Turns the raw argument list into option values and a single ActionId that tells Main what to do.
 * Parse walks the arguments once; each recognized option stores its value and passes its kind to
 * Update. Update keeps Action at one kind, or moves it to Error when kinds are mixed. Parse must
 * run before the properties are read.
 */
using System;
using System.Text.RegularExpressions;
using torneTec.SessionManagerGUI.Logging;

namespace torneTec.SessionManagerGUI.IMLicUtil
{
    internal class CommandLineParser
    {
        public enum ActionId { Undefined, Error, Version, Help, LogFile, SingleCommand };

        private string[] args;
        /// <summary>
        /// Each pattern accepts a leading "/" or "-" and is case-sensitive; the value options end
        /// in a colon, Help and Version do not.
        /// </summary>
        private Regex rxLicenseName = new Regex(@"^[/-]LicenseName:");
        private Regex rxLicenseVersion = new Regex(@"^[/-]LicenseVersion:");
        private Regex rxLicenseID = new Regex(@"^[/-]LicenseID:");
        private Regex rxLicenseFileSourceDir = new Regex(@"^[/-]LicenseFileSourceDir:");
        private Regex rxLicenseFileMergeResult = new Regex(@"^[/-]LicenseFileMergeResult:");
        private Regex rxInstallationSet = new Regex(@"^[/-]InstallationSet:");
        private Regex rxCommand = new Regex(@"^[/-]Command:");
        private Regex rxLog = new Regex(@"^[/-]Log:");
        private Regex rxHelp = new Regex(@"^[/-]Help");
        private Regex rxVersion = new Regex(@"^[/-]Version");

        public CommandLineParser(string[] args)
        {
            this.args = args;
        }

        public string Command { get; set; }
        public string LicenseVersion { get; set; }
        public string LicenseName { get; set; }
        public string LicenseId { get; set; }
        public string InstallationSet { get; set; }
        public string LicenseFileSourceDir { get; set; }
        public string LicenseFileMergeResult { get; set; }
        public string Log { get; set; }
        public bool Version { get; set; }
        public string ParseError { get; set; }
        public ActionId Action { get; set; }

        internal bool Parse()
        {
            // Only these five are reset here. LicenseFileSourceDir, LicenseFileMergeResult and Log
            // stay null unless given, and Action keeps any value from an earlier call.
            this.Command = string.Empty;
            this.LicenseVersion = string.Empty;
            this.LicenseName = string.Empty;
            this.LicenseId = string.Empty;
            this.InstallationSet = string.Empty;

            var ret = true;

            try
            {
                foreach (var arg in this.args)
                {
                    // When an option repeats, the later value wins.
                    if (this.rxCommand.IsMatch(arg))
                    {
                        // The "-" literal only gives the prefix length, which is the same for
                        // "/Command:". Both forms therefore yield the text after the colon, e.g.
                        // "activate" from "/Command:activate".
                        Command = arg.Substring(@"-Command:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLicenseVersion.IsMatch(arg))
                    {
                        LicenseVersion = arg.Substring(@"-LicenseVersion:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLicenseName.IsMatch(arg))
                    {
                        LicenseName = arg.Substring(@"-LicenseName:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLicenseID.IsMatch(arg))
                    {
                        LicenseId = arg.Substring(@"-LicenseID:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxInstallationSet.IsMatch(arg))
                    {
                        InstallationSet = arg.Substring(@"-InstallationSet:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLicenseFileSourceDir.IsMatch(arg))
                    {
                        this.LicenseFileSourceDir = arg.Substring(@"-LicenseFileSourceDir:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLicenseFileMergeResult.IsMatch(arg))
                    {
                        this.LicenseFileMergeResult = arg.Substring(@"-LicenseFileMergeResult:".Length);
                        this.Action = Update(ActionId.SingleCommand);
                    }
                    else if (this.rxLog.IsMatch(arg))
                    {
                        Log = arg.Substring(@"-Log:".Length);
                        this.Action = Update(ActionId.LogFile);
                    }
                    else if (this.rxHelp.IsMatch(arg))
                    {
                        Log = arg.Substring(@"-Help".Length);
                        this.Action = Update(ActionId.Help);
                    }
                    else if (this.rxVersion.IsMatch(arg))
                    {
                        Log = arg.Substring(@"-Version".Length);
                        this.Action = Update(ActionId.Version);
                    }
                    else
                    {
                        // Unknown options are only logged; they neither change Action nor make
                        // Parse return false.
                        TraceLogger.LogError(string.Format("Unknown command line option: '{0}'", arg));
                    }
                }
            }

            catch (Exception ex)
            {
                // Parse returns false only when an exception escapes the loop.
                ret = false;
                TraceLogger.LogExceptionAsError("Failed parsing command line arguments.", ex);
            }

            return ret;
        }

        /// <summary>
        /// Combines the kind seen so far with the new one: Undefined takes the new kind, Error
        /// stays Error, an equal kind is kept, and any other pair gives Error. For
        /// "-Command:activate -Log:x.txt" the first option sets SingleCommand and the second turns
        /// it into Error.
        /// </summary>
        private ActionId Update(ActionId actionId)
        {
            if (this.Action == ActionId.Undefined)
            {
                return actionId;
            }

            if (this.Action == ActionId.Error)
            {
                return ActionId.Error;
            }

            if (this.Action == actionId)
            {
                return actionId;
            }

            return ActionId.Error;
        }
    }
}
