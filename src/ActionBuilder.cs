using torneTec.SessionManagerGUI.IMLicUtil.Action;

namespace torneTec.SessionManagerGUI.IMLicUtil
{
    /// <summary>
    /// Factory class
    /// </summary>
    internal class ActionBuilder
    {
        /// <summary>
        /// Simple factory method
        /// </summary>
        /// <param name="command">Command string</param>
        /// <param name="licName">License Name</param>
        /// <param name="licVersion">License version</param>
        /// <param name="licID">License identification number</param>
        /// <param name="installationset">Installation Set</param>
        /// <returns></returns>
        internal static ILicenseActivation CreateAction(string command, string licName, string licVersion, string licID, string installationset)
        {
            // A blank or whitespace-only command yields the void activation instead of the real
            // one; both take the same arguments.
            if (!string.IsNullOrWhiteSpace(command))
            {
                return new LicenseActivation(command, licName, licVersion, licID, installationset);
            }
            return new LicenseActivationVoid(command, licName, licVersion, licID, installationset);
        }
    }
}
