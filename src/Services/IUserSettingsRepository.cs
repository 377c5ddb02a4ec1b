using System.Collections.Generic;
using FenroDor.Dto;

namespace FenroDor.Services
{
    /// <summary>
    /// UpdateSettings and UpdateAppSettings also relaunch Fenlebex on a background thread.
    /// </summary>
    public interface IUserSettingsRepository
    {
        // validate user settings
        (bool returnValue, UserSettingsUpdateResponseCode returnCode) ValidateSettings(UserSettingsDto settings);

        // update user settings
        UserSettingsUpdateResDto UpdateSettings(UserSettingsDto settings);

        // user app settings
        AppSettingsUpdateResDto UpdateAppSettings(AppSettingsDto appSettings);

        // get all users
        List<UserDispDto> GetUsers();

        // get specific user info using email id
        UserDispDto GetUser(string userEmailId);

        //  get user apps info
        List<MonitorAppInfo> GetUserApps(string userEmailId);
    }
}
