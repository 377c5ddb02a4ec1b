using System.Collections.Generic;
using FenroDor.Dto;

namespace FenroDor.Services
{
    public interface IUserSettingsRepository
    {
        UserSettingsUpdateResDto UpdateSettings(UserSettingsDto settings);
        (bool returnValue, UserSettingsUpdateResponseCode returnCode) ValidateSettings(UserSettingsDto settings);
        AppSettingsUpdateResDto UpdateAppSettings(AppSettingsDto appSettings);
        List<UserDispDto> GetUsers();
        UserDispDto GetUser(string userEmailId);
        List<MonitorAppInfo> GetUserApps(string userEmailId);
    }
}
