/*
 * Input to the user-settings update, a list of users with face data and a flag saying how that
 * data is given, and the reply carrying its result code.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace FenroDor.Dto
{
    public class UserInfoDto
    {
        public string EMail { get; set; }
        public string Username { get; set; }
        public string LoginID { get; set; }
        /// <summary>
        /// Either a file path or a data:image base64 string, depending on FaceDataType.
        /// </summary>
        public string FaceData { get; set; }
    }
    
    public class UserSettingsDto
    {
        public FaceDataTypeEnum FaceDataType { get; set; }
        public bool RelaunchApp { get; set; }
        public List<UserInfoDto> UsersInfo { get; set; }
    }
    
    public class UserSettingsUpdateResDto
    {
        public UserSettingsUpdateResponseCode ReturnCode { get; set; }
        /// <summary>
        /// This default text is returned unchanged with every update.
        /// </summary>
        public string Description { get; set; } = "All settings successfully received.";
    }
}
