/*
 * Describes one license action request: its target fields, whether it activates or deactivates,
 * whether it is valid and why not, and which fields are wildcards.
 */
namespace torneTec.SessionManagerGUI.IMLicUtil.Action
{
    interface ILicenseActivation
    {
        bool IsValid { get; }

        string Reason { get; }

        string LicenseName { get; }

        string LicenseVersion { get; }

        string LicenseID { get; }

        string InstallationSet { get; }

        bool Activate { get; }
        bool Deactivate { get; }
        bool DontCareInstallationSet { get; }
        bool DontCareLicenseVersion { get; }
        bool DontCareLicenseID { get; }
    }
}
