namespace FenroDor.Dto
{
    public enum UserSettingsUpdateResponseCode
    {
        SUCCESS, ERROR_USER_INFO_NOT_FOUND, ERROR_ARGUMENT_USER_INVALID, ERROR_PATH_NOT_FOUND
    }
}
