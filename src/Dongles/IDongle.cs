namespace torneTec.SessionManagerGUI.Dongles
{
    /// <summary>
    /// An attached dongle, the hardware key that carries a license.
    /// </summary>
    public interface IDongle
    {
        int SerialHigh { get; }

        int SerialLow { get; }

        int LicenseIdentificationNumber { get; }
    }
}
