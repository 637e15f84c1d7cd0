/*
 * Carries out the one command chosen on the command line and reports the outcome as a boolean that
 * the caller turns into an exit code. RunSingle sends listDongle to the dongle listing and
 * mergeLicenseFiles to the archive merge. It sends activate or deactivate through ActionBuilder to
 * a walk over the runtime license files of the matching installation sets, where
 * DispatchAccordingCommand picks the activation call by which of version and ID are wildcards. The
 * methods share no state; each reads its inputs from the parser or the action object and writes
 * progress and errors to the console and trace log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using torneTec.Common._torneTecManagedWrapper;
using torneTec.SessionManager;
using torneTec.SessionManagerGUI.Dongles;
using torneTec.SessionManagerGUI.IMLicUtil.Action;
using torneTec.SessionManagerGUI.Licensing;
using torneTec.SessionManagerGUI.Logging;
using torneTec.SessionManagerInterfaces;

namespace torneTec.SessionManagerGUI.IMLicUtil
{
    internal class ActionInterpreter
    {
        /// <summary>
        /// Any command outside the four known ones returns false without printing anything. The
        /// comparisons are case-sensitive, so "Activate" also takes that path.
        /// </summary>
        internal bool RunSingle(CommandLineParser commandLineParser)
        {
            var ret = false;

            if (commandLineParser.Command == @"activate" || commandLineParser.Command == @"deactivate" || commandLineParser.Command == @"listDongle" || commandLineParser.Command == @"mergeLicenseFiles")
            {
                if (commandLineParser.Command == @"listDongle")
                {
                    ret = this.PerformDongleRequest(commandLineParser.LicenseId);
                }
                else if (commandLineParser.Command == @"mergeLicenseFiles")
                {
                    ret = MergeLicenseFiles(commandLineParser.LicenseFileSourceDir, commandLineParser.LicenseFileMergeResult);
                }
                else
                {
                    // Command is activate or deactivate here, so it is never blank and
                    // CreateAction always yields a LicenseActivation rather than the void variant;
                    // IsValid and Reason carry the checks on the other options.
                    var licAct = ActionBuilder.CreateAction(commandLineParser.Command, commandLineParser.LicenseName, commandLineParser.LicenseVersion, commandLineParser.LicenseId, commandLineParser.InstallationSet);

                    if (licAct.IsValid)
                    {
                        ret = this.ApplySingleActionToRuntimeLicenseFiles(licAct);
                    }
                    else
                    {
                        // A failed validation prints a framed block with the action text and its
                        // reasons, and ret stays false.
                        ConsoleWriter.WriteErrorToConsole(@"");
                        ConsoleWriter.WriteErrorToConsole(@"Validation of command failed. Can not perform " + licAct + @".");
                        ConsoleWriter.WriteErrorToConsole(@"Reason(s):");
                        ConsoleWriter.WriteErrorToConsole(licAct.Reason);
                        ConsoleWriter.WriteErrorToConsole(@"");
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Merges every license archive in one folder into a single new archive. The new archive
        /// holds one keys.dsp built by the key-file wrapper and one license.dsp made of the
        /// distinct lines of all input license files. Three temporary folders are used: one for
        /// .piz copies renamed to .zip, one for extraction and one for assembling the result. The
        /// finally block removes each of them however the method exits.
        /// </summary>
        private bool MergeLicenseFiles(string sourceFolderPath, string targetFilePath)
        {
            DirectoryInfo extractDirectory = null;
            DirectoryInfo tempDirectory = null;
            DirectoryInfo createDirectory = null;

            try
            {
                ConsoleWriter.WriteInfoToConsole("Merging license files...");

                var sourceDirectory = new DirectoryInfo(sourceFolderPath);

                if (!sourceDirectory.Exists)
                {
                    ConsoleWriter.WriteErrorToConsole("Error: The specified folder does not exist. No action will be performed.");

                    return false;
                }

                // Null is checked because the parser leaves LicenseFileMergeResult null when the
                // option is absent. The extension test is case-sensitive, so "out.ZIP" is refused.
                if (targetFilePath == null || (!targetFilePath.EndsWith(".zip") && !targetFilePath.EndsWith(".piz")))
                {
                    ConsoleWriter.WriteErrorToConsole("Error: The target file must be a zip or a piz file. No action will be performed.");

                    return false;
                }

                // An existing target file is never overwritten.
                if (File.Exists(targetFilePath))
                {
                    ConsoleWriter.WriteErrorToConsole("Error: The target file already exists. No action will be performed.");

                    return false;
                }

                var isPizFile = targetFilePath.EndsWith(".piz");
                // Both names come from the part before the last dot. For "C:\out\merged.piz" the
                // archive is written as "C:\out\merged.zip" and then renamed to
                // "C:\out\merged.piz"; for a .zip target the zip path is the target itself.
                var tempTargetFilePath = targetFilePath.Substring(0, targetFilePath.LastIndexOf('.')) + ".zip";
                var tempTargetPizFilePath = targetFilePath.Substring(0, targetFilePath.LastIndexOf('.')) + ".piz";

                // Loose .dsp files at the top of the folder stop the merge, since only .dsp files
                // inside archives are taken.
                if (0 != sourceDirectory.GetFiles("*.dsp", SearchOption.TopDirectoryOnly).Length)
                {
                    ConsoleWriter.WriteErrorToConsole("Error: The specified folder contains *.dsp files. No action will be performed.");

                    return false;
                }

                var sourceZipFiles = new List<FileInfo>();

                extractDirectory = new DirectoryInfo(Path.GetTempPath());
                extractDirectory = extractDirectory.CreateSubdirectory(Path.GetRandomFileName());

                var sourcePizFiles = sourceDirectory.GetFiles("*.piz", SearchOption.TopDirectoryOnly);

                // .piz files are handled as zip archives: each is copied into a temp folder under
                // a .zip name, so the same zip handling covers both kinds.
                if (0 != sourcePizFiles.Length)
                {
                    tempDirectory = new DirectoryInfo(Path.GetTempPath());
                    tempDirectory = tempDirectory.CreateSubdirectory(Path.GetRandomFileName());

                    foreach (var sourcePizFile in sourcePizFiles)
                    {
                        var tempFileName = Path.GetFileNameWithoutExtension(sourcePizFile.FullName) + ".zip";

                        if (null != sourcePizFile.Directory)
                        {
                            tempFileName = Path.Combine(tempDirectory.FullName, tempFileName);

                            sourcePizFile.CopyTo(tempFileName);
                        }
                    }

                    // Piz-derived copies come first in the list, followed by the folder's own .zip
                    // files; neither search looks into subfolders.
                    sourceZipFiles.AddRange(tempDirectory.GetFiles("*.zip"));
                }

                sourceZipFiles.AddRange(sourceDirectory.GetFiles("*.zip", SearchOption.TopDirectoryOnly));

                if (0 == sourceZipFiles.Count)
                {
                    ConsoleWriter.WriteErrorToConsole("Error: No zip or piz files found in source folder. No action will be performed.");

                    return false;
                }

                // Every archive is checked before any is extracted, so one malformed archive
                // aborts the whole merge with nothing written. Entries are matched by file name
                // alone, ignoring case, so a license.dsp inside a folder of the archive also
                // counts.
                foreach (var sourceZipFile in sourceZipFiles)
                {
                    var licenseFileCount = 0;
                    var keyFileCount = 0;

                    using (var zip = ZipFile.Open(sourceZipFile.FullName, ZipArchiveMode.Read))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            if (string.Equals(entry.Name, "license.dsp", StringComparison.InvariantCultureIgnoreCase))
                            {
                                licenseFileCount++;
                            }
                            else if (string.Equals(entry.Name, "keys.dsp", StringComparison.InvariantCultureIgnoreCase))
                            {
                                keyFileCount++;
                            }
                        }
                    }

                    if (licenseFileCount != 1 || keyFileCount != 1)
                    {
                        ConsoleWriter.WriteErrorToConsole("Error: Each zip and piz file must contain exactly ony license.dsp and one keys.dsp file. No action will be performed.");
                        ConsoleWriter.WriteErrorToConsole("The following file does not satisfy that precondition: " + sourceZipFile.Name + ".");

                        return false;
                    }
                }

                foreach (var sourceZipFile in sourceZipFiles)
                {
                    // Each archive is extracted into a subfolder named after its file name, which
                    // keeps apart the equally named license.dsp and keys.dsp of differently named
                    // archives.
                    var sourceZipFileExtractDirectory = extractDirectory.CreateSubdirectory(sourceZipFile.Name);

                    using (var zip = ZipFile.Open(sourceZipFile.FullName, ZipArchiveMode.Read))
                    {
                        zip.ExtractToDirectory(sourceZipFileExtractDirectory.FullName);
                    }
                }

                // AllDirectories gathers the extracted files from every per-archive subfolder.
                var licenseFiles = extractDirectory.GetFiles("license.dsp", SearchOption.AllDirectories);
                var keyFiles = extractDirectory.GetFiles("keys.dsp", SearchOption.AllDirectories);
                var keyFileWrapper = new KeyFileWrapper();

                // All key files are loaded into the one wrapper instance, which collects them for
                // the single save below. A nonzero return from any load aborts before anything is
                // written.
                foreach (var keyFile in keyFiles)
                {
                    if (0 != keyFileWrapper.MWLoadKeyFile(keyFile.FullName))
                    {
                        ConsoleWriter.WriteErrorToConsole("An error occurred while processing key files. No action will be performed.");

                        return false;
                    }
                }

                createDirectory = new DirectoryInfo(Path.GetTempPath());
                createDirectory = createDirectory.CreateSubdirectory(Path.GetRandomFileName());
                keyFileWrapper.MWSaveKeyFileEx(Path.Combine(createDirectory.FullName, "keys.dsp"));

                // Lines are kept in first-seen order, and a line is dropped if an equal one,
                // ignoring case, is already kept. For example, "ABC" in one file and "abc" in
                // another yield only "ABC".
                var licenses = new List<string>();
                var comparer = StringComparer.InvariantCultureIgnoreCase;

                foreach (var licenseFile in licenseFiles)
                {
                    var fileContent = File.ReadAllLines(licenseFile.FullName);

                    foreach (var line in fileContent)
                    {
                        if (!licenses.Contains(line, comparer))
                        {
                            licenses.Add(line);
                        }
                    }
                }

                File.WriteAllLines(Path.Combine(createDirectory.FullName, "license.dsp"), licenses);

                // The result folder holds just keys.dsp and license.dsp, which become the
                // archive's top-level entries.
                ZipFile.CreateFromDirectory(createDirectory.FullName, tempTargetFilePath);

                if (isPizFile)
                {
                    File.Move(tempTargetFilePath, tempTargetPizFilePath);
                }

                ConsoleWriter.WriteInfoToConsole("Successfully merged license files.");

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including I/O errors from copying, extracting or writing, is
                // logged with the method name and reported as a plain failure.
                TraceLogger.LogExceptionAsError("An error occurred at method " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name, ex);

                ConsoleWriter.WriteErrorToConsole("Failed to merge license files.");

                return false;
            }
            finally
            {
                // Cleanup failures are only logged at info level and do not change the returned
                // value.
                if (null != extractDirectory && extractDirectory.Exists)
                {
                    try
                    {
                        extractDirectory.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.LogExceptionAsInfo("Method " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + ": Temporary file '" + extractDirectory.FullName + "' could not be deleted.", ex);
                    }
                }

                if (null != tempDirectory && tempDirectory.Exists)
                {
                    try
                    {
                        tempDirectory.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.LogExceptionAsInfo("Method " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + ": Temporary file '" + tempDirectory.FullName + "' could not be deleted.", ex);
                    }
                }

                if (null != createDirectory && createDirectory.Exists)
                {
                    try
                    {
                        createDirectory.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.LogExceptionAsInfo("Method " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name + ": Temporary file '" + createDirectory.FullName + "' could not be deleted.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the local dongles, optionally filtered by license identification number.
        /// </summary>
        /// <param name="licenseId">The license identification number to filter by; no filter is applied if it is not numeric.</param>
        /// <returns>True, if the request was successful; otherwise false.</returns>
        private bool PerformDongleRequest(string licenseId)
        {
            var ret = true;

            try
            {
                ConsoleWriter.WriteInfoToConsole("");
                ConsoleWriter.WriteInfoToConsole("Collecting information about local dongles...");

                // A LicenseId that is not an integer, such as "*" or the parser's empty default,
                // turns the filter off. "1234" lists only dongles whose
                // LicenseIdentificationNumber is 1234.
                var filterLicenseID = int.TryParse(licenseId, out var numericLicenseId);

                IEnumerable<IDongle> dongles = DongleContentProvider.Dongles;

                if (filterLicenseID)
                {
                    dongles = DongleContentProvider.Dongles.Where(dongle => dongle.LicenseIdentificationNumber == numericLicenseId);
                }

                // Materializing the sequence lets Count and the loop below work on one snapshot
                // instead of enumerating the dongle source twice.
                dongles = dongles.ToList();
                
                ConsoleWriter.WriteInfoToConsole("");
                ConsoleWriter.WriteInfoToConsole("Found number of dongles: " + dongles.Count());

                foreach (var dongle in dongles)
                {
                    ConsoleWriter.WriteInfoToConsole("");
                    ConsoleWriter.WriteInfoToConsole("SerialHigh:" + dongle.SerialHigh);
                    ConsoleWriter.WriteInfoToConsole("SerialLow:" + dongle.SerialLow);
                    ConsoleWriter.WriteInfoToConsole("LicenseID:" + dongle.LicenseIdentificationNumber);
                }

                ConsoleWriter.WriteInfoToConsole("");
            }
            catch (Exception ex)
            {
                // Any exception while reading the dongles is logged and makes the result false.
                ret = false;
                TraceLogger.LogExceptionAsError("An error occurred at method " + MethodBase.GetCurrentMethod().DeclaringType + "." + MethodBase.GetCurrentMethod().Name, ex);

                ConsoleWriter.WriteErrorToConsole("Failed collecting information about local dongles.");
            }

            return ret;
        }

        /// <summary>
        /// Applies the action only to the RTLF files 
        /// </summary>
        /// <param name="licAct">The action.</param>
        private bool ApplySingleActionToRuntimeLicenseFiles(ILicenseActivation licAct)
        {
            // Starts true and is ANDed with each file's outcome, so a single failed load or
            // dispatch makes the whole call false. If no installation set matches, it stays true.
            var ret = true;

            try
            {
                ISessionManager isMgr = new InstallationSetServer();
                isMgr.Initialize();

                foreach (var isInfo in isMgr.InstallationSets)
                {
                    // The installation set must equal a root directory, ignoring case, or be the
                    // wildcard "*".
                    if (licAct.DontCareInstallationSet || licAct.InstallationSet.Equals(isInfo.RootDirectory, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (var path in isInfo.LicenseFilePaths)
                        {
                            try
                            {
                                // A new RuntimeLicenseFile is made for each path, so nothing
                                // loaded from one file carries into the next.
                                var rtlf = new RuntimeLicenseFile();

                                if (rtlf.TryLoad(path))
                                {
                                    // Files that do not contain the license name are left
                                    // untouched and do not affect the result.
                                    if (rtlf.Contains(licAct.LicenseName))
                                    {
                                        ret &= DispatchAccordingCommand(licAct, rtlf);

                                        // The logged success is the running result over all files
                                        // so far, not only this file's.
                                        TraceLogger.LogInfo(string.Format("Action: success: {0} ## command: {1} ## file: {2}", ret, licAct, rtlf.Path));
                                    }
                                    else
                                    {
                                        TraceLogger.LogInfo(string.Format("File '{0}' does not contain '{1}'. No Action applied.", path, licAct.LicenseName));
                                    }
                                }
                                else
                                {
                                    ConsoleWriter.WriteErrorToConsole(string.Format("Failed loading File '{0}'. No Action applied.", path));

                                    ret = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception for one file is logged, and the loop goes on with
                                // the next path with ret unchanged.
                                TraceLogger.LogExceptionAsError(licAct.ToString(), ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-file handling, such as while setting up the
                // installation sets, ends the whole walk and returns false.
                ConsoleWriter.WriteErrorToConsole(string.Format("Failed performing command '{0}'. No Action applied. Contact torneTec support.", licAct));

                TraceLogger.LogExceptionAsError(licAct.ToString(), ex);

                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Chooses one of eight RuntimeLicenseFile calls from three inputs: whether the version is
        /// a wildcard, whether the ID is a wildcard, and activate versus deactivate. For example,
        /// with DontCareLicenseVersion true, DontCareLicenseID false and Activate set, it calls
        /// ActivateLicenseFilterByID with the name and ID. If neither Activate nor Deactivate is
        /// set, only an error is logged.
        /// </summary>
        private static bool DispatchAccordingCommand(ILicenseActivation licAct, RuntimeLicenseFile rtlf)
        {
            var ret = true;

            if (licAct.DontCareLicenseVersion && licAct.DontCareLicenseID)
            {
                if (licAct.Activate)
                {
                    ret &= rtlf.ActivateLicense(licAct.LicenseName);
                }
                else if (licAct.Deactivate)
                {
                    ret &= rtlf.DeactivateLicense(licAct.LicenseName);
                }
                else
                {
                    TraceLogger.LogError(@"Undefined action. " + licAct);
                }
            }
            else if (licAct.DontCareLicenseVersion && !licAct.DontCareLicenseID)
            {
                if (licAct.Activate)
                {
                    ret &= rtlf.ActivateLicenseFilterByID(licAct.LicenseName, licAct.LicenseID);
                }
                else if (licAct.Deactivate)
                {
                    ret &= rtlf.DeactivateLicenseFilterByID(licAct.LicenseName, licAct.LicenseID);
                }
                else
                {
                    TraceLogger.LogError(@"Undefined action. " + licAct);
                }
            }
            else if (!licAct.DontCareLicenseVersion && licAct.DontCareLicenseID)
            {
                if (licAct.Activate)
                {
                    ret &= rtlf.ActivateLicenseFilterByVersion(licAct.LicenseName, licAct.LicenseVersion);
                }
                else if (licAct.Deactivate)
                {
                    ret &= rtlf.DeactivateLicenseFilterByVersion(licAct.LicenseName, licAct.LicenseVersion);
                }
                else
                {
                    TraceLogger.LogError(@"Undefined action. " + licAct);
                }
            }
            else 
            {
                if (licAct.Activate)
                {
                    ret &= rtlf.ActivateLicenseFilterByVersionAndID(licAct.LicenseName, licAct.LicenseVersion, licAct.LicenseID);
                }
                else if (licAct.Deactivate)
                {
                    ret &= rtlf.DeactivateLicenseFilterByVersionAndID(licAct.LicenseName, licAct.LicenseVersion, licAct.LicenseID);
                }
                else
                {
                    TraceLogger.LogError(@"Undefined action. " + licAct);
                }
            }

            // Save runs in every branch, including the undefined-action one, and its result is
            // ANDed with the dispatch result.
            ret &= rtlf.Save();

            return ret;
        }
    }
}
