namespace FenroDor.Dto
{
    public enum AppSettingsUpdateResponseCode
    {
        SUCCESS,
        ERROR_SAVE_SETTINGS_FAILED
    }
}
