/*
 * Outcomes of validating user settings; each failure has its own negative code.
 */
namespace FenroDor.Dto
{
    public enum UserSettingsUpdateResponseCode : int
    {
        ERROR_USER_INFO_NOT_FOUND = -3,
        ERROR_ARGUMENT_USER_INVALID = -2,
        ERROR_PATH_NOT_FOUND = -1,
        SUCCESS = 0
    }
}
