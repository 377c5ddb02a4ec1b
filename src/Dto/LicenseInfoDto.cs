/*
 * Registration ID and license key, serialized as JSON into the license file.
 */
namespace FenroDor.Dto
{
    public class LicenseInfoDto
    {
        public string RegistrationID { get; set; }
        public string LicenseKey { get; set; }
    }
}
