using FenroDor.Dto;

namespace FenroDor.Services
{
    /// <summary>
    /// GetRegistrationID returns an empty string when no ID was obtained.
    /// </summary>
    public interface ILicenseRepository
    {
        //  get registration id for license related ops
        string GetRegistrationID();

        //  license activation/update
        int ActivateLicense(LicenseInfoDto licenseInfo);
    }
}
