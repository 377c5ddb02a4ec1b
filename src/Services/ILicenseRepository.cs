using FenroDor.Dto;

namespace FenroDor.Services
{
    public interface ILicenseRepository
    {
        string GetRegistrationID();
        int ActivateLicense(LicenseInfoDto licenseInfo);
    }
}
