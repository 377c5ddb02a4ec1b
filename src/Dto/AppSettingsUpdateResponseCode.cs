/*
 * Result codes for saving app settings: zero is success, negative is failure.
 */
namespace FenroDor.Dto
{
    public enum AppSettingsUpdateResponseCode : int
    {
        ERROR_SAVE_SETTINGS_FAILED = -1,
        SUCCESS = 0
    }
}
