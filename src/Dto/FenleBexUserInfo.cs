/*
 * Shapes the user list written to a timestamped JSON settings file; each entry pairs a user's
 * login with the face image's source and its copied path.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace FenroDor.Dto
{
    public class FenleBexUserInfo
    {
        public string UserName { get; set; }
        public string LoginID { get; set; }
        public string FaceDataSrcPath { get; set; }
        public string FaceDataDestPath { get; set; }
    }

    public class FenleBexAppUserConfigDto
    {
        public List<FenleBexUserInfo> Users { get; set; } = new List<FenleBexUserInfo>();
    }

}
